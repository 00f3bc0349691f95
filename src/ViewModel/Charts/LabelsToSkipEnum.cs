/*
 * Declares two enumerations: two label kinds and three attribute kinds.
 */
namespace Quest.PowerGUI.ViewModel.Charts
{
    public enum LabelsToSkipEnum { ItemLabels, SeriesLabels }

    public enum LocalizableAttributes { Description, DisplayName, Category }
}
