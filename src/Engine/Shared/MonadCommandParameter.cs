using System;
using System.ComponentModel;
using Quest.PowerGUI.ViewModel;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// One parameter value of a script or a cmdlet.
    /// </summary>
    public class MonadCommandParameter
    {
        #region Constructors

        public MonadCommandParameter(string name, object value, string typeName)
            : this(name, value, AssemblyTypesHelper.FindType(typeName) ?? typeof(string))
        {
        }

        public MonadCommandParameter(string name, object value, Type sysType)
        {
            Name = name;
            SysType = sysType;
            SetValue(value);
        }
        #endregion

        #region Properties

        public string Name { get; private set; }
        public object Value { get; private set; }
        public Type SysType { get; private set; }

        /// <summary>Gets or sets whether the value is asked for when the script runs.</summary>
        public bool Prompted { get; set; }
        #endregion

        #region Value and text

        /// <summary>Sets the value; a text is turned into a value of the parameter's type.</summary>
        public void SetValue(object value)
        {
            string text = value as string;
            Value = text != null && SysType != typeof(string) && TryParseValue(SysType, text)
                ? TypeDescriptor.GetConverter(SysType).ConvertFromInvariantString(text)
                : value;
        }

        /// <summary>Gets the value as text.</summary>
        public string ValueToString(bool quote)
        {
            return ValueToString(Value, quote);
        }

        /// <summary>Gets a value as text; quoted, a text value is put in single quotes.</summary>
        public static string ValueToString(object value, bool quote)
        {
            if (value == null)
                return string.Empty;
            string text = TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);
            return quote && value is string ? "'" + text.Replace("'", "''") + "'" : text;
        }

        /// <summary>Determines whether the text stands for a value of the type.</summary>
        public static bool TryParseValue(Type elementType, string text)
        {
            try
            {
                TypeDescriptor.GetConverter(elementType).ConvertFromInvariantString(text);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
