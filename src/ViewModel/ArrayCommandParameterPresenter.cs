/*
 * Presents an array-typed command parameter as an editable list of strings. ParseValues runs from
 * the base constructor and splits Value into distinct entries. SaveValues packs the list back into
 * Value for the parameter's system type.
 */
using Quest.PowerGUI.Interfaces;
using Quest.PowerGUI.Engine.Shared;

namespace Quest.PowerGUI.ViewModel
{
    public class ArrayCommandParameterPresenter : MultiValuesCommandParameterPresenter
    {
        #region contructors
        public ArrayCommandParameterPresenter(ICommandParameter param)
            : base(param, CommandParameterType.Array)
        {
            
        }
        #endregion

        #region ICommandParameterPresenter members
        /// <summary>
        /// Rebuilds Values from scratch, and a null array leaves the list empty. Duplicates are
        /// dropped, so the strings a, b, a give two entries, a and b.
        /// </summary>
        public override void ParseValues()
        {
            this.Values.Clear();
            string[] valuesFromParam = MonadCommandParameter.GetValuesAsStringArray(this.Value);
            if (valuesFromParam == null)
                return;
            
            foreach (string str in valuesFromParam)
            {
                //Add unique values
                if (!this.Values.Exists(iterValue => object.Equals(iterValue.Value, str)))
                {
                    this.Values.Add(new CommandParameterValue(str));
                }
            }
        }

        public void SaveValues()
        {
            string[] valuesToSet = new string[Values.Count];            

            for (int index = 0; index < Values.Count; index++ )
            {
                // Each entry's Value must be a string or null, or the cast throws.
                valuesToSet[index] = (string)Values[index].Value;
            }

            Value = MonadCommandParameter.init(valuesToSet, this.ValueType);
        }
        #endregion
    }    
}
