/*
 * Event data for an item event: the parent container, the item, the wrapped event arguments, a
 * level and a ParentResolved flag. All values are set once in the constructor and are read-only
 * afterwards.
 */
using System;

namespace Quest.PowerGUI.ViewModel
{
    public class ItemArgs : EventArgs
    {
        public ItemArgs(IContainer parentContainer, IItem executedItem, EventArgs args, int level, bool parentResolved)
        {
            ParentContainer = parentContainer;
            Args = args;
            Level = level;
            ExecutedItem = executedItem;
            ParentResolved = parentResolved;
        }

        public IContainer ParentContainer { get; private set; }
        public EventArgs Args { get; private set; }
        public int Level { get; private set; }
        public IItem ExecutedItem { get; private set; }
        public bool ParentResolved { get; private set; }
    }
}
