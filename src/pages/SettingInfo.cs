/*
 * Bindable settings object. Each of its seven properties stores its value in a backing field and
 * then calls OnPropertyChanged with the property's own name. Bound controls such as check boxes or
 * inputs therefore see every assignment, including one that repeats the current value. The class
 * holds state only: it does not validate, persist or apply any setting.
 */
using System.ComponentModel;

namespace lorlatra.pages
{
    public class SettingInfo : INotifyPropertyChanged
    {
        private bool _reConnct;

        public bool reConnct
        {
            get { return this._reConnct; }
            set { this._reConnct = value; OnPropertyChanged("reConnct"); }
        }


       
        private bool _autoChangeIp;

        public bool autoChangeIp
        {
            get { return this._autoChangeIp; }
            set { this._autoChangeIp = value; OnPropertyChanged("autoChangeIp"); }
        }


        private int _autoChangeIpTime;

        /// <summary>
        /// Any int is accepted here, including zero and negative values, because the setter checks
        /// no range.
        /// </summary>
        public int autoChangeIpTime
        {
            get { return this._autoChangeIpTime; }
            set { this._autoChangeIpTime = value; OnPropertyChanged("autoChangeIpTime"); }
        }
        private int _vpnType;

        /// <summary>
        /// Stored as a plain int with no range check, so any value passes through to the view
        /// unchanged.
        /// </summary>
        public int vpnType
        {
            get { return this._vpnType; }
            set { this._vpnType = value; OnPropertyChanged("vpnType"); }
        }

        private bool _clearIE;

        public bool clearIE
        {
            get { return this._clearIE; }
            set { this._clearIE = value; OnPropertyChanged("clearIE"); }
        }
        private bool _autoStart;

        public bool autoStart
        {
            get { return this._autoStart; }
            set { this._autoStart = value; OnPropertyChanged("autoStart"); }
        }

        private bool _autoStartCanCheck;

        /// <summary>
        /// A separate flag kept next to autoStart, with its own change notice, so a view can bind
        /// to each of them independently.
        /// </summary>
        public bool autoStartCanCheck
        {
            get { return this._autoStartCanCheck; }
            set { this._autoStartCanCheck = value; OnPropertyChanged("autoStartCanCheck"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Reads PropertyChanged into a local before the null check, so a handler removed in
        /// between is never invoked as null. The event is raised on the calling thread.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
