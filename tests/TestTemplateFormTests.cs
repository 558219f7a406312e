using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using MultiConf.Classes;
using MultiConf.Forms;
using VeldaNix.PCSC;
using Xunit;

/// <summary>
/// MultiConf's template test (TestTemplateForm over Iwm2OnPcsc) with the template engine stand-in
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

    static TestTemplateForm Form(string raw, string reader = "VeldaNix Sim NFC 00 00")
    {
        string path = Path.Combine(Dir, "project.multiconf");
        File.WriteAllText(path, "[general]\nproduct=demo-reader\n[raw]\n" + raw);
        ProjectFile project = new ProjectFile(new MainConfiguration(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "conf", "multiconf-products.xml")), null);
        string msg;
        Assert.True(project.LoadFromFile(path, out msg), msg);
        TestTemplateForm form = new TestTemplateForm(reader, project.Registers);
        form.ReadCard();
        return form;
    }

    [Fact]
    public void TemplatesOutputTheCardAsTheProjectSays()
    {
        // template 1: any card, hexadecimal actual length, prefix "UID="
        Assert.Equal("UID=04A1B2C3D4E5F6", Form("10=FF\n11=0F\n12=5549443D\n").Output);
        // byte order reversed, 10 decimal digits from the last 4 bytes
        Assert.Equal("3283263748", Form("10=FF\n11=80\n").Output);
        // template 1 is off, template 2 reads the tag's page 3 (CC) in hex
        Assert.Equal("E1106D000300FE000000000000000000", Form("20=28\n21=0F\n23=0300\n").Output);
    }

    [Fact]
    public void NoTemplateOrNoCard()
    {
        TestTemplateForm form = Form("10=02\n");
        Assert.Equal(1, form.Status);
        form = Form("10=FF\n", "VeldaNix Sim SpringProx 00 00");
        Assert.Equal(-1, form.Status);
        Assert.Equal("No card", form.Output);
    }
}
