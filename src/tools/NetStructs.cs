using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace lorlatra.tools
{
    /// <summary>
    /// 配置和节点列表类
    /// </summary>
    public class IpListBack
    {
        /// <summary>
        /// ID
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public string username { get; set; }
        /// <summary>
        /// 服务器地址
        /// </summary>
        public string serverName { get; set; }
        /// <summary>
        /// 服务器端口
        /// </summary>
        public int? serverPort { get; set; }
        /// <summary>
        /// 节点城市id
        /// </summary>
        public string cityid { get; set; }
        /// <summary>
        /// 城市名称
        /// </summary>
        public string cityname { get; set; }
        /// <summary>
        /// 内网IP
        /// </summary>
        public string lanIp { get; set; }
        /// <summary>
        /// 客户端私钥
        /// </summary>
        public string clientPrivatekey { get; set; }
        /// <summary>
        /// 服务器公钥
        /// </summary>
        public string serverPublickey { get; set; }
        /// <summary>
        /// 省份ID
        /// </summary>
        public string provinceid { get; set; }
        /// <summary>
        /// 省份名称
        /// </summary>
        public string provincename { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public string beginTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string endTime { get; set; }
        /// <summary>
        /// IP地址
        /// </summary>
        public string ip { get; set; }
        /// <summary>
        /// 剩余使用时间单位秒
        /// </summary>
        public int lefttime { get; set; }
        /// <summary>
        /// 线路速度
        /// </summary>
        public int lineSpeed { get; set; }
        /// <summary>
        /// 访问IP列表
        /// </summary>
        public string allowsIps { get; set; }
        /// <summary>
        /// 是否测试线
        /// 1不是测试线
        ///0测试线
        /// </summary>
        public int isTestLine { get; set; }
        /// <summary>
        /// 是否登录，未登录则暂时不能连接
        /// 1已登录
        ///0测试 ，未登录
        /// </summary>
        public int isLogin { get; set; }
        /// <summary>
        /// 是否为节点分类，为1时lineid为节点分类ID，需要调用checkline获取lineid
        /// </summary>
        public int isSub { get; set; }
        public bool select { get; set; }
        public string serverConfUrl { get; set; }
        public string downloadDate { get; set; }
        /// <summary>
        /// 获取剩余时间 格式：xx天xx小时
        /// </summary>
        /// <returns></returns>
        public string leftTimeStr()
        {
            if (lefttime <= 0)
            {
                return "已过期";
            }
            else {
                int totalSeconds = lefttime;
                int days = totalSeconds / 86400; // 1天 = 86400秒
                int remainingSecondsAfterDays = totalSeconds % 86400;

                int hours = remainingSecondsAfterDays / 3600; // 1小时 = 3600秒
                int remainingSecondsAfterHours = remainingSecondsAfterDays % 3600;

                int minutes = remainingSecondsAfterHours / 60; // 1分钟 = 60秒
                int seconds = remainingSecondsAfterHours % 60; // 剩余的秒数
                var strArr = new List<string>();
                if (days != 0)
                {
                    strArr.Add(string.Format("{0}天", days));
                }
                if (hours != 0)
                {
                    strArr.Add(string.Format("{0}小时", hours));
                }
                return string.Join("", strArr);
            }
        }
    }


    public class ProvinceNodeList
    {
        [JsonProperty("lineid")]
        public int LineId { get; set; }

        private static readonly string url = "/api/app/index/provincenodelist";


        public async Task<DataBase<List<ProvinceNodeListBack>>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<List<ProvinceNodeListBack>>>(await NetHelper.HttpAsyncJson(url, this,true));
            }
            catch (AggregateException ex)
            {
                return new DataBase<List<ProvinceNodeListBack>> { code = -1, data = null, msg = ex.Message };
            }
        }
    }

    public class ServerList
    {
        [JsonProperty("servertype")]
        public int ServerType { get; set; }

        private static readonly string url = "/api/app/index/serverlist";


        public async Task<DataBase<List<ServerListBack>>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<List<ServerListBack>>>(await NetHelper.HttpAsyncJson(url, this, true));
            }
            catch (AggregateException ex)
            {
                return new DataBase<List<ServerListBack>> { code = -1, data = null, msg = ex.Message };
            }
        }
    }

    public class ServerListBack
    {

        /// <summary>
        /// 服务器ID 
        /// </summary>
        public int serverid { get; set; }
        /// <summary>
        /// 服务器IP 地址or域名
        /// </summary>
        public string serverip { get; set; }
        /// <summary>
        /// 服务器端口
        /// </summary>
        public int serverport { get; set; }
        /// <summary>
        /// 服务器类型
        /// </summary>
        public int servertype { get; set; }
        /// <summary>
        /// 验证key  服务器上提供的认证秘钥
        /// </summary>
        public string key { get; set; }
        /// <summary>
        /// 验证类型 1用户名+密码 ，0使用key认证登录
        /// </summary>
        public int keytype { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int sort { get; set; }
        /// <summary>
        /// 节点类型（2端口基础型 4隧道基础型）
        /// </summary>
        public int fileurl { get; set; }
    }
}
