// Stand-in for Windows PowerShell's System.Management.Automation assembly (the error-record chain).
// Only the members the view-model library and its callers use.
namespace System.Management.Automation
{
    /// <summary>An exception that carries a PowerShell error record.</summary>
    public interface IContainsErrorRecord
    {
        ErrorRecord ErrorRecord { get; }
    }

    /// <summary>A PowerShell error: its category and where in the script it happened.</summary>
    public class ErrorRecord
    {
        public ErrorRecord(Exception exception, string activity, InvocationInfo invocationInfo)
        {
            Exception = exception;
            CategoryInfo = new ErrorCategoryInfo(activity);
            InvocationInfo = invocationInfo;
        }

        public Exception Exception { get; private set; }

        public ErrorCategoryInfo CategoryInfo { get; private set; }

        public InvocationInfo InvocationInfo { get; private set; }
    }

    /// <summary>The category of an error: the activity that failed.</summary>
    public class ErrorCategoryInfo
    {
        internal ErrorCategoryInfo(string activity)
        {
            Activity = activity;
        }

        public string Activity { get; private set; }
    }

    /// <summary>Where a command was invoked: the position text shown with an error.</summary>
    public class InvocationInfo
    {
        public InvocationInfo(string positionMessage)
        {
            PositionMessage = positionMessage;
        }

        public string PositionMessage { get; private set; }
    }
}
