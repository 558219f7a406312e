using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using MultiConf.Forms;
using VeldaNix.LibCs.Windows;
using Xunit;

/// <summary>
/// MultiConf's update check (AppUpdater) and configuration package install
/// (UpdateConfigurationForm) against the loopback update server stand-in (stubs/UpdateServer).
/// </summary>
[Collection("readers")]
public class UpdateTests
{
    static readonly string Dir = Path.Combine(Path.GetTempPath(), "update-tests-" + Guid.NewGuid().ToString("N"));
    static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", ".."));

    /// <summary>Serves versions app/conf on a free port; the setting points at it.</summary>
    static void Serve(string app, string conf)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Process.Start("bash", string.Format("\"{0}\" {1} {2} {3} {4}", Path.Combine(Root, "stubs", "UpdateServer", "start-update-server.sh"), Dir, port, app, conf)).WaitForExit();
        AppConfig.WriteSettingString("UpdateUrl", "http://127.0.0.1:" + port + "/multiconf.xml");
    }

    static void Stop()
    {
        Process.Start("bash", "-c \"kill $(cat " + Dir + "/server.pid)\"").WaitForExit();
    }

    static AppUpdater Check(out bool ready)
    {
        ManualResetEvent done = new ManualResetEvent(false);
        AppUpdater updater = new AppUpdater("multiconf", () => done.Set());
        ready = done.WaitOne(5000);
        return updater;
    }

    [Fact]
    public void NewerConfigurationOnlyWhenPublishedIsHigher()
    {
        bool ready;
        Serve("0.9", "1.0.10");
        AppUpdater updater = Check(out ready);
        Stop();
        Assert.True(ready);
        Assert.False(updater.HasNewApplicationVersion());
        Assert.True(updater.HasNewConfigurationVersion("1.0.9"));
        Assert.False(updater.HasNewConfigurationVersion("1.0.10"));

        // nothing listens there now
        Check(out ready);
        Assert.False(ready);
    }

    [Fact]
    public void InstallConfigurationPackage()
    {
        Serve("0.9", "7.0.1");
        string installed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "conf", "multiconf-products.xml");
        string before = File.ReadAllText(installed);
        try
        {
            using (UpdateConfigurationForm form = new UpdateConfigurationForm("confMultiConf-7.0.1.zip"))
            {
                form.Shown += (s, e) => form.AcceptButton.PerformClick();
                // an error box still open after 20 s is closed, and so the form
                System.Windows.Forms.Timer watchdog = new System.Windows.Forms.Timer { Interval = 20000 };
                watchdog.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Close(); };
                watchdog.Start();
                DialogResult result = form.ShowDialog();
                watchdog.Stop();
                Assert.Equal(DialogResult.OK, result);
            }
            Assert.Contains("version=\"7.0.1\"", File.ReadAllText(installed));
            Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "confMultiConf-7.0.1.zip")));
        }
        finally
        {
            File.WriteAllText(installed, before);
            Stop();
        }
    }
}
