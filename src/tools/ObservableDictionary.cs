using System.Collections.Generic;
using System.ComponentModel;

namespace lorlatra.tools
{
    /// <summary>
    /// 赋值时通知绑定的字典；作为非泛型 IDictionary 也可读取
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, INotifyPropertyChanged
    {
        public new TValue this[TKey key]
        {
            get { return base[key]; }
            set
            {
                base[key] = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
