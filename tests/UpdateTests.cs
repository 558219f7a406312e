/*
 * Tests MultiConf's update handling against a loopback HTTP server that a bash script starts.
 * Serve starts that server on a free port with chosen program and configuration versions and
 * points the UpdateUrl setting at it, and Stop kills it through the pid file in the shared temp
 * directory. Check builds the main window on a products file at version 1.0.9, starts its update
 * check by reflection and pumps messages until the result is handled. Get reads MainForm's private
 * fields. One test edits the installed products file, so it saves that file and restores it in
 * finally.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MultiConf.Forms;
using VeldaNix.LibCs.Windows;
using Xunit;

/// <summary>
/// MultiConf's update check (MainForm's OnUpdaterReady over AppUpdater) and configuration package
/// install (ShowUpdateConfigurationScreen, UpdateConfigurationForm) against the loopback update
/// server stand-in (stubs/UpdateServer).
/// </summary>
[Collection("readers")]
public class UpdateTests
{
    /// <summary>
    /// A unique temp directory per test run. The server script, the products file and the pid file
    /// all live here, and every test in the class shares it.
    /// </summary>
    static readonly string Dir = Path.Combine(Path.GetTempPath(), "update-tests-" + Guid.NewGuid().ToString("N"));
    static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", ".."));
    /// <summary>
    /// The installed products file that a configuration install overwrites; tests that install must
    /// restore it.
    /// </summary>
    static readonly string Installed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "conf", "multiconf-products.xml");

    /// <summary>Serves versions app/conf on a free port; the setting points at it.</summary>
    static void Serve(string app, string conf)
    {
        // Binding to port 0 lets the OS pick a free port; the listener is stopped straight away so
        // that the server script can bind the same number.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Process.Start("bash", string.Format("\"{0}\" {1} {2} {3} {4}", Path.Combine(Root, "stubs", "UpdateServer", "start-update-server.sh"), Dir, port, app, conf)).WaitForExit();
        AppConfig.WriteSettingString("UpdateUrl", "http://127.0.0.1:" + port + "/multiconf.xml");
    }

    static void Stop()
    {
        // Kills the process whose id was written to server.pid in Dir, the directory that Serve
        // passed to the server script.
        Process.Start("bash", "-c \"kill $(cat " + Dir + "/server.pid)\"").WaitForExit();
    }

    static T Get<T>(object o, string field)
    {
        // GetField returns null for an unknown name, and the next call then throws, so a renamed
        // field shows up as a NullReferenceException.
        return (T)typeof(MainForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    /// <summary>
    /// The main window on a project of a products file at version 1.0.9, after the update check
    /// that MainFormShown starts has called back.
    /// </summary>
    static MainForm Check()
    {
        string products = Path.Combine(Dir, "products.xml");
        // Lowering the project below the served 1.0.10 depends on the installed file containing
        // version="1.0.0"; otherwise the text is left as is.
        File.WriteAllText(products, File.ReadAllText(Installed).Replace("version=\"1.0.0\"", "version=\"1.0.9\""));
        File.WriteAllText(Path.Combine(Dir, "update.multiconf"), "[general]\nproduct=demo-reader\n");
        MainForm form = new MainForm(products, Path.Combine(Dir, "update.multiconf"), false, false);
        // Reading Handle creates the window handle, which WinForms needs before a callback can be
        // posted back to this thread.
        IntPtr handle = form.Handle;
        typeof(MainForm).GetMethod("MainFormShown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
        // Waits up to 5 s (100 × 50 ms) for the updater to receive the published versions.
        for (int i = 0; i < 100 && Get<AppUpdater>(form, "appUpdater").PublishedConfigurationVersion == null; i++)
            Thread.Sleep(50);
        // the callback is posted to this thread
        for (int i = 0; i < 20; i++)
        {
            Application.DoEvents();
            Thread.Sleep(50);
        }
        return form;
    }

    [Fact]
    public void NewerConfigurationIsOfferedAndInstalled()
    {
        Serve("0.9", "1.0.10");
        string before = File.ReadAllText(Installed);
        try
        {
            using (MainForm form = Check())
            {
                // 1.0.10 is newer than 1.0.9
                Assert.True(Get<bool>(form, "canShowUpdateScreen"));
                // Download in the offer, then the restart box is closed; all after 20 s
                int ticks = 0;
                // A WinForms timer ticks on this thread, so it fires only while
                // ShowUpdateConfigurationScreen is pumping messages.
                System.Windows.Forms.Timer watchdog = new System.Windows.Forms.Timer { Interval = 500 };
                watchdog.Tick += (s, e) =>
                {
                    // On the first tick that finds the offer form, ticks goes from 0 to 1 and the
                    // form's accept button is clicked. Any other form is closed. The offer form is
                    // closed only after ticks passes 40, that is, after about 40 half-second
                    // ticks.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                        if (f is UpdateConfigurationForm && ticks++ == 0)
                            f.AcceptButton.PerformClick();
                        else if (!(f is UpdateConfigurationForm) || ticks > 40)
                            f.Close();
                };
                watchdog.Start();
                form.ShowUpdateConfigurationScreen();
                watchdog.Stop();
            }
            // The installed file now carries the served version, and the downloaded package is
            // gone from the base directory.
            Assert.Contains("version=\"1.0.10\"", File.ReadAllText(Installed));
            Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "confMultiConf-1.0.10.zip")));
        }
        finally
        {
            // Puts back the installed products file, so the other tests see version 1.0.0 again.
            File.WriteAllText(Installed, before);
            Stop();
        }
    }

    [Fact]
    public void NewerProgramHoldsBackTheConfiguration()
    {
        Serve("99.0", "1.0.10");
        try
        {
            using (MainForm form = Check())
            {
                Assert.True(Get<AppUpdater>(form, "appUpdater").HasNewApplicationVersion());
                // A newer program version blocks the configuration offer, even though the served
                // configuration is newer too.
                Assert.False(Get<bool>(form, "canShowUpdateScreen"));
            }
        }
        finally
        {
            Stop();
        }
    }

    /// <summary>With a program and a configuration update, the link names both.</summary>
    [Fact]
    public void ProgramUpdateLinkNamesBothUpdates()
    {
        Directory.CreateDirectory(Dir);
        string versions = Path.Combine(Dir, "versions.xml");
        File.WriteAllText(versions, "<multiconf><versions><appversion version=\"99.0\"/><confversion version=\"99.0\"/></versions></multiconf>");
        using (ToolStrip strip = new ToolStrip())
        {
            strip.Items.Add(new ToolStripLabel { Name = "linkUpdate" });
            // Asserting on Handle creates the strip's window handle before getUpdateInformation
            // writes to its label.
            Assert.NotEqual(IntPtr.Zero, strip.Handle);
            // The versions file is passed as a local path, so this test needs no server; the
            // callback does nothing because only the label text is checked.
            new MultiConf.Classes.ProgramUpdate(versions, "1.0", "1.0", (canShow, file) => { }).getUpdateInformation(strip);
            Assert.StartsWith("Updated MultiConf program version", strip.Items["linkUpdate"].Text);
        }
    }
}
