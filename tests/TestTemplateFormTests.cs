using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MultiConf.Classes;
using MultiConf.Forms;
using VeldaNix.PCSC;
using Xunit;

/// <summary>
/// MultiConf's template test (Project > Test the templates: TestTemplateForm over Iwm2OnPcsc) with the template engine stand-in
/// (stubs/Iwm2Engine) and the card of the PC/SC stand-in's NFC reader (stubs/PcscReader).
/// </summary>
[Collection("readers")]
public class TestTemplateFormTests : IDisposable
{
    static readonly string Dir = Path.Combine(Path.GetTempPath(), "template-tests-" + Guid.NewGuid().ToString("N"));
    static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", ".."));

    static TestTemplateFormTests()
    {
        Directory.CreateDirectory(Dir);
        Process.Start("bash", "\"" + Path.Combine(Root, "stubs", "Iwm2Engine", "build.sh") + "\" \"" + AppDomain.CurrentDomain.BaseDirectory + "\"").WaitForExit();
    }

    public TestTemplateFormTests()
    {
        Process.Start("bash", "\"" + Path.Combine(Root, "stubs", "PcscReader", "start-pcscd.sh") + "\" " + Path.Combine(Dir, "pcsc")).WaitForExit();
        for (int i = 0; i < 25 && !new SCardChannel("VeldaNix Sim NFC 00 00").CardPresent; i++)
            Thread.Sleep(200);
        Thread.Sleep(1000);
    }

    public void Dispose()
    {
        Process.Start("bash", "-c \"kill $(cat " + Path.Combine(Dir, "pcsc", "pcscd.pid") + ")\"").WaitForExit();
    }

    /// <summary>Project > Test the templates on a project of these registers, on reader; the output shown.</summary>
    static string TestTemplates(string raw, string reader = "VeldaNix Sim NFC 00 00")
    {
        string path = Path.Combine(Dir, "project.multiconf");
        File.WriteAllText(path, "[general]\nproduct=demo-reader\n[raw]\n" + raw);
        string output = null;
        using (MainForm form = new MainForm(null, path, false, false))
        {
            // the reader is picked, the output read and the test window closed; all after 30 s
            int ticks = 0;
            System.Windows.Forms.Timer watchdog = new System.Windows.Forms.Timer { Interval = 500 };
            watchdog.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    if (f is SelectReaderForm)
                    {
                        ((ListBox)typeof(SelectReaderForm).GetField("lvPCSCReaders", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f)).SelectedItem = reader;
                        f.AcceptButton.PerformClick();
                    }
                    else if (f is TestTemplateForm && (((TestTemplateForm)f).Output != null || ++ticks > 60))
                    {
                        output = ((TestTemplateForm)f).Output;
                        f.Close();
                    }
            };
            watchdog.Start();
            typeof(MainForm).GetMethod("TestTemplatesToolStripMenuItemClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
            watchdog.Stop();
        }
        return output;
    }

    [Fact]
    public void TemplatesOutputTheCardAsTheProjectSays()
    {
        // template 1: any card, hexadecimal actual length, prefix "UID="
        Assert.Equal("UID=04A1B2C3D4E5F6", TestTemplates("10=FF\n11=0F\n12=5549443D\n"));
    }

    [Fact]
    public void NoCard()
    {
        Assert.Equal("No card", TestTemplates("10=FF\n", "VeldaNix Sim SpringProx 00 00"));
    }
}
