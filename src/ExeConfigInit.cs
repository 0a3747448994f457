using System.Configuration;

namespace lorlatra
{
    /// <summary>
    /// 程序设置：启动时从 App.config 读取接口地址和网络检测地址
    /// </summary>
    public static class ExeConfigInit
    {
        public static string ApiUrl { get; private set; }

        public static string CheckUrl { get; private set; }

        public static void init()
        {
            ApiUrl = ConfigurationManager.AppSettings["apiUrl"].TrimEnd('/');
            CheckUrl = ConfigurationManager.AppSettings["checkUrl"];
        }
    }
}
