/*
 * Holds three settings as properties whose setters store the value, then raise PropertyChanged
 * with the property name so bound listeners can react.
 */
using System.ComponentModel;

namespace lorlatra.newPage
{
    public class SettingInfo : INotifyPropertyChanged
    {
        private bool _reConnct;
        public bool reConnct
        {
            get { return _reConnct; }
            // Notifies even when the value is unchanged.
            set 
            { 
                _reConnct = value;
                OnPropertyChanged("reConnct");
            }
        }

        private bool _autoChangeIp;
        public bool autoChangeIp
        {
            get { return _autoChangeIp; }
            set 
            {
                _autoChangeIp = value;
                OnPropertyChanged("autoChangeIp");
            }
        }

        private int _autoChangeIpTime;
        public int autoChangeIpTime
        {
            get { return _autoChangeIpTime; }
            set 
            {
                // No range check: zero or negative values are stored as given.
                _autoChangeIpTime = value;
                OnPropertyChanged("autoChangeIpTime");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            // Does nothing when no handler is subscribed; the names passed in must match the
            // property names exactly.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
