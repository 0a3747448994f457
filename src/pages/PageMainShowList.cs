/*
 * One row for a bindable list. LineName, Agreement and Delay raise PropertyChanged when set, so a
 * bound view refreshes. provinceId, nodecode and cityId are plain auto-properties, so later
 * changes to them never notify the view.
 */
using System.ComponentModel;

namespace lorlatra.pages
{
    public class PageMainShowList : INotifyPropertyChanged
    {
        public int provinceId { get; set; }
        public string nodecode { get; set; }
        public int cityId { get; set; }
        private string _LineName;

        public string LineName
        {
            get { return this._LineName; }
            // The setter raises the event even when the new value equals the old one. The name
            // string must match the property name exactly, or bindings ignore the notice.
            set { this._LineName = value; OnPropertyChanged("LineName"); }
        }


        private string _Agreement;

        public string Agreement
        {
            get { return this._Agreement; }
            set { this._Agreement = value; OnPropertyChanged("Agreement"); }
        }
        private int _Delay;

        public int Delay
        {
            get { return this._Delay; }
            set { this._Delay = value; OnPropertyChanged("Delay"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate into a local first, so a handler that unsubscribes between the null
        /// check and the call cannot leave a null to invoke.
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
