
namespace lorlatra
{
    /// <summary>
    /// Tunnel parameters for one line. Shares its name with lorlatra.DownloadHelper.Model.ClientConfig,
    /// so code that imports both namespaces has to qualify it.
    /// </summary>
    public class ClientConfig
    {
        public int id { get; set; }
        public string username { get; set; }
        public string ippwd { get; set; }
        public string serverConfig { get; set; }
        public string serverDomainName { get; set; }
        public int serverPort { get; set; }
        public string filename { get; set; }

        public string serverPublickey { get; set; }
        public string clientPrivatekey { get; set; }
        public string lanIpAddress { get; set; }

        public string allowIps { get; set; }

    }
}
