namespace lorlatra.tools
{
    public class ProvinceNodeListBack
    {
        public int provinceid { get; set; }
        public string provincename { get; set; }
        public int index { get; set; }
        public int cityid { get; set; }
        public string cityname { get; set; }

        public int lineType { get; set; }

        public string nodecode { get; set; }

        public int is_default { get; set; }

        /// <summary>
        /// Shallow copy; every field is a value or a string, so the copy shares no mutable state.
        /// </summary>
        public ProvinceNodeListBack Clone()
        {
            return (ProvinceNodeListBack)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Same fields and Clone as ProvinceNodeListBack.
    /// </summary>
    public class CityNodeListBack
    {
        public int provinceid { get; set; }
        public string provincename { get; set; }
        public int index { get; set; }
        public int cityid { get; set; }
        public string cityname { get; set; }

        public int lineType { get; set; }

        public string nodecode { get; set; }

        public int is_default { get; set; }

        public CityNodeListBack Clone()
        {
            return (CityNodeListBack)this.MemberwiseClone();
        }
    }
}
