/*
 * Declares an enumeration with exactly two members, X and Y.
 */
namespace Quest.PowerGUI.ViewModel.Charts
{
    public enum AxisType { X, Y };
}
