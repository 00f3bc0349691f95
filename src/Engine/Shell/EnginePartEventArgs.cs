using System.Data;

namespace Quest.PowerGUI.Engine.Shell
{
    /// <summary>
    /// The stages of a run of the engine.
    /// </summary>
    public enum EngineStatusEnum
    {
        None,
        Idle,
        StartProcessing,
        SessionReset,
        PartProcessing_NoOutput,
        EndWithoutMessages,
        EndProcessing,
        Processing,
        Progress,
        Complete,
        Error,
        AbortedError,
        NodeActivated,
        BeforeCommandExecution,
        NewObject
    }

    /// <summary>
    /// A message of the engine: its status and the result table.
    /// </summary>
    public class EnginePartEventArgs : HostPartEventArgs
    {
        public EnginePartEventArgs(EngineStatusEnum status, DataTable result)
        {
            Status = status;
            Result = result;
        }

        public EngineStatusEnum Status { get; private set; }

        /// <summary>Gets the result table; its first column holds the result objects.</summary>
        public DataTable Result { get; private set; }

        public override bool IsDataAlmostNull()
        {
            return base.IsDataAlmostNull() && Result == null;
        }
    }
}
