using System;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// An object with an identity.
    /// </summary>
    public interface IIDItem
    {
        Guid ID { get; }
    }

    /// <summary>
    /// An item that knows the ID of the container it is stored in.
    /// </summary>
    public interface IContainsParentID
    {
        string ParentID { get; set; }
    }
}
