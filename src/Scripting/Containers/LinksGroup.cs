/*
 * Defines a pane group whose update ignores the given container and changes nothing.
 */
namespace Quest.PowerGUI.Scripting
{
    public class LinksGroup : PaneGroup
    {
        public LinksGroup() { }
        public override void UpdateGroup(IContainer cont) { }
    }
}
