namespace Quest.PowerGUI.Engine.Shell
{
    /// <summary>
    /// The engine's view of PowerShell results.
    /// </summary>
    public class MonadShell
    {
        /// <summary>The key of a result column's extended property that holds its objects.</summary>
        public static readonly string MonadObjectsKey = "MonadObjects";

        /// <summary>Refreshes the cmdlet metadata after the snap-ins or modules have changed.</summary>
        public static void ImportCommands(SettingsManager settings)
        {
            MonadCommandFactory.ImportCommands();
        }
    }
}
