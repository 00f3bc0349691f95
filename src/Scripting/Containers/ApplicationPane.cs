using System;

namespace Quest.PowerGUI.Scripting
{
    /// <summary>
    /// A pane of the main window as the add-on scripts see it.
    /// </summary>
    public class ApplicationPane
    {
        public ApplicationPane(IViewPart main, Guid partId)
        {
            Main = main;
            PartID = partId;
        }

        /// <summary>Gets the part of the main window that shows the pane.</summary>
        protected IViewPart Main { get; private set; }

        /// <summary>Gets the ID of the pane's host part.</summary>
        protected Guid PartID { get; private set; }
    }
}
