/*
 * Base for presenters whose parameter offers a list of values, which the subclass's ParseValues
 * fills.
 */
using System.Collections.Generic;
using Quest.PowerGUI.Interfaces;

namespace Quest.PowerGUI.ViewModel
{
    public abstract class MultiValuesCommandParameterPresenter : CommandParameterPresenter
    {
        public MultiValuesCommandParameterPresenter(ICommandParameter param, CommandParameterType parameterType)
            :base(param, parameterType)
        {
            Values = new List<CommandParameterValue>();
            // A virtual call from the constructor: ParseValues runs before any derived constructor
            // body.
            ParseValues();
        }

        public List<CommandParameterValue> Values { get; protected set; }
        public abstract void ParseValues();
    }
}
