using System.Collections.Generic;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;

namespace Quest.PowerGUI.Scripting
{
    /// <summary>
    /// A tree item as the add-on scripts see it.
    /// </summary>
    public abstract class Item
    {
        /// <param name="part">The part of the main window that shows the item.</param>
        protected Item(IViewPart part)
        {
            ChildItems = new List<Item>();
        }

        public abstract string Name { get; set; }
        public abstract string Icon { set; }
        public abstract NodeTypeEnum Type { get; }
        public abstract string[] ObjectType { get; set; }
        public abstract MonadScriptBlock Script { get; set; }
        public abstract bool IsDynamic { get; }

        /// <summary>Gets the child items, in the order of the tree.</summary>
        public IList<Item> ChildItems { get; private set; }
    }
}
