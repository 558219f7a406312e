/*
 * Checks Iwm2Defines, which keeps each template parameter in register template*16+parameter and
 * each secure element key at 0x80000000+template. Also checks its escape format for prefixes and
 * the loading of the shipped iwm2-templates.defines file. The editor tests store a template's LKL
 * in parameter 0 and render it through Iwm2ControlTemplateContainer, which picks that group's
 * editor. SaveValue writes the editor's state back to the registers, and a second render and save
 * must leave them unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MultiConf.Classes;
using MultiConf.Controls;
using RfidScannerConfig;
using Xunit;

/// <summary>
/// MultiConf reader templates: parameters on registers t*16+p, the shipped templates file, and
/// each template group's render/save round trip through Iwm2ControlTemplateContainer.
/// </summary>
public class TemplateTests
{
    static string TemplatesFile()
    {
        // Walks up from the test binaries until a folder holding MultiConf is found, then takes
        // the templates file from its conf folder.
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (dir != null && !Directory.Exists(Path.Combine(dir, "MultiConf")))
            dir = Path.GetDirectoryName(dir.TrimEnd('/', '\\'));
        return Path.Combine(dir, "MultiConf", "conf", "iwm2-templates.defines");
    }

    static Registers NewRegisters()
    {
        // A fresh, writable register set for each caller, so no values carry over between cases.
        Registers r = new Registers(null);
        r.SetWritable(true);
        return r;
    }

    [Fact]
    public void Parameters_AreRegistersOfTheTemplate()
    {
        Registers regs = NewRegisters();
        Iwm2Defines d = new Iwm2Defines();

        // An unset parameter reads as null, and as 0 through the byte getter.
        Assert.Null(d.TemplateGet(regs, 2, 3, null));
        Assert.Equal(0, d.TemplateGetByte(regs, 2, 3, null));
        d.TemplateSet(regs, 2, 3, new byte[] { 0x12, 0x34 });
        // Template 2, parameter 3 is register 2*16+3 = 0x23; the byte getter returns its first
        // byte, 0x12.
        Assert.Equal(new byte[] { 0x12, 0x34 }, regs[0x23].Value);
        Assert.Equal(0x12, d.TemplateGetByte(regs, 2, 3, null));

        // null clears: the parameter is erased in the reader and reads as unset
        d.TemplateSet(regs, 2, 3, (byte[])null);
        Assert.Null(d.TemplateGet(regs, 2, 3, null));
        Assert.Equal(Register.RegisterWriteState.EraseDefault, regs[0x23].WriteState);

        d.TemplateSetString(regs, 4, 6, "urn:nfc");
        Assert.Equal("urn:nfc", d.TemplateGetString(regs, 4, 6, null));
        // Template 4, parameter 6 is register 0x46, and the string is stored as bytes starting
        // with 'u'.
        Assert.Equal((byte)'u', regs[0x46].Value[0]);
        d.TemplateClear(regs, 4, 6);
        // A cleared string parameter reads back as the empty string, not null.
        Assert.Equal("", d.TemplateGetString(regs, 4, 6, null));

        // the secure element key of template t is SAM entry t
        byte[] key = Enumerable.Range(0, 18).Select(i => (byte)i).ToArray();
        d.TemplateSetSecureElementKey(regs, 3, key);
        // Entry 3 lives at register 0x80000003 and is flagged as a secure element register.
        Assert.True(regs[0x80000003].IsSecureElement);
        Assert.Equal(key, d.TemplateGetSecureElementKey(regs, 3));
        d.TemplateRemoveSecureElementKey(regs, 3);
        Assert.Null(d.TemplateGetSecureElementKey(regs, 3));
        // Removing the key marks the entry for erasing, just as a null parameter does.
        Assert.Equal(Register.RegisterWriteState.EraseDefault, regs[0x80000003].WriteState);
    }

    [Fact]
    public void PrefixFormatString_RoundTripsAndCuts()
    {
        Iwm2Defines d = new Iwm2Defines();
        byte[] prefix = { (byte)'I', (byte)'D', 0x01, (byte)'\\', 0xFF };
        // Printable bytes stay as they are, the backslash is doubled, and other bytes become \xHH
        // escapes. I, D, 01, \ and FF give ID\x01\\\xFF.
        string text = d.ToFormatString(prefix, 16);
        Assert.Equal("ID\\x01\\\\\\xFF", text);
        Assert.Equal(prefix, d.FromFormatString(text, 16));
        Assert.Equal(new byte[] { (byte)'I', (byte)'D' }, d.FromFormatString(text, 2));
        // An escape without two hex digits is taken literally as backslash, x and 4. An empty
        // string gives null.
        Assert.Equal(new byte[] { (byte)'\\', (byte)'x', (byte)'4' }, d.FromFormatString("\\x4", 16));
        Assert.Null(d.FromFormatString("", 16));
    }

    [Fact]
    public void TemplatesFile_LoadsGroupsValuesAndAliases()
    {
        Iwm2Defines d = new Iwm2Defines();
        string err;
        Assert.True(d.LoadFromFile(TemplatesFile(), out err), err);
        // All twelve groups, in the order the file defines them.
        Assert.Equal(new[] { "id_only", "tcl", "mifare_classic", "mifare_ultralight", "desfire_data", "desfire_id",
                             "mifare_plus", "iso_15693", "ndef_data", "springblue_nfc", "orange_nfc", "veldanix_id" },
                     d.TemplateDefines().Select(t => t.ident).ToArray());
        Assert.Equal("Card identifier only", d.Template(0).display);
        Assert.Equal(0xFF, d.Template(0).lkl_values[0].value);
        Assert.Equal("iso_15693", d.TEMPLATE_ALIASES["15693_memory"]);
        // every LKL value names one group only, so a saved template is recognised again
        var all = d.TemplateDefines().SelectMany(t => t.lkl_values.Select(v => v.value)).ToList();
        // No LKL value may appear in two groups, since the editor is picked from the stored LKL.
        Assert.Equal(all.Count, all.Distinct().Count());

        string bad = Path.GetTempFileName();
        File.WriteAllText(bad, "[tcl]\nXY=not a byte\n");
        Assert.False(d.LoadFromFile(bad, out err));
        Assert.Contains("line 2", err);
        File.WriteAllText(bad, "11=value before any group\n");
        Assert.False(d.LoadFromFile(bad, out err));
        File.Delete(bad);
        Assert.False(d.LoadFromFile(bad, out err));
    }

    public static IEnumerable<object[]> Groups()
    {
        // One row per group, with the editor type its LKL must open.
        yield return new object[] { "id_only", typeof(Iwm2ControlTemplateIDOnly) };
        yield return new object[] { "tcl", typeof(Iwm2ControlTemplateTcl) };
        yield return new object[] { "mifare_classic", typeof(Iwm2ControlTemplateMifareClassic) };
        yield return new object[] { "mifare_ultralight", typeof(Iwm2ControlTemplateMifareUltraLight) };
        yield return new object[] { "desfire_data", typeof(Iwm2ControlTemplateDesfireData) };
        yield return new object[] { "desfire_id", typeof(Iwm2ControlTemplateDesfireID) };
        yield return new object[] { "mifare_plus", typeof(Iwm2ControlTemplateMifarePlus) };
        yield return new object[] { "iso_15693", typeof(Iwm2ControlTemplateIso15693) };
        yield return new object[] { "ndef_data", typeof(Iwm2ControlTemplateNdefData) };
        yield return new object[] { "springblue_nfc", typeof(Iwm2ControlTemplateSpringBlueNfc) };
        yield return new object[] { "orange_nfc", typeof(Iwm2ControlTemplateOrangeNfc) };
    }

    static Iwm2ControlAbstract ShowTemplate(Iwm2Defines d, byte template, Registers regs)
    {
        Iwm2ControlTemplateContainer c = new Iwm2ControlTemplateContainer();
        c.Size = new System.Drawing.Size(640, 800);
        c.Prepare(d, template, regs, new Dictionary<string, string>());
        c.RenderValue();
        // The group's editor sits in the container as templateControl1 once Prepare and
        // RenderValue have run.
        return (Iwm2ControlAbstract)c.Controls["templateControl1"];
    }

    static byte[][] Snapshot(Registers regs, byte template)
    {
        // The sixteen parameters of one template; template 3 covers registers 48 to 63 (0x30 to
        // 0x3F).
        return Enumerable.Range(0, 16).Select(p => regs[(uint)(template * 16 + p)].Value).ToArray();
    }

    /// <summary>
    /// A fresh template whose LKL names the group opens that group's editor; what the editor saves
    /// is read back by a new editor and saved unchanged. An output format set before survives.
    /// </summary>
    [Theory]
    [MemberData(nameof(Groups))]
    public void EachGroup_SaveAndRenderRoundTrip(string ident, Type editorType)
    {
        Iwm2Defines d = new Iwm2Defines();
        string err;
        Assert.True(d.LoadFromFile(TemplatesFile(), out err), err);
        Iwm2Defines.TEMPLATE_DEFINE group = d.TemplateDefines().First(t => t.ident == ident);
        // The group's last LKL value is used; since each value names one group only, it must
        // select that group's editor.
        byte lkl = group.lkl_values.Last().value;

        const byte template = 3;
        Registers regs = NewRegisters();
        // Only parameter 0 is set, so the editor renders its defaults for everything else.
        d.TemplateSet(regs, template, 0, lkl);
        if (ident == "ndef_data")
            d.TemplateSet(regs, template, 5, 85);   // URI record (0 would render as the test record)

        Iwm2ControlAbstract editor = ShowTemplate(d, template, regs);
        Assert.IsType(editorType, editor);
        editor.SaveValue();
        byte[][] saved = Snapshot(regs, template);
        // Parameter 0 still holds the LKL after the save.
        Assert.Equal(new byte[] { lkl }, saved[0]);

        Iwm2ControlAbstract again = ShowTemplate(d, template, regs);
        again.SaveValue();
        // A second editor, rendering what was saved, must save the same sixteen values.
        Assert.Equal(saved, Snapshot(regs, template));

        if (ident != "desfire_id")
        {
            d.TemplateSet(regs, template, 1, 0x03);   // hexadecimal, 5 bytes
            ShowTemplate(d, template, regs).SaveValue();
            Assert.Equal(new byte[] { 0x03 }, d.TemplateGet(regs, template, 1, ident));
        }
    }

    static Iwm2Defines LoadedDefines()
    {
        Iwm2Defines d = new Iwm2Defines();
        string err;
        Assert.True(d.LoadFromFile(TemplatesFile(), out err), err);
        return d;
    }

    /// <summary>
    /// Authentication records of a DESFire data template (parameter 5) are shown and saved back
    /// unchanged: a single DES key on 9 (all firmwares) or 10 bytes (EV0 1.69), an AES key with
    /// diversification (bit 5).
    /// </summary>
    [Fact]
    public void DesfireAuth_RecordsRenderAndSaveUnchanged()
    {
        Iwm2Defines d = LoadedDefines();
        byte[] des = { 0x10, 0x21, 0x32, 0x43, 0x54, 0x65, 0x76, 0x87 };
        byte[] aes = Enumerable.Range(0xA0, 16).Select(i => (byte)i).ToArray();
        // Each record is a header followed by a key: 1+8 = 9 bytes, 2+8 = 10 bytes and 2+16 = 18
        // bytes.
        foreach (byte[] aut in new[] { new byte[] { 0x02 }.Concat(des).ToArray(),
                                       new byte[] { 0x43, 0x01 }.Concat(des).ToArray(),
                                       new byte[] { 0xE4, 0x03 }.Concat(aes).ToArray() })
        {
            Registers regs = NewRegisters();
            // Template 2 gets LKL 0x31 and a parameter 6 value. The record in parameter 5 must
            // survive the render and save byte for byte.
            d.TemplateSet(regs, 2, 0, 0x31);
            d.TemplateSet(regs, 2, 5, aut);
            d.TemplateSet(regs, 2, 6, new byte[] { 0x12, 0x34 });
            ShowTemplate(d, 2, regs).SaveValue();
            Assert.Equal(aut, d.TemplateGet(regs, 2, 5, null));
        }
    }

    [Fact]
    public void MifarePlus_KeyBIsShownAndSavedBack()
    {
        Iwm2Defines d = LoadedDefines();
        Registers regs = NewRegisters();
        // A one-byte header and a 16-byte key, 17 bytes stored in parameter 5 of template 3 under
        // LKL 0x41.
        byte[] rb = new byte[] { 0x83 }.Concat(Enumerable.Range(0, 16).Select(i => (byte)i)).ToArray();
        d.TemplateSet(regs, 3, 0, 0x41);
        d.TemplateSet(regs, 3, 5, rb);
        ShowTemplate(d, 3, regs).SaveValue();
        Assert.Equal(rb, d.TemplateGet(regs, 3, 5, null));
    }

    [Fact]
    public void OrangeNfc_RetailChosenOverOfficeStaysRetail()
    {
        Iwm2Defines d = LoadedDefines();
        Registers regs = NewRegisters();
        d.TemplateSet(regs, 3, 0, 0x61);
        // Template 3 under LKL 0x61 starts with parameters 3 and 5 set. Retail is clicked, an ID
        // typed and the editor saved, and a fresh editor must then show Retail checked.
        d.TemplateSet(regs, 3, 3, new byte[] { 0x00, 0x02, 0x00 });
        d.TemplateSet(regs, 3, 5, new byte[] { 0xA1, 0xA2, 0xA3 });
        Control editor = ShowTemplate(d, 3, regs);
        ((RadioButton)editor.Controls.Find("rbTypeRetail", true).Single()).PerformClick();
        editor.Controls.Find("eID", true).Single().Text = "01020304";
        ((Iwm2ControlAbstract)editor).SaveValue();
        Assert.True(((RadioButton)ShowTemplate(d, 3, regs).Controls.Find("rbTypeRetail", true).Single()).Checked);
    }
}
