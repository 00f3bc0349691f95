/*
 * Presents a Boolean command parameter as a fixed pair of choices, true and false, each with its
 * display string.
 */
using Quest.PowerGUI.Interfaces;

namespace Quest.PowerGUI.ViewModel
{
    public class BooleanCommandParameterPresenter : MultiValuesCommandParameterPresenter
    {
        public BooleanCommandParameterPresenter(ICommandParameter param)
            : base(param, CommandParameterType.Boolean)
        {
            
        }

        /// <summary>
        /// Values is not cleared first; it is filled once from the base constructor on a fresh
        /// list.
        /// </summary>
        public override void ParseValues()
        {            
            this.Values.Add(new CommandParameterValue(true, bool.TrueString));
            this.Values.Add(new CommandParameterValue(false, bool.FalseString));
        }
    }
}
