using Newtonsoft.Json;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace lorlatra.tools
{
    /// <summary>
    /// 连接结果
    /// </summary>
    public class ConnectResult
    {
        private static readonly string url = "/api/app/index/connectresult";

        /// <summary>
        /// 1成功
        ///0失败
        /// </summary>
        public int result { get; set; }

        /// <summary>
        /// 提示
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// 线路名称
        /// </summary>
        public string linename { get; set; }

        /// <summary>
        /// 设备码
        /// </summary>
        public string devicecode { get; set; }

        public async Task<DataBase<string>> PostDataAsync()
        {
            try
            {
                devicecode = Tools.GetMacAddress();
                return JsonConvert.DeserializeObject<DataBase<string>>(await NetHelper.HttpAsyncJson(url, this, true));
            }
            catch (AggregateException ex)
            {
                return new DataBase<string> { code = -1, data = null, msg = ex.Message };
            }
        }
    }

    /// <summary>
    /// 断开连接
    /// </summary>
    public class DisconnectResult
    {
        private static readonly string url = "/api/app/index/disconnect";


        /// <summary>
        /// 线路名称
        /// </summary>
        public string linename { get; set; }

        /// <summary>
        /// 设备码
        /// </summary>
        public string devicecode { get; set; }

        public async Task<DataBase<string>> PostDataAsync()
        {
            try
            {
                Thread.Sleep(3000);
                devicecode = Tools.GetMacAddress();
                return JsonConvert.DeserializeObject<DataBase<string>>(await NetHelper.HttpAsyncJson(url, this, true));
            }
            catch (AggregateException ex)
            {
                return new DataBase<string> { code = -1, data = null, msg = ex.Message };
            }
        }
    }

    /// <summary>
    /// 心跳
    /// </summary>
    public class HeartBeat
    {
        private static readonly string url = "/api/app/index/heartbeat";

        public string devicecode { get; set; }

        public int lineid { get; set; }

        public int seconds { get; set; }

        public string windowscode { get; set; }

        public async Task<DataBase<string>> PostDataAsync()
        {
            try
            {
                devicecode = Tools.GetMacAddress();
                windowscode = Tools.GetWindowsVersion();
                return JsonConvert.DeserializeObject<DataBase<string>>(await NetHelper.HttpAsyncJson(url, this, true));
            }
            catch (AggregateException ex)
            {
                return new DataBase<string> { code = -1, data = null, msg = ex.Message };
            }
        }
    }

    /// <summary>
    /// 检测省份节点分类是否已经登录
    /// </summary>
    public class CheckLine
    {
        private static readonly string url = "/api/app/index/checkLine";
        /// <summary>
        /// 线路ID
        /// </summary>
        public int lineid { get; set; }


        public async Task<DataBase<int>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<int>>(await NetHelper.HttpAsyncJson(url, this,true));
            }
            catch (AggregateException ex)
            {
                return new DataBase<int> { code = -1, msg = ex.Message };
            }
        }
    }

    public class DisConnectLine
    {
        private static readonly string url = "/api/app/index/disConnectLine";
        /// <summary>
        /// 线路ID
        /// </summary>
        public int lineid { get; set; }


        public async Task<DataBase<int>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<int>>(await NetHelper.HttpAsyncJson(url, this, true));
            }
            catch (AggregateException ex)
            {
                return new DataBase<int> { code = -1, msg = ex.Message };
            }
        }
    }
}
