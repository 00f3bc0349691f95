// Stand-in for Windows PowerShell's System.Management.Automation assembly (Runspace as a type).
// The shell part that the caller registers owns the real runspace; the library only hands it on.
namespace System.Management.Automation.Runspaces
{
    /// <summary>A PowerShell runspace.</summary>
    public abstract class Runspace
    {
    }
}
