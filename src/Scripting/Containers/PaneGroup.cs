/*
 * Abstract pane group: each subclass updates itself from a container.
 */
namespace Quest.PowerGUI.Scripting
{
    public abstract class PaneGroup
    {  
        public abstract void UpdateGroup(IContainer cont);
    }
}
