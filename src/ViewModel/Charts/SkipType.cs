/*
 * Declares a two-member enumeration: SkipEveryIndex and DrawEveryIndex.
 */
namespace Quest.PowerGUI.ViewModel.Charts
{
    public enum SkipType { SkipEveryIndex, DrawEveryIndex }
}
