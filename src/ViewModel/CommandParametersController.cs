/*
 * Maps edited grid columns onto command parameter infos and decides whether an edited value counts
 * as new, unchanged or default. CommandInfoParametersController builds infos from host field
 * descriptions for prompting. It stores edits on those infos and reads them back as a
 * name-to-value dictionary. MonadScriptBlockParametersController gathers edited values into a
 * script block's parameter list and counts the prompted ones so NotPrompted can be set. Initalize
 * must run before any save, since it sets ScriptBlock and clears its parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Quest.PowerGUI.Interfaces;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell.Host;
using System.Collections.ObjectModel;
using System.Security;

namespace Quest.PowerGUI.ViewModel
{
    public abstract class CommandParametersController
    {
        static CommandParametersController()
        {
            InvalidChars = new char[] { '{', '}', '[', ']', '(', ')' };
        }

        protected static char[] InvalidChars { get; set;}

        /// <summary>
        /// Returns null for a null commandInfo, and otherwise the first parameter whose name
        /// matches, ignoring case. Text from the first bracket or brace onward is cut, so "Path[0]"
        /// is compared as "Path". When a cut happened, the full name "Path[0]" may also match.
        /// </summary>
        public static ICommandParameterInfo GetCommandParameterInfo(ICommandInfo commandInfo, string columnName)
        {
            if (commandInfo == null)
                return null;

            string columnNameInner = columnName;
            int indexOfChar = columnNameInner.IndexOfAny(InvalidChars);
            if (indexOfChar != -1)
            {
                columnNameInner = columnNameInner.Remove(indexOfChar);
            }

            return commandInfo.Parameters.FirstOrDefault(
                prmInfo => ((String.Compare(prmInfo.Name, columnNameInner, true) == 0) ||
                (indexOfChar != -1 && (String.Compare(prmInfo.Name, columnName, true) == 0))));
        }

        /// <summary>
        /// Compares text forms, case-sensitively. Empty new text gives Default. With no stored
        /// value, the result is NewValue if the text differs from the default, otherwise Default.
        /// With a stored value, equal text gives NotChanged, and differing text gives NewValue
        /// unless it equals the default, in which case it stays Default.
        /// </summary>
        protected static EMonadCommandParameterState IsNewValue(MonadCommandParameterInfo info, object value)
        {
            EMonadCommandParameterState retVal = EMonadCommandParameterState.Default;
            MonadCommandParameter mcp = new MonadCommandParameter(info.Name, value, info.Type);
            string newValue = mcp.ValueToString(false);
            if (String.IsNullOrEmpty(newValue))
            {
                return retVal;
            }
            MonadCommandParameter defaultMcp = MonadCommandParameter.CreateFromMonadCommandParameterInfo(info);
            string defaultValue = defaultMcp.ValueToString(false);
            if (info.ParamValue == null)
            {
                if (String.Compare(newValue, defaultValue) != 0)
                {
                    retVal = EMonadCommandParameterState.NewValue;
                }
            }
            else
            {
                string oldValue = info.ParamValue.ValueToString(false);
                if (String.Compare(newValue, oldValue) != 0)
                {
                    if (String.Compare(newValue, defaultValue) != 0)
                    {
                        retVal = EMonadCommandParameterState.NewValue;
                    }
                }
                else
                {
                    retVal = EMonadCommandParameterState.NotChanged;
                }
            }
            return retVal;
        }
    }

    public class CommandInfoParametersController : CommandParametersController
    {
        /// <summary>
        /// Builds one info per description, in the order given. Each info's ParamValue is preset
        /// from the field's default value, so that value shows first.
        /// </summary>
        public static List<MonadCommandParameterInfo> GetCommandParameterInfos(Collection<MonadFieldDescription> descriptions)
        {
            var retVal = new List<MonadCommandParameterInfo>();
            foreach (var el in descriptions)
            {
                var curInfo = new MonadCommandParameterInfo(el.Name, el.ParameterTypeFullName, el.HelpMessage);
                MonadCommandParameter curParam = MonadCommandParameter.CreateFromPSObject(el.Name, el.ParameterTypeFullName, el.GetDefaultValue());
                curInfo.ParamValue = curParam;
                retVal.Add(curInfo);
            }
            return retVal;
        }

        public static MonadCommandInfo GetCommandInfo(string cmdlet, MonadCommandParameterInfo[] parameters)
        {
            return new MonadCommandInfo(true, cmdlet, null, null, parameters)
            { NeedSortParams = false };
        }

        /// <summary>
        /// Same as the array overload, but the parameter infos are built from the host field
        /// descriptions first.
        /// </summary>
        public static MonadCommandInfo GetCommandInfo(string cmdlet, Collection<MonadFieldDescription> descriptions)
        {
            var parameterInfos = GetCommandParameterInfos(descriptions);

            return new MonadCommandInfo(true, cmdlet, null, null, parameterInfos.ToArray())
            { NeedSortParams = false };
        }

        /// <summary>
        /// Each entry takes the stored value if there is one, otherwise a value built from the
        /// info's default. A null SecureString becomes an empty SecureString, so secure entries are
        /// never null. Dictionary.Add throws if two parameters share a name.
        /// </summary>
        public static Dictionary<string, object> GetPromptResult(MonadCommandInfo cmdinfo)
        {
            Dictionary<string, object> dictParams = new Dictionary<string, object>();

            MonadCommandParameter param;
            object val;
            foreach (MonadCommandParameterInfo info in cmdinfo.Parameters)
            {
                param = info.ParamValue == null ?
                    MonadCommandParameter.CreateFromMonadCommandParameterInfo(info) : info.ParamValue;

                val = param.Value;

                if (val == null && param.SysType == typeof(SecureString))
                {
                    val = new SecureString();
                }
                dictParams.Add(info.Name, val);
            }
            return dictParams;
        }

        /// <summary>
        /// Resolves the column to its parameter info, then saves the value and records the prompt
        /// flag.
        /// </summary>
        public static void Save(ICommandInfo commandInfo, string columnName, object value, bool prompt)
        {
            ICommandParameterInfo cpi = GetCommandParameterInfo(commandInfo, columnName);
            Save(cpi, value, prompt);
        }

        /// <summary>
        /// Infos that are not MonadCommandParameterInfo are ignored. Prompted is set even when the
        /// value was not stored as new.
        /// </summary>
        private static void Save(ICommandParameterInfo commandParameterInfo, object value, bool prompt)
        {
            MonadCommandParameterInfo info = commandParameterInfo as MonadCommandParameterInfo;
            if (info == null)
                return;

            Save(info, value);
            info.Prompted = prompt;
        }

        /// <summary>
        /// NewValue updates the existing ParamValue in place, or creates one if none exists.
        /// Default drops ParamValue so the info's default applies. NotChanged leaves everything as
        /// it was.
        /// </summary>
        public static void Save(ICommandParameterInfo commandParameterInfo, object value)
        {
            MonadCommandParameterInfo info = commandParameterInfo as MonadCommandParameterInfo;
            if (info == null)
                return;

            var isNew = IsNewValue(info, value);
            if (isNew == EMonadCommandParameterState.NewValue)
            {
                if (info.ParamValue != null)
                {
                    info.ParamValue.SetValue(value);
                }
                else
                {
                    info.ParamValue = new MonadCommandParameter(info.Name, value, info.Type);
                }
            }
            else if (isNew == EMonadCommandParameterState.Default)
            {
                // For example, when the field is cleared or set back to its default text, the
                // stored value is discarded.
                info.ParamValue = null;
            }
        }

        public static MonadCommandParameterInfo GetSecureCommandParameterInfo(string name)
        {
            return new MonadCommandParameterInfo(name, "System.Security.SecureString", null);
        }
    }

    public class MonadScriptBlockParametersController : CommandParametersController
    {
        public MonadScriptBlockParametersController()
        {
            CountOfPromptParameters = 0;
        }

        #region methods
        /// <summary>
        /// Counts prompted parameters added since construction; SaveMonadScriptBlock derives
        /// NotPrompted from it.
        /// </summary>
        private int CountOfPromptParameters { get; set; }

        /// <summary>
        /// Finds the command definition by the command's name and resolves the column against it.
        /// Nothing happens when either lookup fails.
        /// </summary>
        private void SaveMonadCommand(MonadCommand cmd, string columnName, object value, bool prompt)
        {
            MonadCommandInfo commandInfo = MonadCommandFactory.GetCommand(cmd.Name);
            if (commandInfo == null)
                return;

            ICommandParameterInfo info = CommandParametersController.GetCommandParameterInfo(commandInfo, columnName);
            MonadCommandParameterInfo pi = info as MonadCommandParameterInfo;
            if (pi == null)
            {
                return;
            }

            EMonadCommandParameterState isnew = IsNewValueOrEmptyPassword(pi, value);
            // NotChanged values are added as well, because Initalize emptied the parameter list
            // and unchanged values would otherwise be lost.
            if (isnew == EMonadCommandParameterState.NewValue || isnew == EMonadCommandParameterState.NotChanged)
            {
                MonadCommandParameter param = new MonadCommandParameter(info.Name, value, info.Type);
                param.Prompted = prompt;
                ((MonadScriptBlock)cmd).Parameters.Add(param);
                if (prompt)
                {
                    CountOfPromptParameters++;
                }
            }
        }

        #endregion

        public void Initalize(MonadScriptBlock cmd)
        {
            this.ScriptBlock = cmd;
            this.ScriptBlock.Parameters.Clear();
        }

        private MonadScriptBlock ScriptBlock { get; set; }

        /// <summary>
        /// A MonadCommand resolves its parameter through the command factory. Any other script
        /// block uses the supplied commandParameter directly. NotPrompted is recomputed after every
        /// save.
        /// </summary>
        public void SaveMonadScriptBlock(string columnName, object value, bool prompt, ICommandParameter commandParameter)
        {
            MonadCommand cmd = this.ScriptBlock as MonadCommand;
            if (cmd != null)
            {
                SaveMonadCommand(cmd, columnName, value, prompt);
            }
            else
            {
                SaveCommandParameter(ScriptBlock, columnName, value, prompt, commandParameter);
            }
            ScriptBlock.NotPrompted = (CountOfPromptParameters == 0);
        }

        /// <summary>
        /// Throws NotSupportedException if either block is null. Parameters from the second block
        /// are added only if their text is non-empty and no parameter of the same name, ignoring
        /// case, is already in the clone, so the first block wins. For example, {A=1} merged with
        /// {a=2, B=3, C=""} gives {A=1, B=3}.
        /// </summary>
        public static MonadScriptBlock MergeMonadScriptBlocks(MonadScriptBlock scriptBlock1, MonadScriptBlock scriptBlock2)
        {
            if (scriptBlock1 == null || scriptBlock2 == null)
                throw new NotSupportedException();

            MonadScriptBlock retVal = (MonadScriptBlock)scriptBlock1.Clone();
            if (retVal != null)
            {
                foreach (var p1 in scriptBlock2.Parameters)
                {
                    bool addParameter = !String.IsNullOrEmpty(p1.ValueToString(false));
                    foreach (var p2 in retVal.Parameters)
                    {
                        if (String.Compare(p1.Name, p2.Name, true) == 0)
                        {
                            addParameter = false;
                            break;
                        }
                    }
                    if (addParameter)
                    {
                        retVal.Parameters.Add(p1);
                    }
                }
            }
            return (MonadScriptBlock)retVal.Clone();
        }

        /// <summary>
        /// Writes the value into the supplied parameter object itself and adds that object, and
        /// only when the value counts as new.
        /// </summary>
        private void SaveCommandParameter(MonadScriptBlock cmd, string columnName, object value, bool prompt, ICommandParameter commandParameter)
        {
            MonadCommandParameter param = commandParameter as MonadCommandParameter;

            EMonadCommandParameterState isnew = IsNewValue(param, value);
            if (isnew == EMonadCommandParameterState.NewValue)
            {
                param.SetValue(value);
                param.Prompted = prompt;
                cmd.Parameters.Add(param);
                if (prompt)
                {
                    CountOfPromptParameters++;
                }
            }
        }

        /// <summary>
        /// A Default result is upgraded to NewValue for a SecureString whose text is empty or
        /// equals s_EmptyPassword, ignoring case. This way an empty password is still added to the
        /// script block.
        /// </summary>
        private static EMonadCommandParameterState IsNewValueOrEmptyPassword(MonadCommandParameterInfo info, object value)
        {
            EMonadCommandParameterState retVal = IsNewValue(info, value);
            if (retVal == EMonadCommandParameterState.Default)
            {
                MonadCommandParameter param = new MonadCommandParameter(info.Name, value, info.Type);
                if (param.SysType == typeof(SecureString))
                {
                    string oldValue = param.ValueToString(false);
                    if (String.IsNullOrEmpty(oldValue) ||
                        String.Compare(oldValue, MonadCommandParameter.s_EmptyPassword, true) == 0)
                    {
                        retVal = EMonadCommandParameterState.NewValue;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Unlike the base check, there is no comparison with a default: null text counts as empty,
        /// and the result is only NewValue or NotChanged. A SecureString whose old text is empty or
        /// the empty-password marker always counts as new.
        /// </summary>
        private static EMonadCommandParameterState IsNewValue(MonadCommandParameter oldParam, object value)
        {
            EMonadCommandParameterState retVal = EMonadCommandParameterState.NotChanged;
            MonadCommandParameter param = new MonadCommandParameter(oldParam.Name, value, oldParam.SysType);
            string newValue = param.ValueToString(false) ?? String.Empty;
            string oldValue = oldParam.ValueToString(false) ?? String.Empty;
            if (String.Compare(newValue, oldValue) != 0)
            {
                retVal = EMonadCommandParameterState.NewValue;
            }
            if (oldParam.SysType == typeof(SecureString) && retVal == EMonadCommandParameterState.NotChanged)
            {
                if (String.IsNullOrEmpty(oldValue) ||
                    String.Compare(oldValue, MonadCommandParameter.s_EmptyPassword, true) == 0)
                {
                    retVal = EMonadCommandParameterState.NewValue;
                }
            }
            return retVal;
        }
    }
}
