/*
 * Drives MultiConf's register write against a simulated reader of each connection kind, then
 * checks what each simulator holds. Write loads the project text written by ProjectPath and runs
 * WriteToReaderForm under a watchdog, so a stuck run ends as Cancel. The checks read registers
 * back through a fresh reader (ReadBack) or from the simulator's own file (Regs). Simulator
 * processes come from Start and are always killed by Stop in finally blocks. The static
 * constructor sets up the temporary directory and the simulator file paths before any test uses
 * them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MultiConf.Classes;
using MultiConf.Forms;
using VeldaNix.Tests;
using Xunit;

/// <summary>
/// MultiConf's "write to reader" job (WriteToReaderForm over Reader.Create) through each reader
/// kind, against the stand-ins of stubs/ (README), reading the registers back in the stand-in.
/// </summary>
[Collection("readers")]
public class ReaderTests
{
    /// <summary>
    /// One fresh directory per test run, so files left by an earlier run never reach the
    /// simulators.
    /// </summary>
    static readonly string Dir = Path.Combine(Path.GetTempPath(), "reader-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Two levels above the test binaries; the pcscd start script and the pty shim source are found
    /// under its stubs folder.
    /// </summary>
    static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", ".."));
    // A value, two erased registers (no default in the demo product) and a value of this run
    static readonly string Value62 = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
    /// <summary>
    /// 0C gets a fixed value and 62 the run's value, while 0D and 60 are erased. Every read-back
    /// below therefore expects only 0C and 62.
    /// </summary>
    static readonly string ProjectText = "[general]\nproduct=demo-reader\n[raw]\n0C=05\n0D=!default\n60=!default\n62=" + Value62 + "\n";

    static ReaderTests()
    {
        Directory.CreateDirectory(Dir);
        // Only this process's environment is set; the HID and BLE tests read these paths back to
        // seed and inspect the simulator files.
        Environment.SetEnvironmentVariable("VELDANIX_RFIDSCANNER_SIM", Path.Combine(Dir, "rfidscanner.sim"));
        Environment.SetEnvironmentVariable("VELDANIX_BLE_SIM", Path.Combine(Dir, "ble.sim"));
    }

    static string ProjectPath()
    {
        string path = Path.Combine(Dir, "project.multiconf");
        // The file is rewritten on every call, so each test starts from the same project text.
        File.WriteAllText(path, ProjectText);
        return path;
    }

    /// <summary>
    /// The job as MainForm runs it: Reader.Create, then WriteToReaderForm. Boxes still open after
    /// the time limit (an error box) are closed, then the form itself, so a failure ends as Cancel.
    /// </summary>
    static DialogResult Write(ProjectFile.Mode mode, string device, string pin, out bool needReset, int limit_ms = 30000, ProjectFile project = null)
    {
        string msg = null;
        if (project == null)
        {
            // Without a given project, the shipped products file is loaded and the project file is
            // read against it. A load failure fails the test with the loader's message.
            project = new ProjectFile(new MainConfiguration(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "conf", "multiconf-products.xml")), null);
            Assert.True(project.LoadFromFile(ProjectPath(), out msg), msg);
        }
        using (WriteToReaderForm form = new WriteToReaderForm())
        {
            form.Prepare(project, mode, Reader.Create(mode, device), device, pin);
            System.Windows.Forms.Timer watchdog = new System.Windows.Forms.Timer { Interval = limit_ms };
            // The tick runs on the UI thread inside ShowDialog's loop. It first closes every other
            // open form, such as an error box. Only on a later tick with nothing else open does it
            // close the write form. A failing run can therefore take up to two intervals, for
            // example 6 seconds for a limit of 3000.
            watchdog.Tick += (s, e) =>
            {
                var others = Application.OpenForms.Cast<Form>().Where(f => f != form).ToList();
                foreach (Form f in others)
                    f.Close();
                if (others.Count == 0)
                    form.Close();
            };
            watchdog.Start();
            // Closing a modal form with Close and no result set makes ShowDialog return Cancel, so
            // a watchdog stop always reads as Cancel.
            DialogResult result = form.ShowDialog();
            watchdog.Stop();
            // Read after ShowDialog returns but inside the using block, before the form is
            // disposed.
            needReset = form.ReaderNeedReset();
            return result;
        }
    }

    /// <summary>Starts a program beside the tests; a stand-in is waited for until it prints that it is up.</summary>
    static Process Start(string exe, string args, string shim = null)
    {
        // Each program runs under mono from the test output directory, with its path quoted so
        // spaces survive. Stdout is redirected so it can be read here.
        ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + args) { UseShellExecute = false, RedirectStandardOutput = true };
        if (shim != null)
            info.EnvironmentVariables["LD_PRELOAD"] = shim;
        Process p = Process.Start(info);
        // Only a start without a shim waits for the first output line, which is taken as the
        // simulator being up. A batch MultiConf run started with the shim is not waited for.
        if (shim == null)
            p.StandardOutput.ReadLine();
        // The rest of the output is drained in the background, so a full pipe never blocks the
        // child.
        System.Threading.Tasks.Task.Run(() => p.StandardOutput.ReadToEnd());
        return p;
    }

    static void Stop(Process p)
    {
        // A process that has already ended is only disposed. One still running, such as a
        // simulator or a batch run stuck on an error box, is killed first.
        if (!p.HasExited)
            p.Kill();
        p.Dispose();
    }

    static string Regs(string path)
    {
        // Carriage returns are dropped, so the expected strings hold whatever line endings the
        // simulator writes.
        return File.ReadAllText(path).Replace("\r", "");
    }

    /// <summary>Reads the registers back through the stand-in's own read commands (580E / 5881).</summary>
    static string ReadBack(string name, bool twoByteRegisters)
    {
        // The read uses a fresh PC/SC reader and its own connection, not the one the write used.
        Reader reader = Reader.Create(ProjectFile.Mode.PCSC, name);
        Assert.True(reader.Connect());
        // Also checks the reader family is detected: two-byte register access for one family,
        // one-byte for the other.
        Assert.Equal(twoByteRegisters, reader.HasRegister2());
        string text = "";
        foreach (ushort r in new ushort[] { 0x0C, 0x0D, 0x60, 0x62 })
        {
            byte[] v;
            bool found = twoByteRegisters ? reader.ReadRegister2(r, out v) : reader.ReadRegister1((byte)r, out v);
            if (found)
                text += r.ToString("X2") + "=" + VeldaNix.LibCs.BinConvert.ToHex(v) + "\n";
        }
        reader.Disconnect();
        return text;
    }

    [Fact]
    public void PcscWritesThroughBothReaderFamilies()
    {
        string[] readers = VeldaNix.PCSC.SCARD.Readers;
        // The start script brings up the simulated PC/SC readers only when the simulated reader is
        // not listed yet. Later tests reuse what is already running.
        if (readers == null || !readers.Contains("VeldaNix Sim SpringCore 00 00"))
            Process.Start("bash", "\"" + Path.Combine(Root, "stubs", "PcscReader", "start-pcscd.sh") + "\"").WaitForExit();
        bool needReset;
        // SpringProx (PID xxA1): one-byte registers 580D, reset 9FDEADDEAD
        Assert.Equal(DialogResult.OK, Write(ProjectFile.Mode.PCSC, "VeldaNix Sim SpringProx 00 00", null, out needReset));
        Assert.False(needReset);
        Assert.Equal("0C=05\n62=" + Value62 + "\n", ReadBack("VeldaNix Sim SpringProx 00 00", false));
        // SpringCore (PID xx61): two-byte registers 5882, reset 8E
        Assert.Equal(DialogResult.OK, Write(ProjectFile.Mode.PCSC, "VeldaNix Sim SpringCore 00 00", null, out needReset));
        Assert.False(needReset);
        Assert.Equal("0C=05\n62=" + Value62 + "\n", ReadBack("VeldaNix Sim SpringCore 00 00", true));
    }

    [Fact]
    public void AbsentReaderEndsWithAnErrorNotACrash()
    {
        bool needReset;
        // Both a missing PC/SC reader and a serial device that is no reader must end in Cancel
        // through the 3-second watchdog, not in an exception.
        Assert.Equal(DialogResult.Cancel, Write(ProjectFile.Mode.PCSC, "VeldaNix no such reader", null, out needReset, 3000));
        Assert.Equal(DialogResult.Cancel, Write(ProjectFile.Mode.OSDPSerial, "/dev/null", null, out needReset, 3000));
    }

    [Fact]
    public void HidWritesAfterThePin()
    {
        string sim = Environment.GetEnvironmentVariable("VELDANIX_RFIDSCANNER_SIM");
        // The simulator starts with PIN 1234 and register 0D set. After the write, 0D is gone, 0C
        // and 62 hold the project values, and one reset was done.
        File.WriteAllText(sim, "pin=1234\nreg.0D=0102\n");
        bool needReset;
        Assert.Equal(DialogResult.OK, Write(ProjectFile.Mode.RdrHID, "VeldaNix RFID Scanner (USB HID 1C34:7241)", "1234", out needReset));
        Assert.Equal("pin=1234\nreg.0C=05\nreg.62=" + Value62 + "\nresets=1\n", Regs(sim));
    }

    [Fact]
    public void HidPinIsFourHexDigitsAndALockedScannerTakesNone()
    {
        string sim = Environment.GetEnvironmentVariable("VELDANIX_RFIDSCANNER_SIM");
        const string name = "VeldaNix RFID Scanner (USB HID 1C34:7241)";
        File.WriteAllText(sim, "pin=1234\n");
        Reader reader = Reader.Create(ProjectFile.Mode.RdrHID, name);
        Assert.True(reader.Connect());
        Assert.True(reader.AuthenticationRequired());
        // A wrong PIN and a six-digit one ending in the right digits are both refused; only the
        // exact four digits pass.
        Assert.False(reader.AuthenticateUser("4321"));
        Assert.False(reader.AuthenticateUser("001234"));
        Assert.True(reader.AuthenticateUser("1234"));
        // FFFF marks the scanner locked: it still connects, but no PIN opens it, not even FFFF.
        File.WriteAllText(sim, "pin=FFFF\n");
        reader = Reader.Create(ProjectFile.Mode.RdrHID, name);
        Assert.True(reader.Connect());
        Assert.True(reader.IsLocked());
        Assert.False(reader.AuthenticateUser("FFFF"));
        // With the simulator file gone, there is no scanner to connect to.
        File.Delete(sim);
        Assert.False(Reader.Create(ProjectFile.Mode.RdrHID, name).Connect());
    }

    static T Get<T>(object o, string field)
    {
        // Reads a non-public instance field declared on the object's own type; this is how the
        // designer's controls are reached. An unknown name makes GetField return null, and the
        // call then throws.
        return (T)o.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);
    }

    /// <summary>The Security page sets register 6F; the scanner written with it asks for that PIN next time.</summary>
    [Fact]
    public void HidSecurityPageSetsThePinOfTheNextWrite()
    {
        string sim = Environment.GetEnvironmentVariable("VELDANIX_RFIDSCANNER_SIM");
        const string name = "VeldaNix RFID Scanner (USB HID 1C34:7241)";
        string products = Path.Combine(Dir, "hid-products.xml");
        // A products file with a single HID product whose only page is Security, plus a project
        // choosing it, so the tree holds just that page.
        File.WriteAllText(products, "<sprincard-multiconf-products name=\"HID\" version=\"1.0.0\" single=\"true\"><product id=\"hid-reader\" title=\"HID reader\">"
            + "<mode value=\"rdr-hid\"/><config type=\"rfidscanner-security\" title=\"Security\"/></product></sprincard-multiconf-products>");
        File.WriteAllText(Path.Combine(Dir, "hid.multiconf"), "[general]\nproduct=hid-reader\n");
        File.WriteAllText(sim, "pin=1234\n");
        using (MainForm form = new MainForm(products, Path.Combine(Dir, "hid.multiconf"), false, false))
        {
            TreeView tree = Get<TreeView>(form, "treeView");
            // Reading Handle creates the tree's window handle before a node is selected.
            Assert.NotEqual(IntPtr.Zero, tree.Handle);
            Get<ToolStripMenuItem>(form, "miEdit").Checked = true;
            tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Security");
            // The selected page is placed in pControl under the name securityControl.
            Control page = Get<Panel>(form, "pControl").Controls["securityControl"];
            ProjectFile project = Get<ProjectFile>(form, "projectFile");
            bool needReset;

            Get<RadioButton>(page, "rbLocked").Checked = true;
            // Choosing Locked stores FF FF in register 6F at once, the value the locked-scanner
            // test uses.
            Assert.Equal(new byte[] { 0xFF, 0xFF }, project.Registers[0x6F].Value);
            Get<RadioButton>(page, "rbPin").Checked = true;
            Get<TextBox>(page, "ePin").Text = "1357";
            // Written with the old PIN 1234; afterwards only the new PIN 1357 opens the scanner.
            Assert.Equal(DialogResult.OK, Write(ProjectFile.Mode.RdrHID, name, "1234", out needReset, 30000, project));
            Reader reader = Reader.Create(ProjectFile.Mode.RdrHID, name);
            Assert.True(reader.Connect());
            Assert.False(reader.AuthenticateUser("1234"));
            Assert.True(reader.AuthenticateUser("1357"));

            Get<RadioButton>(page, "rbNone").Checked = true;
            // No PIN marks register 6F to be erased back to its default rather than written with a
            // value.
            Assert.Equal(Register.RegisterWriteState.EraseDefault, project.Registers[0x6F].WriteState);
            // This write must give 1357, the PIN set by the previous write.
            Assert.Equal(DialogResult.OK, Write(ProjectFile.Mode.RdrHID, name, "1357", out needReset, 30000, project));
            reader = Reader.Create(ProjectFile.Mode.RdrHID, name);
            Assert.True(reader.Connect());
            Assert.False(reader.AuthenticationRequired() || reader.IsLocked());
        }
    }

    [Fact]
    public void BleWritesThroughItsCharacteristic()
    {
        string sim = Environment.GetEnvironmentVariable("VELDANIX_BLE_SIM");
        // Seeded with register 0D only. The expected file shows 0D erased, 0C and 62 written, one
        // reset and one wink.
        File.WriteAllText(sim, "reg.0D=0102\n");
        bool needReset;
        Assert.Equal(DialogResult.OK, Write(ProjectFile.Mode.BluetoothLE, "C0:FF:EE:00:7F:01", null, out needReset));
        Assert.Equal("reg.0C=05\nreg.62=" + Value62 + "\nresets=1\nwinks=1\n", Regs(sim));
    }

    [Fact]
    public void TelnetWritesAfterThePassword()
    {
        string regs = Path.Combine(Dir, "telnet.regs");
        // Each telnet test listens on its own loopback address (.7, .8 and .9), so their
        // simulators never share an endpoint.
        Process sim = Start("iwm2-reader-sim.exe", "--telnet --listen 127.0.0.7 --password secret --regs " + regs);
        try
        {
            bool needReset;
            Assert.Equal(DialogResult.OK, Write(ProjectFile.Mode.RdrTelnet, "127.0.0.7", "secret", out needReset));
            // The simulator's register file begins with a comment line counting resets, followed
            // by the written registers.
            Assert.Equal("# resets=1\n0C=05\n62=" + Value62 + "\n", Regs(regs));
        }
        finally
        {
            Stop(sim);
        }
    }

    /// <summary>The batch start takes the telnet address from --device.</summary>
    [Fact]
    public void TelnetWritesFromBatchMode()
    {
        string regs = Path.Combine(Dir, "telnet-batch.regs"), output;
        Process sim = Start("iwm2-reader-sim.exe", "--telnet --listen 127.0.0.8 --password secret --regs " + regs);
        try
        {
            // --autorun runs the write from the command line, with mode, device and password given
            // as options, and must exit with 0.
            Assert.Equal(0, ProgramRunner.Run("MultiConf.exe", "--autorun --mode=rdr-telnet --device=127.0.0.8 --pin=secret " + ProjectPath(), out output));
            Assert.Equal("# resets=1\n0C=05\n62=" + Value62 + "\n", Regs(regs));
        }
        finally
        {
            Stop(sim);
        }
    }

    /// <summary>MultiConf's batch start; false when it has not ended by itself (an error box waits).</summary>
    static bool Batch(string args, string shim)
    {
        Process mc = Start("MultiConf.exe", args, shim);
        // The batch run has sixty seconds to end by itself. Stop then kills it if it has not.
        bool ended = mc.WaitForExit(60000);
        Stop(mc);
        return ended;
    }

    /// <summary>
    /// Serial readers run from MultiConf's batch start: Mono needs the pty shim from the process
    /// start (README).
    /// </summary>
    [Fact]
    public void SerialReadersWriteFromBatchMode()
    {
        string shim = Path.Combine(Dir, "libptyfix.so");
        // The shim is compiled from its C source on every run and handed to MultiConf through
        // LD_PRELOAD.
        Process.Start("gcc", "-shared -fPIC -o " + shim + " \"" + Path.Combine(Root, "stubs", "ptyfix", "ptyfix.c") + "\" -ldl").WaitForExit();
        string project = ProjectPath();
        string iwm2Regs = Path.Combine(Dir, "iwm2.regs"), osdpRegs = Path.Combine(Dir, "osdp.regs");
        // Each serial simulator gets its own device path, so the two batch runs reach different
        // readers.
        Process iwm2 = Start("iwm2-reader-sim.exe", "--serial /dev/ttyUSB97 --regs " + iwm2Regs);
        Process osdp = Start("osdp-serial-reader-sim.exe", "--serial /dev/ttyUSB98 --regs " + osdpRegs);
        try
        {
            Assert.True(Batch("--autorun --mode=rdr-serial --device=/dev/ttyUSB97 " + project, shim));
            Assert.Equal("# resets=1\n0C=05\n62=" + Value62 + "\n", Regs(iwm2Regs));
            Assert.True(Batch("--autorun --mode=osdp-serial --device=/dev/ttyUSB98 " + project, shim));
            // The OSDP simulator also counts one clear before the reset.
            Assert.Equal("# clears=1\n# resets=1\n0C=05\n62=" + Value62 + "\n", Regs(osdpRegs));
        }
        finally
        {
            Stop(iwm2);
            Stop(osdp);
            // The device paths given to the simulators are removed, so none is left behind for a
            // later run.
            File.Delete("/dev/ttyUSB97");
            File.Delete("/dev/ttyUSB98");
        }
    }

    /// <summary>A cancelled password prompt closes the connection, so the reader takes the next one.</summary>
    [Fact]
    public void TelnetPasswordCancelReleasesTheReader()
    {
        Process sim = Start("iwm2-reader-sim.exe", "--telnet --listen 127.0.0.9 --password secret --regs " + Path.Combine(Dir, "telnet-cancel.regs"));
        try
        {
            bool needReset;
            // With no password, the prompt waits until the 3-second watchdog cancels it. The
            // second write, with the password, must then succeed within 10 seconds, which needs
            // the first connection to have been let go.
            Assert.Equal(DialogResult.Cancel, Write(ProjectFile.Mode.RdrTelnet, "127.0.0.9", null, out needReset, 3000));
            Assert.Equal(DialogResult.OK, Write(ProjectFile.Mode.RdrTelnet, "127.0.0.9", "secret", out needReset, 10000));
        }
        finally
        {
            Stop(sim);
        }
    }

    /// <summary>The batch window's network mode takes the empty address box, not the serial port picked before, and the address typed in.</summary>
    [Fact]
    public void SimpleFormNetworkModeTakesTheAddressBox()
    {
        // A serial simulator on /dev/ttyUSB94 gives the serial mode a reader, so the Program
        // button starts enabled.
        Process sim = Start("iwm2-reader-sim.exe", "--serial /dev/ttyUSB94");
        string products = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "conf", "multiconf-products.xml");
        try
        {
            using (SimpleForm form = new SimpleForm(SimpleForm.SimpleRunMode.Interactive, products, ProjectPath(), ProjectFile.Mode.RdrSerial, null, null))
            {
                Assert.NotEqual(IntPtr.Zero, form.Handle);
                // Calls the private Shown handler directly, with the form as sender, because the
                // form has not been shown yet.
                form.GetType().GetMethod("SimpleFormShown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
                Button program = Get<Button>(form, "btnProgram");
                Assert.True(program.Enabled);
                Get<RadioButton>(form, "rbModeRdrTelnet").Checked = true;
                // Network mode with an empty address box disables Program, even though a serial
                // port was usable before.
                Assert.False(program.Enabled);
                // Typing the address keeps the focus in its box
                TextBox address = Get<TextBox>(form, "eDevice");
                // The form must be visible for Focus to move the focus into the box.
                form.Show();
                address.Focus();
                address.Text = "1";
                Assert.True(program.Enabled && address.Focused);
            }
        }
        finally
        {
            Stop(sim);
            File.Delete("/dev/ttyUSB94");
        }
    }

    /// <summary>A soft reset closes the channel; the next register call connects again.</summary>
    [Fact]
    public void PcscConnectsAgainAfterASoftReset()
    {
        string[] readers = VeldaNix.PCSC.SCARD.Readers;
        if (readers == null || !readers.Contains("VeldaNix Sim SpringCore 00 00"))
            Process.Start("bash", "\"" + Path.Combine(Root, "stubs", "PcscReader", "start-pcscd.sh") + "\"").WaitForExit();
        Reader reader = Reader.Create(ProjectFile.Mode.PCSC, "VeldaNix Sim SpringCore 00 00");
        Assert.True(reader.Connect());
        // After the soft reset, the register write below must connect again by itself; its success
        // shows it did.
        Assert.True(reader.SoftReset());
        Assert.True(reader.WriteRegister2(0x62, new byte[] { 0x0A, 0x0B }));
        reader.Disconnect();
    }
}
