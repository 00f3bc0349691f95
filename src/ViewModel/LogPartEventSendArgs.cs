using System;
using System.Drawing;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Interfaces;

namespace Quest.PowerGUI.ViewModel
{
    /// <summary>
    /// Argument for log requests
    /// </summary>
    public class LogPartEventSendArgs : HostPartEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the LogPartEventSendArgs class
        /// </summary>        
        public LogPartEventSendArgs(Point tokenPosition, Guid to)
        {
            // The getters read these keys back and cast them, so key names and stored types must
            // match those properties.
            this.Data.Add("TokenPosition", tokenPosition);
            this.Data.Add("To", to);
        }

        #region Public properties

        /// <summary>
        /// Click position
        /// </summary>
        public Point TokenPosition { get { return ((Point)this.Data["TokenPosition"]); } }

        public Guid To { get { return ((Guid)this.Data["To"]); } }

        #endregion
    }    
}
