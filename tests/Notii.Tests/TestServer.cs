using System;
using System.Configuration;
using System.Linq;

/// <summary>
/// Starts the stand-in Notii service (TranServer) in-process on the port that App.config's settings name.
/// Mono reads applicationSettings only from the entry assembly's .config, which a test domain lacks:
/// so App.config's values are first put into 003's Settings, as .NET would read them.
/// </summary>
public static class TestServer
{
    /// <summary>
    /// Runs once, before the first Start, copying the settings in.
    /// </summary>
    static readonly int _nPort = ApplySettings();

    public static IDisposable Start()
    {
        return TranServer.Program.Start(_nPort);
    }

    static int ApplySettings()
    {
        const string strName = "Zenrerix.Notii.Site.Client.Translates.Properties.Settings";
        var section = (ClientSettingsSection)ConfigurationManager.GetSection("applicationSettings/" + strName);
        var settings = (SettingsBase)Type.GetType(strName + ", Zenrerix.Notii.Site.Client.Translates").GetProperty("Default").GetValue(null);
        // Every setting is copied as its XML value's inner text.
        foreach (SettingElement element in section.Settings) settings[element.Name] = element.Value.ValueXml.InnerText;
        // The port comes from the first setting, which must therefore be the service's URL.
        return new Uri(section.Settings.Cast<SettingElement>().First().Value.ValueXml.InnerText).Port;
    }
}
