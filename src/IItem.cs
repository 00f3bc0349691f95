using System;
using System.Collections.Generic;
using Quest.PowerGUI.Engine.Shared;

namespace Quest.PowerGUI
{
    /// <summary>
    /// A node of the configuration tree: an action, a category, a type-specific container,
    /// a power pack entry or a trash entry.
    /// </summary>
    public interface IItem : IIDItem
    {
        new Guid ID { get; set; }
        string Name { get; set; }
        string Type { get; set; }
        object Value { get; }
        ItemReturnType ReturnType { get; set; }
        string ResultView { get; set; }
        Guid ChartPresetID { get; set; }
        bool IsDefault { get; set; }
        List<Guid> PowerPackIDs { get; }
    }

    /// <summary>
    /// An item of the configuration tree that holds other items.
    /// </summary>
    public interface IContainer : IItem
    {
        IList<IItem> Items { get; }

        /// <summary>On a type-specific container, the default action for that type.</summary>
        Guid DefaultActionID { get; set; }
    }
}
