using System.ComponentModel;

namespace lorlatra.tools
{
    /// <summary>
    /// 线路列表中的一行
    /// </summary>
    public class IpLineShow : INotifyPropertyChanged
    {
        public string Name { get; set; }
        public string EndTime { get; set; }
        public int LineId { get; set; }

        private bool _IsSelect;

        public bool IsSelect
        {
            get { return this._IsSelect; }
            set { this._IsSelect = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelect")); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
