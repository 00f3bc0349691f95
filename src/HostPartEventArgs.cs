using System;
using System.Collections.Generic;
using System.Linq;

namespace Quest.PowerGUI
{
    /// <summary>
    /// The message that host parts exchange through the message dispatcher.
    /// </summary>
    public class HostPartEventArgs : EventArgs
    {
        public HostPartEventArgs()
        {
            Data = new Dictionary<string, object>();
        }

        /// <summary>Gets the payload of the message.</summary>
        public IDictionary<string, object> Data { get; private set; }

        /// <summary>Gets or sets the ID of the receiving part; empty for all parts.</summary>
        public Guid Target { get; set; }

        /// <summary>Reads a payload value; the default value of T when the key is missing.</summary>
        public T GetData<T>(string key)
        {
            object value;
            return Data.TryGetValue(key, out value) && value is T ? (T)value : default(T);
        }

        /// <summary>Determines whether the message carries no data to process.</summary>
        public virtual bool IsDataAlmostNull()
        {
            return Data.Values.All(value => value == null);
        }
    }
}
