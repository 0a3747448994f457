using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace lorlatra.tools
{
    public class UploadAttachment
    {
        private static readonly string url = "/api/app/index/uploadattachment";
 
        public async Task<DataBase<UploadAttachmentBack>> PostDataAsync(string imagePath)
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<UploadAttachmentBack>>(await NetHelper.UploadImageAsync<object>(url, imagePath, null));
             }
            catch (AggregateException ex)
            {
                return new DataBase<UploadAttachmentBack> { code = -1, msg = ex.Message };
            }
        }
    }

    public class UploadAttachmentBack
    {
        /// <summary>
        /// 图片地址
        /// </summary>
        public string url { get; set; }
    }

    public class WorkOrderCreate {  
        private static readonly string url = "/api/app/index/workorder";

        /// <summary>
        /// 标题
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// 联系方式类型 1手机 2QQ 3微信
        /// </summary>
        public int contactType { get; set; }

        /// <summary>
        /// 联系号码
        /// </summary>
        public string contact { get; set; }

        /// <summary>
        /// 图片地址(数组)
        /// </summary>
        public List<string> images { get; set; }= new List<string>();
        
        public async Task<DataBase<object>> PostDataAsync() {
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


    public class WorkOrderList
    {
        private static readonly string url = "/api/app/index/workorderlist";


        public async Task<DataBase<WorkOrderListBack>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<WorkOrderListBack>>(await NetHelper.HttpAsyncJson(url, this, true));
            }
            catch (AggregateException ex)
            {
                return new DataBase<WorkOrderListBack> { code = -1, msg = ex.Message };
            }
        }
    }

    public class WorkOrderDetail
    {
        private static readonly string url = "/api/app/index/getworkorder/id/";


        public async Task<DataBase<WorkOrderDetailEntity>> PostDataAsync(string id)
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<WorkOrderDetailEntity>>(await NetHelper.HttpAsyncJson(url+id, this, true));
            }
            catch (AggregateException ex)
            {
                return new DataBase<WorkOrderDetailEntity> { code = -1, msg = ex.Message };
            }
        }
    }
}
