/*
 * Key-value bag for data binding. Its indexer raises PropertyChanged, with the key as the property
 * name, every time a value is set, whether or not the value changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace MinoLia.CustomControl.Binding
{
    /// <summary>
    /// 未定外で動的に書き換わるデータテーブルのビュー用クラス
    /// </summary>
    public class ObjectValues : INotifyPropertyChanged
    {

        protected Dictionary<string, Object> mvarValues;

        public ObjectValues()
        {
            mvarValues = new Dictionary<string, Object>();
        }

        public object this[string Name]
        {

            get {
                // A missing key reads as the boolean false, not null.
                if (mvarValues.ContainsKey(Name))
                    return mvarValues[Name];
                else
                    return false;
            }

            set {
                if (mvarValues.ContainsKey(Name))
                    mvarValues[Name] = value;
                else
                    mvarValues.Add(Name, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Name));
            }
        }

        /// <summary>
        /// Lets callers raise the notification for a key without setting a value.
        /// </summary>
        public void OnPropertyChanged(string Name) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Name));
        }


        public event PropertyChangedEventHandler PropertyChanged;

    }
}
