/*
 * Chooses the presenter object that displays and edits one command parameter. The info-based
 * CreatePresenter makes sure a parameter object exists, building one from the info when the info
 * carries none. It then checks the cmdlet's parameter-control table for a WMI class entry and
 * otherwise hands off to the type-based overload, which tests the parameter's system type in a
 * fixed order. Whichever presenter is chosen then gets the info's description.
 */
using System;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.Interfaces;

namespace Quest.PowerGUI.ViewModel
{
    public static class CommandParameterPresenterFactory
    {
        static CommandParameterPresenterFactory()
        {
            CollectionWMIClassesName = "CollectionWMIClasses";
        }

        public static ICommandParameterPresenter CreatePresenter(ICommandParameterInfo commandParameterInfo, string cmdlet)
        {
            var commandParameter = commandParameterInfo.CommandParameter;
            if (commandParameter == null)
            {
                commandParameter = MonadCommandParameter.CreateFromMonadCommandParameterInfo(commandParameterInfo as MonadCommandParameterInfo);
            }

            CommandParameterPresenter presenter = null;

            if (IsWMIClassesCommandParameter(commandParameterInfo, cmdlet))
            {
                presenter = new WMIClassesCommandParameterPresenter(commandParameter);
            }
            else
            {
                // The type-based overload returns the interface, so its result is cast back to the
                // class to reach Description.
                presenter = CreatePresenter(commandParameter) as CommandParameterPresenter;
            }

            presenter.Description = commandParameterInfo.Description;

            return presenter;
        }

        /// <summary>
        /// The order of the tests decides ties. Enum, bool and DateTime are checked before the
        /// switch and text box checks, so a bool parameter always gets the Boolean presenter.
        /// SecureString is tested after IsTextBoxCell, so a secure parameter that IsTextBoxCell
        /// accepts gets the plain string presenter. Arrays need both HasElementType and IsArray,
        /// and any other type falls back to the string presenter.
        /// </summary>
        public static ICommandParameterPresenter CreatePresenter(ICommandParameter commandParameter)
        {
            var param = commandParameter as MonadCommandParameter;
            var pType = param.SysType;
            ICommandParameterPresenter retVal = null;

            if (pType.IsEnum)
            {
                retVal = new EnumCommandParameterPresenter(param);
            }
            else if (pType == typeof(bool))
            {
                retVal = new BooleanCommandParameterPresenter(param);
            }
            else if (pType == typeof(System.DateTime))
            {
                retVal = new DateTimeCommandParameterPresenter(param);
            }
            else if (param.IsSwitchCell())
            {
                retVal = new SwitchCommandParameterPresenter(param);
            }
            else if (param.IsTextBoxCell())
            {
                retVal = new StringCommandParameterPresenter(param);
            }
            else if (pType == typeof(System.Security.SecureString))
            {
                retVal = new SecureStringCommandParameterPresenter(param);
            }
            else if (pType.HasElementType && pType.IsArray)
            {
                retVal = new ArrayCommandParameterPresenter(param);
            }
            else
            {
                retVal = new StringCommandParameterPresenter(param);
            }

            return retVal;
        }

        #region methods
        private static string CollectionWMIClassesName { get; set; }
        /// <summary>
        /// The cmdlet name and the parameter name are both lowercased before the two nested
        /// lookups, so the match ignores case. For example, cmdlet "Get-X" with parameter "Class"
        /// is looked up as "get-x" then "class". The result is false for an empty Type, cmdlet or
        /// Name, or for a missing key at either level.
        /// </summary>
        private static bool IsWMIClassesCommandParameter(ICommandParameterInfo commandParameterInfo, string cmdlet)
        {
            if (String.IsNullOrEmpty(commandParameterInfo.Type))
                return false;

            if (String.IsNullOrEmpty(cmdlet) || String.IsNullOrEmpty(commandParameterInfo.Name))
                return false;

            string storeCmdlet = cmdlet.ToLower();
            string storeArg = commandParameterInfo.Name.ToLower();

            if (!MonadCommandFactory.CmdletParamCtrls.ContainsKey(storeCmdlet))
                return false;

            if (!MonadCommandFactory.CmdletParamCtrls[storeCmdlet].ContainsKey(storeArg))
                return false;

            // The == operator on strings compares ordinally, so the stored control name must match
            // CollectionWMIClassesName exactly, including case.
            if (MonadCommandFactory.CmdletParamCtrls[storeCmdlet][storeArg] == CollectionWMIClassesName)
                return true;

            return false;
        }
        #endregion
    }
}
