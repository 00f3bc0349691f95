/*
 * Holds value/display pairs and the concrete presenters built by the factory. Multi-value
 * presenters fill Values inside ParseValues with CommandParameterValue items: enum names, the two
 * boolean strings, or WMI class names under "root". Single-value presenters instead set a default
 * and a formatting rule. The DateTime presenter starts at the current time and uses a
 * culture-based pattern. The SecureString presenter starts from an empty secure string and shows a
 * fixed-length mask.
 */
using System;

namespace Quest.PowerGUI.ViewModel
{
    public class CommandParameterValue
    {
        public CommandParameterValue()
        {
        }

        public CommandParameterValue(object value, string display):this()
        {
            Value = value;
            Display = display;
        }

        /// <summary>
        /// The display text comes from value.ToString() in the constructor chain, so value must not
        /// be null or the call throws before the body runs.
        /// </summary>
        public CommandParameterValue(object value)
            : this(value, value.ToString())
        {
        }

        public string Display { get; set; }
        public object Value { get; set; }
    }

    public class DateTimeCommandParameterPresenter : CommandParameterPresenter
    {
        #region .ctor
        public DateTimeCommandParameterPresenter(Interfaces.ICommandParameter param)
            : base(param, CommandParameterType.DateTime)
        {
            // The default is taken once, when the presenter is built, and not when the value is
            // edited.
            DefaultValue = DateTime.Now;
            string dFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            string tFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
            // The pattern joins the current culture's short date and long time patterns with a
            // space. Under en-US this gives "M/d/yyyy h:mm:ss tt".
            FormatType = String.Format("{0} {1}", dFormat, tFormat);
        }
        #endregion

        #region methods
        public string FormatType { get; private set; }

        /// <summary>
        /// Overload resolution prefers the non-generic DateTime overload below for a DateTime
        /// argument. This generic path therefore only handles other types, using the base
        /// formatting.
        /// </summary>
        public override string GetFormattedValue<T>(T param)
        {
            return base.GetFormattedValue<T>(param);
        }

        public string GetFormattedValue(DateTime param)
        {
            return param.ToString(FormatType);
        }
        #endregion
    }

    public class EnumParameterValue : CommandParameterValue
    {
        public EnumParameterValue(string display, Type type)
        {
            Display = display;
            // The display text is the enum member name, so parsing it back with Enum.Parse yields
            // the matching value.
            Value = Enum.Parse(type, display);
        }
    }

    public class EnumCommandParameterPresenter : MultiValuesCommandParameterPresenter
    {
        #region .ctor
        public EnumCommandParameterPresenter(Interfaces.ICommandParameter param)
            : base(param, CommandParameterType.Enum)
        {
        }
        #endregion

        #region methods
        public override void ParseValues()
        {
            // ValueType is the enum type here, and each declared name, aliases included, becomes
            // one entry whose display equals its name.
            foreach (var display in Enum.GetNames(ValueType))
            {
                Values.Add(new EnumParameterValue(display, ValueType));
            }
        }
        #endregion
    }

    public class SecureStringCommandParameterPresenter : CommandParameterPresenter
    {
        #region .ctor
        public SecureStringCommandParameterPresenter(Interfaces.ICommandParameter param)
            : base(param, CommandParameterType.SecureString)
        {
            DefaultValue = new System.Security.SecureString();
        }
        #endregion

        #region methods
        public string GetFormatType(char passwordChar)
        {
            // The mask is always eight copies of passwordChar, whatever the real length, so '*'
            // gives "********" for any non-empty password.
            return String.Format("{0}{0}{0}{0}{0}{0}{0}{0}", passwordChar);
        }

        /// <summary>
        /// Null or empty text maps back to DefaultValue. Any other text is converted into a new
        /// SecureString.
        /// </summary>
        public object ParseFormattedValue(object formattedValue)
        {
            string pass = formattedValue as string;
            if (pass == null || String.IsNullOrEmpty(pass))
            {
                return DefaultValue;
            }
            return Engine.Shared.MonadCommandParameter.ConvertStringToSecureString(pass);
        }

        public object GetFormattedValue(object value, char passwordChar)
        {
            var ss = value as System.Security.SecureString;
            // Anything that is not a SecureString, or is an empty one, shows as an empty string;
            // only a non-empty secure value gets the mask.
            if (ss == null || ss.Length == 0)
                return String.Empty;

            return GetFormatType(passwordChar);
        }
        #endregion
    }

    public class StringCommandParameterPresenter : CommandParameterPresenter
    {
        #region .ctor
        public StringCommandParameterPresenter(Interfaces.ICommandParameter param)
            : base(param, CommandParameterType.String)
        {
        }
        #endregion
    }

    public class SwitchCommandParameterPresenter : MultiValuesCommandParameterPresenter
    {
        #region .ctor
        public SwitchCommandParameterPresenter(Interfaces.ICommandParameter param)
            : base(param, CommandParameterType.Switch)
        {
            // ValueType is string, so the current value is stored as text from ValueToString and
            // compared against the "True"/"False" entries.
            ValueType = typeof(string);
            if (param.Value != null)
            {
                Value = Engine.Shared.MonadCommandParameter.ValueToString(param.Value, false);
            }
        }
        #endregion

        #region methods
        public override void ParseValues()
        {
            // bool.ToString() produces "True" and "False", and each is both the value and the
            // display text.
            Values.Add(new CommandParameterValue(true.ToString()));
            Values.Add(new CommandParameterValue(false.ToString()));
        }
        #endregion
    }

    public class WMIClassesCommandParameterPresenter : MultiValuesCommandParameterPresenter
    {
        #region .ctor
        public WMIClassesCommandParameterPresenter(Interfaces.ICommandParameter param)
            : base(param, CommandParameterType.WMIClasses)
        {
        }
        #endregion

        #region methods
        public override void ParseValues()
        {
            // Each class under the "root" namespace becomes an entry whose value and display are
            // both its name.
            foreach (var wmi in Engine.Shell.MonadCommandFactory.WMIClasses.GetClasses("root"))
            {
                Values.Add(new CommandParameterValue(wmi.Name));
            }
        }
        #endregion
    }
}
