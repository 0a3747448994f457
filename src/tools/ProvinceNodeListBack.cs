/*
 * Row models for the node list. ProvinceNodeListBack raises PropertyChanged for IsFavorite and
 * IsSelect only, so those two flags update bound rows live while the other fields are set before
 * display. Its DoubleClickCommand forwards to the DoubleClick event with the row itself, which the
 * page subscribes to. Clone is a shallow copy, so strings and the subscriber lists held by both
 * events at cloning time are shared with the copy. CityNodeListBack has the same location fields
 * without notifications or events.
 */
using CommunityToolkit.Mvvm.Input;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace lorlatra.tools
{
    public class ProvinceNodeListBack : INotifyPropertyChanged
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
        /// 节点名称
        /// </summary>
        public string nodename { get; set; }

        private bool _IsFavorite;

        public bool IsFavorite
        {
            get { return this._IsFavorite; }
            // Raises the notification on every assignment, including one with an unchanged value.
            set { this._IsFavorite = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsFavorite")); }
        }

        private bool _IsSelect;

        public bool IsSelect
        {
            get { return this._IsSelect; }
            // PageMainNew sets and clears this to move the highlight between rows.
            set { this._IsSelect = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelect")); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 双击节点行时触发
        /// </summary>
        public event Action<ProvinceNodeListBack> DoubleClick;

        /// <summary>
        /// 行上的 LeftDoubleClick 绑定到此命令
        /// </summary>
        public ICommand DoubleClickCommand => new RelayCommand(() => DoubleClick?.Invoke(this));

        /// <summary>
        /// MemberwiseClone copies every field, including the event delegates, so handlers added
        /// before cloning also fire on the copy.
        /// </summary>
        public ProvinceNodeListBack Clone()
        {
            return (ProvinceNodeListBack)this.MemberwiseClone();
        }
    }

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
