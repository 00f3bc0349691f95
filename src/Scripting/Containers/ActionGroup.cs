/*
 * Pane group whose UpdateGroup ignores the container and does nothing.
 */
namespace Quest.PowerGUI.Scripting
{
    public class ActionGroup : PaneGroup
    {  
        public ActionGroup() { }
        public override void UpdateGroup(IContainer cont) { }
    }
}
