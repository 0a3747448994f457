namespace lorlatra.tools
{
    public class IpListBack
    {
        public long id { get; set; }
        public int cityid { get; set; }
        public string cityname { get; set; }
        public string ip { get; set; }
        public int provinceid { get; set; }
        public string provincename { get; set; }
        /// <summary>
        /// Connect refuses the line when this is negative, before it checks endTime.
        /// </summary>
        public int lefttime { get; set; }
        public bool select { get; set; }

        public string serverConfUrl { get; set; }

        public string serverName { get; set; }
        public int serverPort { get; set; }
        public string serverPublickey { get; set; }
        public string clientPrivatekey { get; set; }
        public string lanIp { get; set; }
        public string allowsIps { get; set; }

        public string username { get; set; }

        /// <summary>
        /// Parsed with DateTime.TryParse; text that cannot be parsed counts as expired.
        /// </summary>
        public string endTime { get; set; }

        public string downloadDate { get; set; }
    }
}
