using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace lorlatra.tools
{
    /// <summary>
    /// 软件配置（协议文本、帮助地址、手机端二维码）
    /// </summary>
    public class ExeConfig
    {
        private static readonly string url = "/api/app/desk/execonfig";

        public async Task<DataBase<ExeConfigBack>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<ExeConfigBack>>(await NetHelper.HttpAsyncJson(url, this, false));
            }
            catch (AggregateException ex)
            {
                return new DataBase<ExeConfigBack> { code = -1, msg = ex.Message };
            }
        }
    }

    public class ExeConfigBack
    {
        /// <summary>
        /// 隐私协议
        /// </summary>
        public string useSecret { get; set; }
        /// <summary>
        /// 使用协议
        /// </summary>
        public string useAgree { get; set; }
        /// <summary>
        /// 注销协议
        /// </summary>
        public string userCancel { get; set; }
        /// <summary>
        /// 使用教程地址
        /// </summary>
        public string helpUrl { get; set; }
        /// <summary>
        /// 手机端二维码 Base64 PNG
        /// </summary>
        public string mobileAppQrcode { get; set; }
    }

    /// <summary>
    /// 最新版本
    /// </summary>
    public class ExeVersion
    {
        private static readonly string url = "/api/app/desk/exeversion";

        public async Task<DataBase<ExeVersionBack>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<ExeVersionBack>>(await NetHelper.HttpAsyncJson(url, this, false));
            }
            catch (AggregateException ex)
            {
                return new DataBase<ExeVersionBack> { code = -1, msg = ex.Message };
            }
        }
    }

    public class ExeVersionBack
    {
        /// <summary>
        /// 服务器版本号
        /// </summary>
        public string versioncode { get; set; }
        /// <summary>
        /// 1强制更新
        /// </summary>
        public int forceupdate { get; set; }
        /// <summary>
        /// 安装文件地址
        /// </summary>
        public string fileUrl { get; set; }
    }

    /// <summary>
    /// 帐号密码登录
    /// </summary>
    public class LoginData
    {
        private static readonly string url = "/api/app/desk/login";

        [JsonProperty("username")]
        public string UserName { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        public async Task<DataBase<LoginDataBack>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<LoginDataBack>>(await NetHelper.HttpAsyncJson(url, this, false));
            }
            catch (AggregateException ex)
            {
                return new DataBase<LoginDataBack> { code = -1, msg = ex.Message };
            }
        }
    }

    /// <summary>
    /// 手机验证码登录
    /// </summary>
    public class LoginMobile
    {
        private static readonly string url = "/api/app/desk/loginmobile";

        [JsonProperty("mobile")]
        public string Mobile { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        public async Task<DataBase<LoginDataBack>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<LoginDataBack>>(await NetHelper.HttpAsyncJson(url, this, false));
            }
            catch (AggregateException ex)
            {
                return new DataBase<LoginDataBack> { code = -1, msg = ex.Message };
            }
        }
    }

    public class LoginDataBack
    {
        public string token { get; set; }
        public string username { get; set; }
        public string mobile { get; set; }
        /// <summary>
        /// 购买页面
        /// </summary>
        public string storeUrl { get; set; }
        /// <summary>
        /// 网页端（实名认证、续费）
        /// </summary>
        public string webappUrl { get; set; }
        public string serviceQQ { get; set; }
        public string serviceWx { get; set; }
        public string serviceQQCode { get; set; }
        public string serviceCode { get; set; }
        public string serviceMobile { get; set; }
        public string trueName { get; set; }
        public string cardNo { get; set; }
        /// <summary>
        /// 0未设置登录密码
        /// </summary>
        public int hasSetPwd { get; set; }
        /// <summary>
        /// 1已实名认证
        /// </summary>
        public int authStatus { get; set; }

        /// <summary>
        /// 保存到 config.yaml 的登录信息：JSON 再 Base64
        /// </summary>
        public string EnCode()
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this)));
        }

        /// <summary>
        /// 读不出来时返回 null
        /// </summary>
        public static LoginDataBack Decode(string str)
        {
            try
            {
                return JsonConvert.DeserializeObject<LoginDataBack>(Encoding.UTF8.GetString(Convert.FromBase64String(str)));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// 发送短信验证码
    /// </summary>
    public class SendMsg
    {
        private static readonly string url = "/api/app/desk/sendmsg";

        [JsonProperty("mobile")]
        public string Mobile { get; set; }

        public async Task<DataBase<object>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<object>>(await NetHelper.HttpAsyncJson(url, this, false));
            }
            catch (AggregateException ex)
            {
                return new DataBase<object> { code = -1, msg = ex.Message };
            }
        }
    }

    /// <summary>
    /// 忘记密码
    /// </summary>
    public class ForgetPassword
    {
        private static readonly string url = "/api/app/desk/forgetpassword";

        [JsonProperty("mobile")]
        public string Mobile { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        public async Task<DataBase<object>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<object>>(await NetHelper.HttpAsyncJson(url, this, false));
            }
            catch (AggregateException ex)
            {
                return new DataBase<object> { code = -1, msg = ex.Message };
            }
        }
    }

    /// <summary>
    /// 注册
    /// </summary>
    public class Regist
    {
        private static readonly string url = "/api/app/desk/register";

        [JsonProperty("mobile")]
        public string Mobile { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        public async Task<DataBase<object>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<object>>(await NetHelper.HttpAsyncJson(url, this, false));
            }
            catch (AggregateException ex)
            {
                return new DataBase<object> { code = -1, msg = ex.Message };
            }
        }
    }

    /// <summary>
    /// 注销账号
    /// </summary>
    public class DelUser
    {
        private static readonly string url = "/api/app/desk/deluser";

        public async Task<DataBase<object>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<object>>(await NetHelper.HttpAsyncJson(url, this, true));
            }
            catch (AggregateException ex)
            {
                return new DataBase<object> { code = -1, msg = ex.Message };
            }
        }
    }

    /// <summary>
    /// 公告列表
    /// </summary>
    public class MsgList
    {
        private static readonly string url = "/api/app/desk/msglist";

        public async Task<DataBase<List<MsgListBack>>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<List<MsgListBack>>>(await NetHelper.HttpAsyncJson(url, this, true));
            }
            catch (AggregateException ex)
            {
                return new DataBase<List<MsgListBack>> { code = -1, msg = ex.Message };
            }
        }
    }

    public class MsgListBack
    {
        public string title { get; set; }
        public string content { get; set; }
        public string createtime { get; set; }
    }
}
