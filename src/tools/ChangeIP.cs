using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace lorlatra.tools
{
    /// <summary>
    /// 更换IP
    /// </summary>
    public class ChangeIP
    {
        private static readonly string url = "/api/app/index/changeip";

        public int lineid { get; set; }

        public int provinceid { get; set; }

        public int cityid { get; set; }

        public string nodecode { get; set; }

        public int lineSpeed { get; set; }


        public async Task<DataBase<ChangeIPBack>> PostDataAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<DataBase<ChangeIPBack>>(await NetHelper.HttpAsyncJson(url, this,  true));
            }
            catch (AggregateException ex)
            {
                return new DataBase<ChangeIPBack> { code = -1, data = null, msg = ex.Message };
            }
        }
    }

    /// <summary>
    /// 换一个
    /// </summary>
    public class ChangeIPNode
    {
        public int cityid { get; set; }
        public string nodecode { get; set; }
    }
}
