using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace lorlatra.tools
{
    /// <summary>
    /// 线路列表
    /// </summary>
    public class IpList
    {
        private static readonly string url = "/api/app/index/iplist";

        public async Task<DataBase<List<IpListBack>>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<List<IpListBack>>>(await NetHelper.HttpAsyncJson(url, this, true));
            }
            catch (AggregateException ex)
            {
                return new DataBase<List<IpListBack>> { code = -1, msg = ex.Message };
            }
        }
    }

    /// <summary>
    /// 选择线路（子账号）
    /// </summary>
    public class SelectAccount
    {
        private static readonly string url = "/api/app/index/selectaccount";

        public int lineid { get; set; }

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
    /// 创建子账号
    /// </summary>
    public class CreateAccount
    {
        private static readonly string url = "/api/app/index/createaccount";

        public string username { get; set; }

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
    /// 切换标准/高速线路，返回新的线路列表
    /// </summary>
    public class TestUpgrade
    {
        private static readonly string url = "/api/app/index/testupgrade";

        public int lineid { get; set; }

        /// <summary>
        /// 1标准 2高速
        /// </summary>
        public int type { get; set; }

        public async Task<DataBase<List<IpListBack>>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<List<IpListBack>>>(await NetHelper.HttpAsyncJson(url, this, true));
            }
            catch (AggregateException ex)
            {
                return new DataBase<List<IpListBack>> { code = -1, msg = ex.Message };
            }
        }
    }

    public class ChangeIPBack
    {
        /// <summary>
        /// 1成功
        /// </summary>
        public int result { get; set; }
        public string message { get; set; }
        public string ip { get; set; }
        public string provincename { get; set; }
        public string cityname { get; set; }
        public string provinceid { get; set; }
        public string cityid { get; set; }
    }

    /// <summary>
    /// 开通记录
    /// </summary>
    public class ProductOrderInfo
    {
        public string orderno { get; set; }
        public string title { get; set; }
        public string price { get; set; }
        public string createtime { get; set; }
        public string endtime { get; set; }
    }

    public class WorkOrderListBack
    {
        public int total { get; set; }
        public List<WorkOrderListItem> list { get; set; } = new List<WorkOrderListItem>();
    }

    public class WorkOrderListItem
    {
        public int id { get; set; }
        public string title { get; set; }
        /// <summary>
        /// 0待处理 1已回复
        /// </summary>
        public int status { get; set; }
        public string createtime { get; set; }
    }

    public class WorkOrderDetailEntity
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public List<string> Images { get; set; } = new List<string>();
        public List<WorkOrderRepliesEntity> Replies { get; set; } = new List<WorkOrderRepliesEntity>();
    }

    public class WorkOrderRepliesEntity
    {
        public string Content { get; set; }
        public List<string> Images { get; set; } = new List<string>();
    }
}
