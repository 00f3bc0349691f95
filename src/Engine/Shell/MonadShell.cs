using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;

namespace Quest.PowerGUI.Engine.Shell
{
    /// <summary>
    /// The engine's view of PowerShell results.
    /// </summary>
    public class MonadShell
    {
        /// <summary>The key of a result column's extended property that holds its objects.</summary>
        public static readonly string MonadObjectsKey = "MonadObjects";

        /// <summary>Gets the names of the selected result properties.</summary>
        public static string[] GetPropertiesAsStringArray(IList<IItem> properties)
        {
            return properties.Select(property => property.Name).ToArray();
        }

        /// <summary>Gets the details of the error record of a PowerShell error, or null.</summary>
        public static MonadCustomErrorDetails GetErrorDetails(Exception error)
        {
            IContainsErrorRecord containsErrorRecord = error as IContainsErrorRecord;
            return containsErrorRecord == null || containsErrorRecord.ErrorRecord == null
                ? null : new MonadCustomErrorDetails(containsErrorRecord.ErrorRecord);
        }

        /// <summary>Refreshes the cmdlet metadata after the snap-ins or modules have changed.</summary>
        public static void ImportCommands(SettingsManager settings)
        {
            MonadCommandFactory.ImportCommands();
        }
    }
}
