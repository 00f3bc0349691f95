using System;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// A leaf item of the configuration tree with a value of type T.
    /// </summary>
    public class ValueItem<T> : ItemBase
    {
        public ValueItem(string name)
        {
            Name = name;
        }

        public ValueItem(string name, Guid id, T value)
            : this(name)
        {
            ID = id;
            Value = value;
        }

        public T Value { get; set; }

        protected override object ItemValue
        {
            get { return Value; }
            set
            {
                if (value is T)
                    Value = (T)value;
            }
        }
    }
}
