/*
 * Declares an interface exposing a definition index, removal or forcing by index, and
 * parameterless addition.
 */
namespace Quest.PowerGUI.ViewModel.Charts
{
    public interface IDefinitionDependentSetting
    {
        int ChartDefinitionIndex { get; }

        void RemoveDefinition(int index);
        void ForceDefinition(int index);
        void AddDefinition();
    }
}
