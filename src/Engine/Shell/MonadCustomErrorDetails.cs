using System.Drawing;
using System.Management.Automation;

namespace Quest.PowerGUI.Engine.Shell
{
    /// <summary>
    /// The details of a PowerShell error, taken from its error record.
    /// </summary>
    public class MonadCustomErrorDetails
    {
        public MonadCustomErrorDetails(ErrorRecord record)
        {
            Message = record.Exception.Message;
            CategoryInfo = record.CategoryInfo;
        }

        public string Message { get; private set; }
        public ErrorCategoryInfo CategoryInfo { get; private set; }

        /// <summary>Gets the position of an entry that has no position in a script.</summary>
        public static Point UnknownLocation
        {
            get { return new Point(-1, -1); }
        }
    }
}
