using System;
using System.Collections.Generic;
using Quest.PowerGUI.Interfaces;

namespace Quest.PowerGUI
{
    /// <summary>
    /// The registry of the application's host parts.
    /// </summary>
    public class HostFactory
    {
        private static readonly Dictionary<Guid, IHostPart> _parts = new Dictionary<Guid, IHostPart>();

        static HostFactory()
        {
            Current = new HostFactory();
        }

        public static HostFactory Current { get; private set; }

        /// <summary>Gets or sets the main application host.</summary>
        public object MainHost { get; set; }

        /// <summary>Registers a host part under its ID.</summary>
        public static void RegisterPart(IHostPart part)
        {
            _parts[part.ID] = part;
        }

        /// <summary>Gets the registered part with that ID, or null.</summary>
        public static IHostPart GetPartByID(Guid id)
        {
            IHostPart part;
            _parts.TryGetValue(id, out part);
            return part;
        }
    }
}
