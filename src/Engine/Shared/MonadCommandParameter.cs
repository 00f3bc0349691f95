using System;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;
using System.Net;
using System.Security;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.Interfaces;
using Quest.PowerGUI.ViewModel;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// Tells how a new parameter value compares with the stored and the default ones.
    /// </summary>
    public enum EMonadCommandParameterState
    {
        /// <summary>The value is the default one: nothing is stored.</summary>
        Default,
        NewValue,
        NotChanged
    }

    /// <summary>
    /// One parameter value of a script or a cmdlet.
    /// </summary>
    /// <remarks>
    /// The text form (ValueToString(false)) is what the settings file stores (a password protected for the
    /// user) and SetValue reads back: array values one a line, an empty password as s_EmptyPassword. The
    /// quoted form is a PowerShell literal.
    /// </remarks>
    public class MonadCommandParameter : ICommandParameter
    {
        /// <summary>The text that stands for an empty password.</summary>
        public static readonly string s_EmptyPassword = "<EmptyPassword>";

        /// <summary>
        /// The switch test compares the type name, so a switch is still recognised when its type
        /// was not found and SysType fell back to string.
        /// </summary>
        private const string SwitchParameterTypeName = "System.Management.Automation.SwitchParameter";

        #region Constructors

        /// <summary>A type no loaded assembly holds, or no type name, is taken as text; its name is kept.</summary>
        public MonadCommandParameter(string name, object value, string typeName)
            : this(name, value, typeName, String.IsNullOrEmpty(typeName) ? typeof(string) : AssemblyTypesHelper.FindType(typeName) ?? typeof(string))
        {
        }

        /// <summary>
        /// sysType must not be null, because its FullName becomes TypeName.
        /// </summary>
        public MonadCommandParameter(string name, object value, Type sysType)
            : this(name, value, sysType.FullName, sysType)
        {
        }

        /// <summary>
        /// SetValue runs last because it reads TypeName and SysType.
        /// </summary>
        private MonadCommandParameter(string name, object value, string typeName, Type sysType)
        {
            Name = name;
            TypeName = typeName;
            SysType = sysType;
            SetValue(value);
        }

        /// <summary>Makes a parameter that holds the default value.</summary>
        public static MonadCommandParameter CreateFromMonadCommandParameterInfo(MonadCommandParameterInfo info)
        {
            return new MonadCommandParameter(info.Name, null, info.Type);
        }

        /// <summary>Makes a parameter that holds the default value of a prompt field.</summary>
        public static MonadCommandParameter CreateFromPSObject(string name, string typeFullName, PSObject defaultValue)
        {
            // The PSObject wrapper is dropped and only its base object is stored.
            return new MonadCommandParameter(name, defaultValue == null ? null : defaultValue.BaseObject, typeFullName);
        }
        #endregion

        #region Properties

        public string Name { get; private set; }
        public object Value { get; private set; }
        public Type SysType { get; private set; }

        /// <summary>Gets the full name of the parameter's type, also when no loaded assembly holds it.</summary>
        internal string TypeName { get; private set; }

        /// <summary>Gets or sets whether the value is asked for when the script runs.</summary>
        public bool Prompted { get; set; }
        #endregion

        #region Editors

        /// <summary>Determines whether the parameter is a switch.</summary>
        public bool IsSwitchCell()
        {
            return TypeName == SwitchParameterTypeName;
        }

        /// <summary>Determines whether the value is typed as text.</summary>
        public bool IsTextBoxCell()
        {
            // This goes by the converter of SysType, so a type that fell back to string always
            // counts as text.
            return TypeDescriptor.GetConverter(SysType).CanConvertFrom(typeof(string));
        }
        #endregion

        #region Value and text

        /// <summary>Sets the value; a text is turned into a value of the parameter's type, an empty one into none.</summary>
        public void SetValue(object value)
        {
            // Only a text is converted. Any other value, and any value of a text parameter, is
            // stored as it is.
            string text = value as string;
            // A switch parameter reads its text as a bool.
            Type type = IsSwitchCell() ? typeof(bool) : SysType;
            // The order of the tests matters. An empty text becomes null before the password test,
            // so an empty password must arrive as s_EmptyPassword to be kept. Array text is one
            // value per line, e.g. "1\n2" for int[] gives {1, 2}. A text the converter rejects is
            // kept as the text.
            Value = text == null || type == typeof(string) ? value
                : text.Length == 0 ? null
                : type == typeof(SecureString) ? ConvertStringToSecureString(text == s_EmptyPassword ? string.Empty : text)
                : type.IsArray ? init(text.Split('\n'), type)
                : TryParseValue(type, text) ? TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text)
                : value;
        }

        /// <summary>Gets the value as text.</summary>
        public string ValueToString(bool quote)
        {
            return ValueToString(Value, quote);
        }

        /// <summary>
        /// Gets a value as text; quoted, as a PowerShell literal: a text in single quotes, $true or $false,
        /// array values joined by commas. A password has no literal form.
        /// </summary>
        public static string ValueToString(object value, bool quote)
        {
            SecureString password = value as SecureString;
            Array values = value as Array;
            // A password has no quoted form, so quoting one gives an empty text.
            if (value == null || (password != null && quote))
                return string.Empty;
            if (password != null)
                return password.Length == 0 ? s_EmptyPassword : new NetworkCredential(string.Empty, password).Password;
            if (values != null)
                return string.Join(quote ? "," : "\n", values.Cast<object>().Select(v => ValueToString(v, quote)));
            if (quote && value is bool)
                return (bool)value ? "$true" : "$false";
            string text = TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);
            // Primitive values stay bare. Anything else is single-quoted with inner quotes
            // doubled, e.g. it's gives 'it''s'.
            return quote && !value.GetType().IsPrimitive ? "'" + text.Replace("'", "''") + "'" : text;
        }

        /// <summary>Determines whether the text stands for a value of the type.</summary>
        public static bool TryParseValue(Type elementType, string text)
        {
            try
            {
                // Any conversion failure counts as no match. The converted value is dropped, so
                // SetValue converts a second time.
                TypeDescriptor.GetConverter(elementType).ConvertFromInvariantString(text);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static SecureString ConvertStringToSecureString(string text)
        {
            return new NetworkCredential(string.Empty, text).SecurePassword;
        }
        #endregion

        #region Arrays

        /// <summary>Gets the element type of an array type, or the type itself.</summary>
        public static Type GetElementType(Type type)
        {
            return type.IsArray ? type.GetElementType() : type;
        }

        /// <summary>Gets the values of an array as texts, or null when the value is no array.</summary>
        public static string[] GetValuesAsStringArray(object value)
        {
            Array values = value as Array;
            return values == null ? null : values.Cast<object>().Select(v => ValueToString(v, false)).ToArray();
        }

        /// <summary>Makes an array of the element type of valueType from texts.</summary>
        public static object init(string[] values, Type valueType)
        {
            Type elementType = GetElementType(valueType);
            // The array gets one element per text, in order. A trailing empty line still makes an
            // element.
            Array array = Array.CreateInstance(elementType, values.Length);
            for (int i = 0; i < values.Length; i++)
            {
                // An element that fails to convert throws, so no partial array is returned.
                array.SetValue(TypeDescriptor.GetConverter(elementType).ConvertFromInvariantString(values[i]), i);
            }
            return array;
        }
        #endregion
    }
}
