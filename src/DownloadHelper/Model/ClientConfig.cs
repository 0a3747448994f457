/*
 * A plain data class with integer and string properties for one line's location ids and names, IP,
 * username, default flag, remaining time and end-time text, and no logic of its own.
 */
using System.Windows;

namespace lorlatra.DownloadHelper.Model
{
    /// <summary>
    /// Same class name as lorlatra.ClientConfig; the namespace tells them apart.
    /// </summary>
    public class ClientConfig
    {
        public int id { get; set; }
        public int provinceid { get; set; }
        public string provincename { get; set; }
        public int cityid { get; set; }
        public string cityname { get; set; }
        public string ip { get; set; }
        public string username { get; set; }
        public int is_default { get; set; }
        public int lefttime { get; set; }
        public string services_dead_time { get; set; }
    }
}
