using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace lorlatra.tools
{
    public class AuthEntity
    {
        private static readonly string url = "/api/app/index/auth";
        /// <summary>
        /// 真实姓名
        /// </summary>
        public string realName { get; set; }
        /// <summary>
        /// 身份证
        /// </summary>
        public string idCard { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public string mobile { get; set; }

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
    /// 节点分类列表
    /// </summary>
    public class NodeCategoryList
    {
        private static readonly string url = "/api/app/index/nodecategorylist";

        public async Task<DataBase<List<NodeCategoryListBack>>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<List<NodeCategoryListBack>>>(await NetHelper.HttpAsyncJson(url, this, true));
            }
            catch (AggregateException ex)
            {
                return new DataBase<List<NodeCategoryListBack>> { code = -1, msg = ex.Message };
            }
        }
    }

    public class NodeCategoryListBack
    {
        /// <summary>
        /// 分类类型（1开发测试线路，2终身省份分类，3在线客服）
        /// </summary>
        public int sub_type { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string content { get; set; }
    }

    public class BeforeConnect
    {
        private static readonly string url = "/api/app/index/beforeconnect";
        /// <summary>
        /// 线路名称
        /// </summary>
        public string linename { get; set; }

        /// <summary>
        /// 设备码
        /// </summary>
        public string devicecode { get; set; }

        public async Task<DataBase<BeforeConnectBack>> PostDataAsync()
        {
            try
            {
                devicecode = Tools.GetMacAddress();
                return JsonConvert.DeserializeObject<DataBase<BeforeConnectBack>>(await NetHelper.HttpAsyncJson(url, this, true));
            }
            catch (AggregateException ex)
            {
                return new DataBase<BeforeConnectBack> { code = -1, msg = ex.Message };
            }
        }
    }

    public class BeforeConnectBack
    {
        /// <summary>
        /// 可用条件返回结果
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 是否可用
        ///1可用
        ///0不可用
        /// </summary>
        public int is_available { get; set; }
    }

    /// <summary>
    /// 广告列表
    /// </summary>
    public class AdList
    {
        private static readonly string url = "/api/app/desk/adlist";
        public async Task<DataBase<List<AdListBack>>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<List<AdListBack>>>(await NetHelper.HttpAsyncJson(url, this, true));
            }
            catch (AggregateException ex)
            {
                return new DataBase<List<AdListBack>> { code = -1, msg = ex.Message };
            }
        }
    }

    public class AdListBack
    {
        /// <summary>
        /// 广告ID
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int sort { get; set; }
        /// <summary>
        /// 跳转链接
        /// </summary>
        public string url { get; set; }
        /// <summary>
        /// 图片地址
        /// </summary>
        public string image { get; set; }
    }

    /// <summary>
    /// 产品开通记录
    /// </summary>
    public class ProductOrderList
    {
        private static readonly string url = "/api/app/index/orderList";
        public async Task<DataBase<List<ProductOrderInfo>>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<List<ProductOrderInfo>>>(await NetHelper.HttpAsyncJson(url, this, true));
            }
            catch (AggregateException ex)
            {
                return new DataBase<List<ProductOrderInfo>> { code = -1, msg = ex.Message };
            }
        }
    }

    /// <summary>
    /// 微信登录
    /// </summary>
    public class WxLogin
    {
        private static readonly string url = "/api/app/desk/wxlogin";

        /// <summary>
        /// 设备码
        /// </summary>
        public string devicecode { get; set; }

        public async Task<DataBase<WxLoginBack>> PostDataAsync()
        {
            try
            {
                devicecode = Tools.GetMacAddress();
                return JsonConvert.DeserializeObject<DataBase<WxLoginBack>>(await NetHelper.HttpAsyncJson(url, this, true));
            }
            catch (AggregateException ex)
            {
                return new DataBase<WxLoginBack> { code = -1, msg = ex.Message };
            }
        }
    }

    public class WxLoginBack
    {
        /// <summary>
        /// 随机码
        /// </summary>
        public string sid { get; set; }
        /// <summary>
        /// 微信二维码跳转链接 生成微信二维码
        /// </summary>
        public string url { get; set; }
        /// <summary>
        /// 二维码有效时间 单位秒 二维码过期需要重新获取
        /// </summary>
        public int expire { get; set; }
    }

    public class WxLoginCheck
    {
        private static readonly string url = "/api/app/desk/wxlogincheck";

        public string sid { get; set; }

        public async Task<DataBase<WxLoginCheckBack>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<WxLoginCheckBack>>(await NetHelper.HttpAsyncJson(url, this, true));
            }
            catch (AggregateException ex)
            {
                return new DataBase<WxLoginCheckBack> { code = -1, msg = ex.Message };
            }
        }
    }

    public class WxLoginCheckBack
    {
        /// <summary>
        /// 0扫码成功等待网页操作
        /// 1登录成功
        /// 2二维码已过期
        /// 3等待扫码
        /// 4二维码已失效 需要重新获取二维码
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// 提示信息
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 登录返回的数据
        /// </summary>
        public LoginDataBack user { get; set; }
    }

    /// <summary>
    /// 绑定验证码
    /// </summary>
    public class SendAuthCode
    {
        private static readonly string url = "/api/app/desk/sendauthcode";
        public string scene { get; set; }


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

    public class ChangePwd
    {
        private static readonly string url = "/api/app/desk/changepwd";

        /// <summary>
        /// 验证码
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 新密码
        /// </summary>
        public string password { get; set; }

        /// <summary>
        /// 确认密码
        /// </summary>
        public string repassword { get; set; }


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
    public class PrecheckMobile
    {
        private static readonly string url = "/api/app/desk/precheckmobile";

        /// <summary>
        /// 验证码
        /// </summary>
        public string code { get; set; }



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

    public class ChangeMobile
    {
        private static readonly string url = "/api/app/desk/changemobile";
        /// <summary>
        /// 验证码
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 新手机号
        /// </summary>
        public string mobile { get; set; }


        public async Task<DataBase<LoginDataBack>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<LoginDataBack>>(await NetHelper.HttpAsyncJson(url, this, true));
            }
            catch (AggregateException ex)
            {
                return new DataBase<LoginDataBack> { code = -1, msg = ex.Message };
            }
        }
    }
}
