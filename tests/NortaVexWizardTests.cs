/*
 * Tests MultiConf's NortaVex card jobs against a simulated PC/SC reader whose card lives in a text
 * file of pages. A static setup builds one shared temporary folder with generated keys and a
 * products file that points at them. Each test first starts a fresh pcscd with or without a card,
 * then builds a project file and runs WizardNortaVex or the MultiConf program. It then checks the
 * result through the card file's pages or by reading the card back with NortaVexV2. Dispose stops
 * that pcscd after each test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using MultiConf.Classes;
using MultiConf.Wizards;
using VeldaNix.LibCs;
using VeldaNix.PCSC;
using VeldaNix.SmartReader.NortaVexV2;
using VeldaNix.Tests;
using Xunit;

/// <summary>
/// MultiConf's NortaVex card jobs (WizardNortaVex: write v2 / v1, erase, read back) on the tag of
/// the PC/SC stand-in's "VeldaNix Sim NFC" reader (stubs/PcscReader).
/// </summary>
[Collection("readers")]
public class NortaVexWizardTests : IDisposable
{
    const string Nfc = "VeldaNix Sim NFC 00 00";
    /// <summary>
    /// A new GUID per run keeps each run's keys, projects and card in their own folder.
    /// </summary>
    static readonly string Dir = Path.Combine(Path.GetTempPath(), "nortavex-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Two levels above the build output, where the stubs folder with the reader scripts is found.
    /// </summary>
    static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", ".."));
    /// <summary>
    /// This file sits in the folder handed to start-pcscd.sh, and the tests read its lines as card
    /// pages.
    /// </summary>
    static readonly string Card = Path.Combine(Dir, "pcsc", "nfc.card");
    static readonly string KeyFile = Path.Combine(Dir, "keys.json");

    static NortaVexWizardTests()
    {
        Directory.CreateDirectory(Dir);
        // Points XDG-based configuration lookups at the temporary folder.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Dir);
        File.WriteAllText(KeyFile, NortaVexV2.GenerateNewKeys(new byte[] { 0x12, 0xAB }).ExportJSON("test").ToString());
        string products = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "conf", "multiconf-products-nortavex.xml"));
        // Products that named demo-card-keys.json now load the keys generated above instead.
        File.WriteAllText(Path.Combine(Dir, "products.xml"), products.Replace("\"demo-card-keys.json\"", "\"" + KeyFile + "\""));
    }

    /// <summary>A fresh pcscd with a blank card on the NFC reader (or none).</summary>
    static void StartReaders(bool card)
    {
        // Dropping the old card means the start script's card is the blank one; if there is no
        // card to start with, the file is deleted again after the start.
        if (File.Exists(Card))
            File.Delete(Card);
        // WaitForExit lets the script finish before the reader is polled.
        Process.Start("bash", "\"" + Path.Combine(Root, "stubs", "PcscReader", "start-pcscd.sh") + "\" " + Path.Combine(Dir, "pcsc")).WaitForExit();
        if (!card)
            File.Delete(Card);
        // until the PC/SC service has seen the card come or go
        for (int i = 0; i < 25 && new SCardChannel(Nfc).CardPresent != card; i++)
            Thread.Sleep(200);
        Thread.Sleep(1000);
    }

    public void Dispose()
    {
        // Reads the pid that the start script left beside the card and kills that pcscd, so the
        // next test starts its own.
        Process.Start("bash", "-c \"kill $(cat " + Path.Combine(Dir, "pcsc", "pcscd.pid") + ")\"").WaitForExit();
    }

    static ProjectFile Project(string product, string more = "")
    {
        string path = Path.Combine(Dir, product + ".multiconf");
        // Every project sets registers 0C and 62; more appends extra sections, such as [keys].
        File.WriteAllText(path, "[general]\nproduct=" + product + "\n[raw]\n0C=05\n62=C0A80001\n" + more);
        ProjectFile project = new ProjectFile(new MainConfiguration(Path.Combine(Dir, "products.xml")), null);
        string msg;
        // On failure the loader's message becomes the assertion text.
        Assert.True(project.LoadFromFile(path, out msg), msg);
        Assert.True(project.CreateConfigurationTree(null, out msg), msg);
        return project;
    }

    static bool Run(ProjectFile project, ProjectFile.Mode mode, out string message)
    {
        // The project may be null for the read and erase modes, which work on the card alone.
        return WizardNortaVex.Execute(project, mode, Nfc, out message);
    }

    /// <summary>The card as NortaVexV2's reader side sees it, through the same PC/SC reader.</summary>
    static NortaVexV2 ReadV2(out bool read)
    {
        SCardChannel channel = new SCardChannel(Nfc);
        Assert.True(channel.Connect());
        Interaction interaction = null;
        // Loads the same generated keys the products file points at, so a match means the card was
        // written with them.
        NortaVexV2 card = NortaVexV2.CreateReader(new PcscType2CardInterface(channel), ReaderKeys.LoadFromFile(KeyFile, ref interaction));
        // False when the card holds no readable NortaVex v2 data, as after an erase.
        read = card.Read(ref interaction);
        channel.Disconnect();
        return card;
    }

    [Fact]
    public void WriteV2ThenEraseCard()
    {
        StartReaders(true);
        string message;
        Assert.True(Run(Project("demo-card-v2"), ProjectFile.Mode.NortaVexV2, out message), message);
        bool read;
        NortaVexV2 card = ReadV2(out read);
        Assert.True(read && card.ReaderKeysMatch() && card.VerifySignature());
        // page 4: proprietary TLV of 0x116 bytes: version 02, brand 12AB, key id, content 0C0105 6204C0A80001, signature
        string[] pages = File.ReadAllLines(Card);
        // Index 4 is the fifth line of the card file, that is, page 4.
        Assert.Equal("FDFF0116", pages[4]);
        Assert.Contains("00090C01056204C0A80001", string.Concat(pages.Skip(4)));
        // read without a project: what the card holds
        Assert.True(Run(null, ProjectFile.Mode.NortaVexRead, out message), message);
        Assert.Matches("^NortaVex card 04A1B2C3D4E5F6: version 02, brand 12AB, key id [0-9A-F]{16}, registers: 0C=05 62=C0A80001$", message);

        Assert.True(Run(null, ProjectFile.Mode.NortaVexErase, out message), message);
        card = ReadV2(out read);
        Assert.False(read);
        // After the erase, pages 3 to 5 must hold exactly these words.
        Assert.Equal(new[] { "E1106D00", "0300FE00", "00000000" }, File.ReadAllLines(Card).Skip(3).Take(3));
    }

    /// <summary>
    /// MultiConf's batch start: a card job that succeeds ends the program by itself (a box left
    /// waiting times the run out); erase needs no project.
    /// </summary>
    [Fact]
    public void BatchModeWritesAndErasesTheCard()
    {
        StartReaders(true);
        Project("demo-card-v2");
        string device = " --device=\"" + Nfc + "\"", output;
        // Exit code 0 shows the program ended by itself after the job succeeded.
        Assert.Equal(0, ProgramRunner.Run("MultiConf.exe", "--autorun --mode=nortavex-v2 --products=" + Path.Combine(Dir, "products.xml") + device + " " + Path.Combine(Dir, "demo-card-v2.multiconf"), out output));
        bool read;
        Assert.True(ReadV2(out read).VerifySignature());
        Assert.Equal(0, ProgramRunner.Run("MultiConf.exe", "--autorun --mode=nortavex-erase" + device, out output));
        ReadV2(out read);
        Assert.False(read);
    }

    [Fact]
    public void V1CardIsSignedWithTheProjectKeys()
    {
        StartReaders(true);
        string keys = "[keys]\nauth=00112233445566778899AABBCCDDEEFF\nsign=0F0E0D0C0B0A09080706050403020100\n";
        string message;
        // The first run gives no [keys] section and must fail.
        Assert.False(Run(Project("demo-card-v1"), ProjectFile.Mode.NortaVexV1, out message));
        Assert.True(Run(Project("demo-card-v1", keys), ProjectFile.Mode.NortaVexV1, out message), message);
        Assert.True(Run(Project("demo-card-v1", keys), ProjectFile.Mode.NortaVexRead, out message), message);
        // Changing only the sign key's first byte from 0F to FF must make the read fail.
        Assert.False(Run(Project("demo-card-v1", keys.Replace("sign=0F", "sign=FF")), ProjectFile.Mode.NortaVexRead, out message));
    }

    [Fact]
    public void EraseAllProductErasesEveryOtherRegister()
    {
        StartReaders(true);
        string message;
        Assert.True(Run(Project("demo-card-reset"), ProjectFile.Mode.NortaVexV2, out message), message);
        string data = string.Concat(File.ReadAllLines(Card).Skip(4));
        // 254 records: 0C and 62 with their values, every other register 00..FE erased (length 0)
        Assert.Contains("0B000C01050D00", data);
        Assert.Contains("61006204C0A800016300", data);
        Assert.Contains("FD00", data);
    }

    [Fact]
    public void NoCardOnTheReader()
    {
        StartReaders(false);
        string message;
        // With no card the job fails, and the exact text shown to the user is checked.
        Assert.False(Run(Project("demo-card-v2"), ProjectFile.Mode.NortaVexV2, out message));
        Assert.Equal("Unable to connect to the card", message);
    }
}
