using System;
using System.Collections.Generic;

namespace Quest.PowerGUI.Engine.Shared
{
    /// <summary>
    /// Extensions of the main host for the management of power packs.
    /// </summary>
    public interface IContainsPowerPackManagementExtensions
    {
    }

    /// <summary>
    /// What to do with the items of a power pack that the user has moved elsewhere.
    /// </summary>
    public enum WhatDoOnMovedResult
    {
        /// <summary>Put them back where the power pack has them.</summary>
        RestoreParent,
        /// <summary>Leave them where the user has put them.</summary>
        KeepParent
    }

    /// <summary>
    /// Asks what to do with the items of a power pack that the user has moved elsewhere.
    /// </summary>
    public delegate WhatDoOnMovedResult WhatDoOnMovedItems(IList<IItem> conflictedItems);

    /// <summary>
    /// The identity and version of an installed power pack or of a power pack file.
    /// </summary>
    public class PowerPackInformation
    {
        /// <param name="powerPackContainer">The root of the power pack; its Type is the version.</param>
        public PowerPackInformation(IContainer powerPackContainer)
        {
            ID = powerPackContainer.ID;
            Version = powerPackContainer.Type;
        }

        public Guid ID { get; private set; }
        public string Version { get; private set; }
    }
}
