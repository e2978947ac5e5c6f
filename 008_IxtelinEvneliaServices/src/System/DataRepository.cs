using System;
using System.Collections.Generic;

namespace Ixtelin.Evnelia.Services.System
{
    /// <summary>
    ///     The data the program shares between its view models and services, by key
    ///     ("AppConfig", "UserConfig", "UserProfile", "GameBoxVM"...).
    /// </summary>
    public class DataRepository
    {
        private static readonly DataRepository _default = new DataRepository();
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static DataRepository Default
        {
            get { return _default; }
        }

        /// <summary>
        ///     Raised after a value was set or removed (Value is null then).
        /// </summary>
        public event EventHandler<DataRepositoryValueChangedEventArgs> ValueChanged;

        /// <summary>
        ///     The value stored under the key, null when there is none.
        /// </summary>
        public object this[string key]
        {
            get
            {
                lock (_values)
                {
                    object value;
                    return _values.TryGetValue(key, out value) ? value : null;
                }
            }
            set
            {
                lock (_values)
                {
                    _values[key] = value;
                }
                OnValueChanged(key, value);
            }
        }

        public bool ContainsKey(string key)
        {
            lock (_values)
            {
                return _values.ContainsKey(key);
            }
        }

        public bool Remove(string key)
        {
            bool removed;
            lock (_values)
            {
                removed = _values.Remove(key);
            }
            if (removed)
            {
                OnValueChanged(key, null);
            }
            return removed;
        }

        /// <summary>
        ///     The value stored under the name of its type.
        /// </summary>
        public static T Get<T>() where T : class
        {
            return Default[typeof(T).Name] as T;
        }

        /// <summary>
        ///     Stores the value under the name of its type.
        /// </summary>
        public static void Save<T>(T value) where T : class
        {
            Default[typeof(T).Name] = value;
        }

        private void OnValueChanged(string key, object value)
        {
            var handler = ValueChanged;
            if (handler != null)
            {
                handler(this, new DataRepositoryValueChangedEventArgs { Key = key, Value = value });
            }
        }
    }
}
