using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Management.Automation;
using Quest.PowerGUI;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.ViewModel.Charts;

// SettingsManager.Current, HostFactory and the chart presets are the application's single instances.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>What the application around the library gives it: the settings file, a dispatcher, result objects.</summary>
internal static class TestHost
{
    /// <summary>Copies tests/Settings.xml into a folder of its own.</summary>
    public static string CopySettings()
    {
        // Each call gets a fresh folder, so tests never share or overwrite one settings file.
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(folder);
        string file = Path.Combine(folder, "Settings.xml");
        // Settings.xml must sit in the test output folder; File.Copy throws if it is not there.
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.xml"), file);
        return file;
    }

    public static MonadObject Obj(object value)
    {
        return new MonadObject(new PSObject(value));
    }

    public static List<MonadObject> Objs(params object[] values)
    {
        return values.Select(Obj).ToList();
    }

    /// <summary>A result table whose first column carries the objects, as the engine sends it.</summary>
    public static DataTable Table(IList<MonadObject> objects)
    {
        DataTable table = new DataTable();
        // The objects ride on the column's extended properties under the engine's key; the rows
        // hold only their text.
        table.Columns.Add("Object").ExtendedProperties[MonadShell.MonadObjectsKey] = objects;
        foreach (MonadObject obj in objects)
            table.Rows.Add(obj.InternalObject.ToString());
        return table;
    }

    /// <summary>The properties a property grid shows for a value: through the value's type converter.</summary>
    public static PropertyDescriptorCollection Grid(object value)
    {
        return TypeDescriptor.GetConverter(value).GetProperties(value);
    }

    /// <summary>Sets a property the way a property grid does: on the owner the settings give for its descriptor.</summary>
    public static void Set(ChartSettings settings, string name, object value)
    {
        PropertyDescriptor property = Grid(settings)[name];
        // The value goes to the owner the settings report for this descriptor, which need not be
        // the settings object itself.
        property.SetValue(((ICustomTypeDescriptor)settings).GetPropertyOwner(property), value);
    }

    internal class Dispatcher : IMessageDispatcher
    {
        /// <summary>
        /// Messages are kept in the order they were sent.
        /// </summary>
        public readonly List<HostPartEventArgs> Sent = new List<HostPartEventArgs>();

        public void SendMessage(HostPartEventArgs e)
        {
            Sent.Add(e);
        }
    }

    public const string Switch = "System.Management.Automation.SwitchParameter";

    /// <summary>The caller's shell part: its cmdlets, WMI classes and registered snap-ins and modules.</summary>
    internal class Shell : IShellPart
    {
        public readonly List<string> Configured = new List<string>();

        public Guid ID { get { return SettingsManager.ID_SHELLPART; } }

        /// <summary>
        /// This shell runs no scripts, so a test that reaches Invoke fails.
        /// </summary>
        public IList<MonadObject> Invoke(MonadScriptBlock script, IList<MonadObject> input) { throw new NotSupportedException(); }

        public IEnumerable<MonadCommandInfo> GetCommands()
        {
            // Types and names are paired by position, so both arrays must keep the same length and
            // order.
            return new[] { new MonadCommandInfo(true, "Get-Thing", null, null, new[] { "System.String", "System.Int32", Switch, "System.Security.SecureString" }
                .Zip(new[] { "Name", "Count", "Force", "Password" }, (type, name) => new MonadCommandParameterInfo(name, type, name + " help")).ToArray()) };
        }

        public IEnumerable<string> GetWMIClasses(string wmiNamespace)
        {
            // Only the "root" namespace has classes; any other gives an empty list.
            return wmiNamespace == "root" ? new[] { "Win32_Process", "Win32_Service" } : new string[0];
        }

        public List<SnapinInfo> GetModulesSnapins(bool includeModules, ScriptParameters parameters)
        {
            // The arguments are ignored and the same single module is always returned.
            return new List<SnapinInfo> { new SnapinInfo("ProcessTools", SnapinType.Module, "/modules/ProcessTools") };
        }

        public void ConfigureSnapinModule(IEnumerable<SnapinInfo> snapins, ScriptParameters parameters)
        {
            Configured.AddRange(snapins.Select(s => s.Name));
        }
    }
}
