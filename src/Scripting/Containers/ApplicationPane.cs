using System;

namespace Quest.PowerGUI.Scripting
{
    /// <summary>
    /// A pane of the main window as the add-on scripts see it.
    /// </summary>
    public class ApplicationPane
    {
        /// <param name="main">The part of the main window that shows the pane.</param>
        /// <param name="partId">The ID of the pane's host part.</param>
        public ApplicationPane(IViewPart main, Guid partId)
        {
        }
    }
}
