/*
 * Event arguments for a log entry. Every field lives in the inherited Data dictionary under a
 * fixed key, and each property casts its entry back to its type.
 */
using System;
using System.Drawing;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.Interfaces;

namespace Quest.PowerGUI.ViewModel
{
    public class LogPartEventReceiveArgs : HostPartEventArgs
    {
        #region constants
        public const string s_strKeyBackgroundColor = "BackgroundColor";
        public const string s_strKeyForegroundColor = "ForegroundColor";
        #endregion
        #region contructors
        /// <summary>
        /// Copies every key of the other instance, so any extra entries beyond the five standard
        /// ones carry over too.
        /// </summary>
        public LogPartEventReceiveArgs(LogPartEventReceiveArgs e)
        {
            foreach (string strKey in e.Data.Keys)
            {
                this.Data.Add(strKey, e.Data[strKey]);
            }
        }

        /// <summary>
        /// The keys written here are the ones the properties read, so renaming either side breaks
        /// the casts.
        /// </summary>
        public LogPartEventReceiveArgs(LogEventType type, string message, string details, Point token, Guid senderId)
        {
            this.Data.Add("Type", type);
            this.Data.Add("Message", message);
            this.Data.Add("TokenPosition", token);
            this.Data.Add("Details", details);
            this.Data.Add("From", senderId);
        }
        #endregion

        #region properties
        public LogEventType LogEventType { get { return ((LogEventType)this.Data["Type"]); } }

        public virtual string Message { get { return (string)this.Data["Message"]; } }

        public Point TokenPosition { get { return ((Point)this.Data["TokenPosition"]); } }

        public virtual string Details { get { return (string)this.Data["Details"]; } }

        public Guid From { get { return ((Guid)this.Data["From"]); } }

        /// <summary>
        /// Forwards MonadCustomErrorDetails.UnknownLocation so callers can compare TokenPosition
        /// against it.
        /// </summary>
        public static Point UnknownLocation
        {
            get { return MonadCustomErrorDetails.UnknownLocation; }
        }
        #endregion
    }
}
