/*
 * Event data describing an item moved from a source container and index to a target container and
 * index at a given level. Every value is fixed by the constructor and exposed through read-only
 * properties.
 */
using System;

namespace Quest.PowerGUI.ViewModel
{
    public class ItemMovedArgs :EventArgs
    {
        /// <summary>
        /// The constructor's parameter order is source item, source container, source index, then
        /// target container, target index and level.
        /// </summary>
        public ItemMovedArgs(IItem sourceItem, IContainer sourceContainer, int sourceIndex,
            IContainer targetContainer, int targetIndex, int level)
        {
            SourceItem = sourceItem;
            SourceContainer = sourceContainer;
            TargetContainer = targetContainer;
            TargetIndex = targetIndex;
            SourceIndex = sourceIndex;
            Level = level;
        }

        public IItem SourceItem { get; private set; }
        public IContainer SourceContainer { get; private set; }
        public int SourceIndex { get; private set; }
        public IContainer TargetContainer { get; private set; }
        public int TargetIndex { get; private set; }
        public int Level { get; private set; }
    }
}
