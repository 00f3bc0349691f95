/*
 * Tests how parameter presenters are chosen and how they format and parse values, how script
 * parameters survive a save and reload of the settings file, and how the parameter controllers
 * find, store and merge values. xUnit builds a new instance for each test, so the constructor
 * registers the test shell host and imports commands before every test. The helpers build a
 * parameter info named "Class" and pass it to the presenter factory, which is the only way
 * presenters are created here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Security;
using Quest.PowerGUI;
using Quest.PowerGUI.Engine.Shared;
using Quest.PowerGUI.Engine.Shell;
using Quest.PowerGUI.Engine.Shell.Host;
using Quest.PowerGUI.Interfaces;
using Quest.PowerGUI.ViewModel;
using Xunit;

public class CommandParameterTests
{
    /// <summary>
    /// Type name that marks switch parameters, taken from the test host so the factory and the
    /// settings code see the same string.
    /// </summary>
    private const string Switch = TestHost.Switch;

    public CommandParameterTests()
    {
        HostFactory.RegisterPart(new TestHost.Shell());
        MonadShell.ImportCommands(null);
    }

    private static MonadCommandParameterInfo Info(string name, string type)
    {
        // The help text is the name plus " help", which is why the enum presenter's Description is
        // expected to be "Class help".
        return new MonadCommandParameterInfo(name, type, name + " help");
    }

    /// <summary>
    /// Builds a presenter for a parameter of the given type name. The cmdlet name is passed on so
    /// the factory can choose by command as well as by type.
    /// </summary>
    private static T Presenter<T>(string type, object value = null, string cmdlet = null) where T : CommandParameterPresenter
    {
        MonadCommandParameterInfo info = Info("Class", type);
        // With no value, ParamValue stays null, so the presenter starts with no current value, as
        // the Boolean check expects.
        info.ParamValue = value == null ? null : new MonadCommandParameter("Class", value, type);
        // IsType checks that the factory chose T and also returns the presenter already cast.
        return Assert.IsType<T>(CommandParameterPresenterFactory.CreatePresenter(info, cmdlet));
    }

    private static string[] Displays(MultiValuesCommandParameterPresenter presenter)
    {
        // Display strings in list order, so assertions can compare whole lists.
        return presenter.Values.Select(v => v.Display).ToArray();
    }

    [Fact]
    public void PresenterFitsTheParameterTypeAndFormatsItsValues()
    {
        // The string "Red" becomes the enum value, and the value list holds every name in the
        // order Enum.GetNames returns them.
        var color = Presenter<EnumCommandParameterPresenter>("System.ConsoleColor", "Red");
        Assert.Equal(ConsoleColor.Red, color.Value);
        Assert.Equal(Enum.GetNames(typeof(ConsoleColor)), Displays(color));
        Assert.Equal(ConsoleColor.Blue, color.Values.Single(v => v.Display == "Blue").Value);
        Assert.Equal("Class help", color.Description);

        // No value given, so Value is null; the choices are true then false.
        var flag = Presenter<BooleanCommandParameterPresenter>("System.Boolean");
        Assert.Null(flag.Value);
        Assert.Equal(new object[] { true, false }, flag.Values.Select(v => v.Value));
        Assert.Equal(new[] { "True", "False" }, Displays(flag));
        // "false" parses but "maybe" does not, so parsing only accepts Boolean text.
        Assert.True(flag.TryParseValue("false"));
        Assert.False(flag.TryParseValue("maybe"));

        var date = Presenter<DateTimeCommandParameterPresenter>("System.DateTime");
        DateTime day = new DateTime(2010, 12, 31, 23, 5, 0);
        // The formatted date must equal DateTime.ToString with the presenter's own FormatType.
        Assert.Equal(day.ToString(date.FormatType), date.GetFormattedValue(day));
        Assert.IsType<DateTime>(date.DefaultValue);

        // A switch set to true shows its value as the string "True".
        var force = Presenter<SwitchCommandParameterPresenter>(Switch, true);
        Assert.Equal("True", force.Value);
        Assert.Equal(new[] { "True", "False" }, Displays(force));

        var name = Presenter<StringCommandParameterPresenter>("System.String", "it's");
        // Quotes are left as they are in display text, unlike history literals; null formats as an
        // empty string.
        Assert.Equal("it's", name.GetFormattedValue(name.Value));
        Assert.Equal(string.Empty, name.GetFormattedValue<object>(null));

        var password = Presenter<SecureStringCommandParameterPresenter>("System.Security.SecureString");
        // A two-character secret gives eight mask characters, so the mask length does not follow
        // the secret's length.
        Assert.Equal("********", password.GetFormattedValue(MonadCommandParameter.ConvertStringToSecureString("pw"), '*'));
        Assert.Equal(string.Empty, password.GetFormattedValue(password.DefaultValue, '*'));
        Assert.Equal(2, ((SecureString)password.ParseFormattedValue("pw")).Length);
        // Empty text parses back to the very same DefaultValue instance.
        Assert.Same(password.DefaultValue, password.ParseFormattedValue(""));

        // The value {3, 1, 3} shows as "3", "1", so duplicate entries are dropped from the list.
        var counts = Presenter<ArrayCommandParameterPresenter>("System.Int32[]", new[] { 3, 1, 3 });
        Assert.Equal(new[] { "3", "1" }, Displays(counts));
        // Entries are parsed as the element type, so "7" is accepted and "seven" is not.
        Assert.True(counts.TryParseValue("7"));
        Assert.False(counts.TryParseValue("seven"));
        counts.Values.Add(new CommandParameterValue("7"));
        // SaveValues writes the list back as an Int32 array: 3, 1, then the added 7, with the
        // dropped duplicate gone.
        counts.SaveValues();
        Assert.Equal(new[] { 3, 1, 7 }, counts.Value);

        // The same String type gets a WMI class presenter only for Get-WmiObject, listing the two
        // class names below.
        var wmi = Presenter<WMIClassesCommandParameterPresenter>("System.String", null, "Get-WmiObject");
        Assert.Equal(new[] { "Win32_Process", "Win32_Service" }, Displays(wmi));
        // For another cmdlet, and for an empty type name, the factory falls back to the string
        // presenter.
        Presenter<StringCommandParameterPresenter>("System.String", null, "Get-Process");
        Presenter<StringCommandParameterPresenter>("");
    }

    [Fact]
    public void SettingsFileKeepsEveryKindOfValueAndHistoryGetsLiterals()
    {
        var script = new MonadScriptBlock("param($a)");
        // One parameter for each kind of value, keyed by its type name so the key serves as both
        // name and type.
        var values = new Dictionary<string, object> {
            { "System.String[]", new[] { "CN=a,DC=b", "it's" } }, { Switch, false }, { "System.Boolean", true },
            { "System.Security.SecureString", MonadCommandParameter.ConvertStringToSecureString("p'w") },
            { "System.DayOfWeek", DayOfWeek.Friday }, { "System.Int32", 5 } };
        foreach (var pair in values)
            script.Parameters.Add(new MonadCommandParameter(pair.Key, pair.Value, pair.Key) { Prompted = pair.Value is int });
        // An empty SecureString given as a Type rather than a type name; it becomes index 6.
        script.Parameters.Add(new MonadCommandParameter("Empty", new SecureString(), typeof(SecureString)));

        // Works on a fresh copy of the settings file, so saving does not touch shared data.
        string file = TestHost.CopySettings();
        var settings = new SettingsManager(file);
        var node = new NodeScriptItem(script, NodeTypeEnum.Node);
        ((IContainer)settings[SettingsManager.ID_ACTIONPART]).Items.Add(node);
        settings.Save();
        // The secret text must not appear in clear text anywhere in the saved file.
        Assert.DoesNotContain("p'w", System.IO.File.ReadAllText(file));
        // Reads the file back through a new SettingsManager and finds the node again by its ID.
        var read = ((NodeScriptItem)SettingsManager.GetItem(node.ID, (IContainer)new SettingsManager(file)[SettingsManager.ID_ACTIONPART])).Value.Parameters;
        Assert.Equal(script.Parameters.Select(p => p.ValueToString(false)), read.Select(p => p.ValueToString(false)));
        // The switch parameter comes back with SysType string, so being a switch is stored apart
        // from the type.
        Assert.Equal(new object[] { typeof(string[]), typeof(string), typeof(bool), typeof(SecureString), typeof(DayOfWeek), typeof(int), typeof(SecureString) },
            read.Select(p => p.SysType));
        Assert.Equal(new[] { false, false, false, false, false, true, false }, read.Select(p => p.Prompted));
        // Index 1 is the switch parameter; it still reports as a switch cell after the reload.
        Assert.True(read[1].IsSwitchCell());
        Assert.Equal(0, ((SecureString)read[6].Value).Length);

        // ValueToString(true) gives script literals: single-quoted strings with embedded quotes
        // doubled and joined by commas, $false and $true, a quoted enum name, a bare number, and
        // empty text for both secure strings.
        Assert.Equal(new[] { "'CN=a,DC=b','it''s'", "$false", "$true", "", "'Friday'", "5", "" }, read.Select(p => p.ValueToString(true)));
    }

    [Fact]
    public void CommandInfoControllerFindsParametersAndSavesOnlyNewValues()
    {
        // Password has no help and no default; Count has help text and a default of 2 wrapped in a
        // PSObject.
        var fields = new Collection<MonadFieldDescription> {
            new MonadFieldDescription("Password", "System.Security.SecureString", null, null),
            new MonadFieldDescription("Count", "System.Int32", "How many", new PSObject(2)) };
        // The command info keeps the order of the fields.
        MonadCommandInfo info = CommandInfoParametersController.GetCommandInfo("Get-Thing", fields);
        Assert.Equal(new[] { "Password", "Count" }, info.Parameters.Select(p => p.Name));
        // "count{0}" still finds Count despite the different case and the trailing placeholder; an
        // unknown name gives null.
        Assert.Equal("How many", CommandInfoParametersController.GetCommandParameterInfo(info, "count{0}").Description);
        Assert.Null(CommandInfoParametersController.GetCommandParameterInfo(info, "Size"));

        // The prompt result maps names to defaults: the PSObject is unwrapped to 2, and the
        // SecureString with no default gets an empty one.
        var result = CommandInfoParametersController.GetPromptResult(info);
        Assert.Equal(2, result["Count"]);
        Assert.Equal(0, ((SecureString)result["Password"]).Length);

        // The lower-case name finds Get-Thing, whose parameters come in the order Count, Force,
        // Name, Password.
        MonadCommandInfo cmdlet = MonadCommandFactory.GetCommand("get-thing");
        Assert.Equal(new[] { "Count", "Force", "Name", "Password" }, cmdlet.Parameters.Select(p => p.Name));
        var count = (MonadCommandParameterInfo)CommandInfoParametersController.GetCommandParameterInfo(cmdlet, "Count");
        // Saving by command and "Count(1)" converts "7" to an int and sets Prompted from the last
        // argument.
        CommandInfoParametersController.Save(cmdlet, "Count(1)", "7", true);
        Assert.Equal(7, count.ParamValue.Value);
        Assert.True(count.Prompted);
        // A typed value replaces the stored one, while an empty string clears ParamValue to null.
        CommandInfoParametersController.Save(count, 8);
        Assert.Equal(8, count.ParamValue.Value);
        CommandInfoParametersController.Save(count, "");
        Assert.Null(count.ParamValue);
        // An unknown command gives null rather than throwing.
        Assert.Null(MonadCommandFactory.GetCommand("Get-Other"));
    }

    [Fact]
    public void ScriptBlockControllerStoresChangedValuesAndCountsPrompts()
    {
        var controller = new MonadScriptBlockParametersController();
        var command = new MonadCommand("Get-Thing");
        // Initalize binds the controller to the command; every later save changes that command's
        // Parameters.
        controller.Initalize(command);
        controller.SaveMonadScriptBlock("Name", "x", true, null);
        controller.SaveMonadScriptBlock("Count", null, false, null);
        controller.SaveMonadScriptBlock("Password", null, false, null);
        // Name is kept with its value and Password is kept with a null value, but Count with a
        // null value is not added.
        Assert.Equal(new[] { "Name", "Password" }, command.Parameters.Select(p => p.Name));
        // Prompting for Name makes the command report that it is prompted.
        Assert.False(command.NotPrompted);

        var script = new MonadScriptBlock("param($a, $b)");
        controller = new MonadScriptBlockParametersController();
        controller.Initalize(script);
        // The last argument is the previous parameter: "a" keeps the old "1" and is not stored,
        // while "b" changes from "1" to "2" and is stored as the int 2.
        controller.SaveMonadScriptBlock("a", "1", false, new MonadCommandParameter("a", "1", typeof(int)));
        controller.SaveMonadScriptBlock("b", "2", false, new MonadCommandParameter("b", "1", typeof(int)));
        Assert.Equal(new object[] { 2 }, script.Parameters.Select(p => p.Value));
        // Neither saved value was prompted, so NotPrompted is true.
        Assert.True(script.NotPrompted);
    }

    [Fact]
    public void MergeAddsOnlyMissingValuesToACopy()
    {
        var first = new MonadScriptBlock("s");
        first.Parameters.Add(new MonadCommandParameter("A", "1", typeof(string)));
        var second = new MonadScriptBlock("s");
        second.Parameters.Add(new MonadCommandParameter("a", "2", typeof(string)));
        second.Parameters.Add(new MonadCommandParameter("B", "true", Switch));
        second.Parameters.Add(new MonadCommandParameter("C", null, typeof(string)));

        // Merging keeps first's A; second's "a" is skipped because names match whatever their
        // case, and C is skipped because its value is null. Only the switch B is added, and it
        // shows as True.
        MonadScriptBlock merged = MonadScriptBlockParametersController.MergeMonadScriptBlocks(first, second);
        Assert.Equal(new[] { "A=1", "B=True" }, merged.Parameters.Select(p => p.Name + "=" + p.Value));
        Assert.True(merged.Parameters[1].IsSwitchCell());
        // The merged switch is a new object, and first still has one parameter, so the merge works
        // on a copy and leaves its inputs alone.
        Assert.NotSame(second.Parameters[1], merged.Parameters[1]);
        Assert.Single(first.Parameters);
        // A null second block throws NotSupportedException.
        Assert.Throws<NotSupportedException>(() => MonadScriptBlockParametersController.MergeMonadScriptBlocks(first, null));
    }
}
