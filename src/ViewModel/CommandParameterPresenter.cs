/*
 * Base for presenters that wrap an ICommandParameter. The constructor snapshots the parameter's
 * value and system type, and formatting and parsing go through MonadCommandParameter.
 */
using System;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Interfaces;

namespace Quest.PowerGUI.ViewModel
{
    public abstract class CommandParameterPresenter : ICommandParameterPresenter
    {        
        public CommandParameterPresenter(ICommandParameter param, 
                CommandParameterType parameterType)
        {
            Parameter = param;
            // Setting Value later does not write back to Parameter.
            Value = param.Value;
            ValueType = param.SysType;
            ParameterType = parameterType;

            DefaultValue = string.Empty;
        }

        public ICommandParameter Parameter { get; private set;}
        public object Value { get; set;}      
        public Type ValueType { get; protected set; }
        public CommandParameterType ParameterType { get; protected set; }     
        public object DefaultValue { get;  protected set; }
        public string Description { get; set; }


        public virtual string GetFormattedValue<T>(T param)
        {
            // Null gives an empty string instead of being formatted.
            if(param == null)
                return string.Empty;

            return MonadCommandParameter.ValueToString(param, false);
        }

        public virtual bool TryParseValue<T>(T param)
        {            
            // Validates against the element type of ValueType using param.ToString(), so param
            // must not be null.
            return MonadCommandParameter.TryParseValue(
                MonadCommandParameter.GetElementType(this.ValueType),
                param.ToString()
                );            
        }
    }
}
