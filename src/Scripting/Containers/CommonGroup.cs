/*
 * Pane group whose UpdateGroup ignores the container and does nothing.
 */
namespace Quest.PowerGUI.Scripting
{
    public class CommonGroup : PaneGroup
    {
        public CommonGroup() { }
        public override void UpdateGroup(IContainer cont) {}
    }
}
