/*
 * Turns engine errors and plain text into log messages and sends them through an
 * IMessageDispatcher, and on the receiving side hands incoming log messages to a subscriber.
 * WriteError first runs ParseError to build both the log message and an exception/message pair,
 * then dispatches the log message. The WriteLog overloads build a log message aimed at the log
 * part under a static lock and send it. ProcessMessage filters incoming host messages by type and
 * passes only log messages to ProcessMessageEvent.
 */
using System;
using Quest.PowerGUI.Interfaces;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.Engine.Shell.Host;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace Quest.PowerGUI.ViewModel
{
    public class LogViewModel
    {
        /// <summary>
        /// Shared by all instances and created once in the static constructor, so WriteLog calls
        /// from any thread build and send their messages one at a time.
        /// </summary>
        private static object SyncLocker { get; set; }

        public EventHandler<LogPartEventReceiveArgs> ProcessMessageEvent;

        static LogViewModel()
        {
            SyncLocker = new object();
        }

        /// <summary>
        /// Writes an error to the log and returns the exception with its error message
        /// </summary>
        /// <param name="dispatcher"></param>
        /// <param name="senderId"></param>
        /// <param name="ea"></param>
        /// <returns>An exception and a <see cref="string"/> with the error message.</returns>
        public static Pair<Exception, string> WriteError(IMessageDispatcher dispatcher, Guid senderId, EnginePartEventArgs ea)
        {
            LogPartEventReceiveArgs lea = null;
            // ParseError fills lea through the out parameter; that same object is the one sent to
            // the dispatcher.
            Pair<Exception, string> error = ParseError(senderId, ea, out lea);

            // Log the message
            dispatcher.SendMessage(lea);

            return error;
        }

        public static Pair<Exception, string> ParseError(Guid senderId, EnginePartEventArgs ea, out LogPartEventReceiveArgs lpea)
        {
                        Exception runError;
                        // Kept as the message when the event data holds no exception.
                        string errorMessage = Properties.Resources.ErrorOccuredMessage;
                        string position = string.Empty;

                        // The exception is stored in the event data under a fixed key and may be
                        // absent, giving null.
                        runError = ea.GetData<Exception>("error_9cfd4bef-a1e3-4b6d-90b9-0deabc6bd9aa");

                        if (runError != null)
                        {
                            errorMessage = runError.Message;
                            if (ea.Status == EngineStatusEnum.AbortedError)
                            {
                                // Only applies to aborted runs, and if the shell returns error
                                // details below, their message replaces this one.
                                errorMessage = String.Format(Properties.Resources.ErrProfileExecution, runError.Message);
                            }

                            MonadCustomErrorDetails detail = MonadShell.GetErrorDetails(runError);
                            if (detail != null)
                            {
                                errorMessage = detail.Message;
                                // For example, a detail message "Access denied" with activity
                                // "Get-Item" becomes "Access denied (Get-Item)".
                                if ((detail.CategoryInfo != null) && (!String.IsNullOrEmpty(detail.CategoryInfo.Activity)))
                                    errorMessage += string.Format(" ({0})", detail.CategoryInfo.Activity);
                            }

                            IContainsErrorRecord containsErrorRecord = runError as IContainsErrorRecord;
                            // Position stays empty unless the exception carries an error record
                            // with invocation info; otherwise the trimmed position message is
                            // used.
                            position = containsErrorRecord == null || containsErrorRecord.ErrorRecord.InvocationInfo == null ? "" : containsErrorRecord.ErrorRecord.InvocationInfo.PositionMessage.Trim();
                        }
                        // Write to the log window
                        lpea = new LogPartEventReceiveArgs(LogEventType.Error, errorMessage, position,
                            LogPartEventReceiveArgs.UnknownLocation, senderId);

                        // if Exception is null
                        runError = runError == null ? new ArgumentException() : runError;
                        // A blank ArgumentException stands in when no exception was stored, so
                        // callers always receive a non-null exception.
                        return new Pair<Exception, string>(runError, errorMessage);
        }

        /// <summary>
        /// Writes the message to the log.
        /// </summary>
        /// <param name="dispatcher"></param>
        /// <param name="senderId"></param>
        /// <param name="message"></param>
        /// <param name="position"></param>
        /// <param name="t"></param>
        public static void WriteLog(IMessageDispatcher dispatcher, Guid senderId, string message, string position, LogEventType t)
        {
            LogViewModel.WriteLog(dispatcher, senderId, message, position, t, null);
        }

        /// <summary>
        /// Writes the message to the log.
        /// </summary>
        /// <param name="dispatcher"></param>
        /// <param name="senderId"></param>
        /// <param name="message"></param>
        /// <param name="position"></param>
        /// <param name="t"></param>
        /// <param name="param"></param>
        public static void WriteLog(IMessageDispatcher dispatcher, Guid senderId, string message, string position, LogEventType t, HostWriteCallbackParameter param)
        {
            // Null or empty messages are dropped without sending anything.
            if (string.IsNullOrEmpty(message))
                return;

            LogPartEventReceiveArgs lea = null;

            lock (SyncLocker)
            {
                lea = new LogPartEventReceiveArgs(t, message, position, LogPartEventReceiveArgs.UnknownLocation, senderId);

                // Routes the message to the log part by its settings ID.
                lea.Target = SettingsManager.ID_LOGPART;
                if (param != null)
                {
                    // Colors are attached only when a host write callback parameter is given; the
                    // message is newly built, so these keys are not yet present.
                    lea.Data.Add(LogPartEventReceiveArgs.s_strKeyBackgroundColor, param.BackgroundColor);
                    lea.Data.Add(LogPartEventReceiveArgs.s_strKeyForegroundColor, param.ForegroundColor);
                }
                dispatcher.SendMessage(lea);
            }
        }

        public bool IsLogPartEvent(HostPartEventArgs e)
        {
            return e is LogPartEventReceiveArgs;
        }

        public void ProcessMessage(IHostPart sender, HostPartEventArgs e)
        {
            // Messages of other types are ignored, and nothing happens when no handler is
            // assigned.
            if (IsLogPartEvent(e))
                if (ProcessMessageEvent != null)
                    this.ProcessMessageEvent(sender, (LogPartEventReceiveArgs)e);
        }
    }
}
