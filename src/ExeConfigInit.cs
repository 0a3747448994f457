using System.Configuration;

namespace lorlatra
{
    /// <summary>
    /// 程序设置：启动时从 App.config 读取接口地址
    /// </summary>
    public static class ExeConfigInit
    {
        public static string ApiUrl { get; private set; }

        public static void init()
        {
            ApiUrl = ConfigurationManager.AppSettings["apiUrl"].TrimEnd('/');
        }
    }
}
