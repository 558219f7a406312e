/*
 * Builds the configuration program's forms and project classes inside the test process and drives
 * them as a user would: setting private controls found by reflection, clicking menu items and
 * selecting tree nodes, then reading back register values and write states. A static constructor
 * points the settings folder at a temporary directory before any test runs, and Project writes
 * every project text into that same folder. Most tests open DemoProject in MainForm, turn edit
 * mode on, select a tree node and take the editor that appears in the pControl panel. Calls that
 * show modal boxes run under a timer that answers or closes those boxes while the call blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MultiConf.Classes;
using MultiConf.Controls;
using MultiConf.Forms;
using VeldaNix.LibCs;
using VeldaNix.Tests;
using Xunit;

/// <summary>
/// MultiConf's project jobs through its own forms and classes, on the shipped demo product
/// (conf/ beside the tests): start, new, open, edit, group actions, save, registers, preferences.
/// </summary>
public class MultiConfTests
{
    /// <summary>
    /// One folder for the whole test run, shared by every test in the class.
    /// </summary>
    static readonly string Dir = Path.Combine(Path.GetTempPath(), "multiconf-tests-" + Guid.NewGuid().ToString("N"));

    static MultiConfTests()
    {
        // The settings (recent files, preferences) go to a folder of the tests' own
        Directory.CreateDirectory(Dir);
        // The static constructor runs before the class is first used, so every later settings read
        // and write goes to Dir.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Dir);
    }

    /// <summary>
    /// A later call with the same name overwrites the file, so each test uses names of its own.
    /// </summary>
    static string Project(string name, string text)
    {
        string path = Path.Combine(Dir, name);
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// Product and register definitions come from the conf folder beside the test binaries, not
    /// from Dir.
    /// </summary>
    static string Conf(string name)
    {
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "conf", name);
    }

    static T Get<T>(object o, string field)
    {
        // The field is looked up by its exact private name; GetField returns null for an unknown
        // name, and the call then fails on GetValue.
        return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    static object Call(object o, string method, params object[] args)
    {
        // The overload is chosen by name and by the runtime types of args, so no argument may be
        // null, since GetType would throw.
        return o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(o, args);
    }

    static TreeNode Node(TreeView tree, string text)
    {
        // Searches the whole tree depth-first and returns the first node with that text, or null,
        // which tests use to check that a node is absent.
        return Flatten(tree.Nodes).FirstOrDefault(n => n.Text == text);
    }

    /// <summary>
    /// Yields each node before its children, at every depth.
    /// </summary>
    static System.Collections.Generic.IEnumerable<TreeNode> Flatten(TreeNodeCollection nodes)
    {
        foreach (TreeNode n in nodes)
        {
            yield return n;
            foreach (TreeNode c in Flatten(n.Nodes))
                yield return c;
        }
    }

    /// <summary>
    /// Raw lines set registers by hex address: "0D=1000|d" gives 1000 in decimal, which the open
    /// test expects as 0x03E8, and "70=!keep" sets the write state Keep instead of a value.
    /// </summary>
    const string DemoProject = "[general]\nproduct=demo-reader\n[raw]\n0C=03\n0D=1000|d\n60=!default\n70=!keep\n";

    [Fact]
    public void Start_HelpNamesBothStartForms()
    {
        string output;
        Assert.Equal(0, ProgramRunner.Run("MultiConf.exe", "--help", out output));
        // The help must name both start options and the products file option.
        Assert.Contains("--simple|--autorun", output);
        Assert.Contains("--products=FILE", output);
    }

    [Fact]
    public void Open_ProjectGivenAtStartShowsTheProductTree()
    {
        using (MainForm form = new MainForm(null, Project("open.multiconf", DemoProject), false, false))
        {
            TreeView tree = Get<TreeView>(form, "treeView");
            Assert.Equal("Demo reader", tree.Nodes[0].Text);
            foreach (string title in new[] { "Settings", "General", "Output", "Serial line" })
                Assert.NotNull(Node(tree, title));
            ProjectFile project = Get<ProjectFile>(form, "projectFile");
            // 1000 in decimal is 0x03E8 in two bytes.
            Assert.Equal(new byte[] { 0x03, 0xE8 }, project.Registers[0x0D].Value);
            Assert.Equal(Register.RegisterWriteState.Keep, project.Registers[0x70].WriteState);
            // the .defaults file overrides the registers file's default
            Assert.Equal(new byte[] { 0x03 }, project.Registers[0x0F].Default);
        }
    }

    [Fact]
    public void Open_SyntaxErrorsAreReportedWithTheirLine()
    {
        MainConfiguration conf = new MainConfiguration(null);
        string msg;
        Assert.False(new ProjectFile(conf, null).LoadFromFile(Project("bad1.multiconf", "[general]\nproduct=demo-reader\n[raw]\n0C=01=02\n"), out msg));
        Assert.Contains("line 3", msg); // lines count from 0
        // An unknown product fails the load as well.
        Assert.False(new ProjectFile(conf, null).LoadFromFile(Project("bad3.multiconf", "[general]\nproduct=nothing\n"), out msg));
        Assert.False(new ProjectFile(conf, null).LoadFromFile(Project("bad4.multiconf", "[general]\nproduct=demo-reader\n[raw]\n0C\n"), out msg));
        Assert.Contains("line 3", msg);
    }

    [Fact]
    public void New_SingleProductStartsInEditMode()
    {
        using (MainForm form = new MainForm(Conf("multiconf-products-single.xml"), null, false, false))
        {
            // With a single product, New skips the picker, builds the tree and turns edit mode on.
            Get<ToolStripMenuItem>(form, "miNew").PerformClick();
            Assert.Equal("Demo reader", Get<TreeView>(form, "treeView").Nodes[0].Text);
            Assert.True(Get<ToolStripMenuItem>(form, "miEdit").Checked);
            Assert.True(Get<ProjectFile>(form, "projectFile").Registers.Writable);
        }
    }

    [Fact]
    public void New_ProductPickerTakesOnlyEnabledProducts()
    {
        MainConfiguration conf = new MainConfiguration(Conf("multiconf-products.xml"));
        Assert.False(conf.SingleProduct);
        using (CreateProjectForm picker = new CreateProjectForm(conf))
        {
            ListView products = picker.Controls.OfType<ListView>().Single();
            Assert.Equal(2, products.Items.Count);
            // Only the first listed item gives a product ID; SelectProductID returns null for the
            // second, so it cannot start a project.
            Assert.Equal("demo-reader", conf.SelectProductID(products.Items[0]));
            Assert.Null(conf.SelectProductID(products.Items[1]));
        }
    }

    [Fact]
    public void Edit_FieldAndGroupActionsWriteRegisters_SaveAndReopenKeepsThem()
    {
        using (MainForm form = new MainForm(null, Project("edit.multiconf", DemoProject), false, false))
        {
            TreeView tree = Get<TreeView>(form, "treeView");
            Panel panel = Get<Panel>(form, "pControl");
            Assert.NotEqual(IntPtr.Zero, tree.Handle); // a tree selects (AfterSelect) once it has a window
            ProjectFile project = Get<ProjectFile>(form, "projectFile");

            // read only until edit mode is on
            Assert.False(project.Registers.Writable);
            Get<ToolStripMenuItem>(form, "miEdit").Checked = true;
            Assert.True(project.Registers.Writable);

            // Selecting the group fills pControl with its editors, among them one check box field
            // for register 0C.
            tree.SelectedNode = Node(tree, "General");
            FieldCheckBoxControl beep = panel.Controls.OfType<FieldCheckBoxControl>().Single();
            Get<RadioButton>(beep, "Off").Checked = true;
            // Switching the field off writes 0x02 to 0C, which was 0x03 in DemoProject, and marks
            // the project as updated.
            Assert.Equal(new byte[] { 0x02 }, project.Registers[0x0C].Value);
            Assert.True(project.IsUpdated);

            string saved = Path.Combine(Dir, "saved.multiconf");
            // SaveProjectFile is private and is reached through Call; true means the save worked.
            Assert.True((bool)Call(form, "SaveProjectFile", saved));
            ProjectFile reopened = new ProjectFile(new MainConfiguration(null), null);
            string msg;
            Assert.True(reopened.LoadFromFile(saved, out msg), msg);
            // The reopened project also builds its tree, and then the values and write states of
            // 0C, 0D and 70 must match the ones that were saved.
            Assert.True(reopened.CreateConfigurationTree(new TreeView(), out msg), msg);
            foreach (uint a in new uint[] { 0x0C, 0x0D, 0x70 })
            {
                Assert.Equal(project.Registers[a].Value, reopened.Registers[a].Value);
                Assert.Equal(project.Registers[a].WriteState, reopened.Registers[a].WriteState);
            }

            // the group action of "General" puts every register of the group to its default, or keeps it
            GroupActionControl group = panel.Controls.OfType<GroupActionControl>().Single();
            Get<RadioButton>(group, "rbDefaults").Checked = true;
            Assert.Equal(Register.RegisterWriteState.EraseDefault, project.Registers[0x0C].WriteState);
            Assert.Equal(Register.RegisterWriteState.EraseDefault, project.Registers[0x0D].WriteState);
            Get<RadioButton>(group, "rbKeep").Checked = true;
            Assert.Equal(Register.RegisterWriteState.Keep, project.Registers[0x0C].WriteState);
            // 0F is in the group too, although no field edit above touched it.
            Assert.Equal(Register.RegisterWriteState.Keep, project.Registers[0x0F].WriteState);
        }
    }

    [Fact]
    public void Edit_OptionBoxesShowAndClearTheSavedBits()
    {
        // The project starts with 0C set to 0x24.
        using (MainForm form = new MainForm(null, Project("boxes.multiconf", "[general]\nproduct=demo-reader\n[raw]\n0C=24\n"), false, false))
        {
            TreeView tree = Get<TreeView>(form, "treeView");
            Assert.NotEqual(IntPtr.Zero, tree.Handle);
            Get<ToolStripMenuItem>(form, "miEdit").Checked = true;
            tree.SelectedNode = Node(tree, "General");
            CheckedListBox boxes = Get<CheckedListBox>(Get<Panel>(form, "pControl").Controls.OfType<FieldCheckBoxesControl>().Single(), "checkedListBox1");
            // bits 7..4 of 0C are the options in list order: 0x24 has "Send a line feed" (bit 5)
            Assert.Equal(new[] { 2 }, boxes.CheckedIndices.Cast<int>());
            // Unchecking item 2 clears bit 5 and checking item 0 sets bit 7: 0x24 - 0x20 + 0x80 =
            // 0x84, and bit 2 (0x04) lies outside the option bits and is kept.
            boxes.SetItemChecked(2, false);
            boxes.SetItemChecked(0, true);
            Assert.Equal(new byte[] { 0x84 }, Get<ProjectFile>(form, "projectFile").Registers[0x0C].Value);
        }
    }

    [Fact]
    public void Keys_PageEditEnablesSaveAndSavesTheKeys()
    {
        string path = Project("keys.multiconf", "[general]\nproduct=demo-card-v1\n[raw]\n0C=05\n");
        // This products file has a card product whose tree includes a Keys page.
        using (MainForm form = new MainForm(Conf("multiconf-products-nortavex.xml"), path, false, false))
        {
            TreeView tree = Get<TreeView>(form, "treeView");
            Assert.NotEqual(IntPtr.Zero, tree.Handle);
            Get<ToolStripMenuItem>(form, "miEdit").Checked = true;
            tree.SelectedNode = Node(tree, "Keys");
            Iwm2ControlMasterKeys page = Get<Panel>(form, "pControl").Controls.OfType<Iwm2ControlMasterKeys>().Single();
            // Ticking custom keys and typing two 16-byte hex keys marks the project updated, which
            // enables Save and adds "(updated)" to the window title.
            Get<CheckBox>(page, "cbCustomKeys").Checked = true;
            Get<TextBox>(page, "eAuthKey").Text = "00112233445566778899AABBCCDDEEFF";
            Get<TextBox>(page, "eSignKey").Text = "FFEEDDCCBBAA99887766554433221100";
            ToolStripMenuItem save = Get<ToolStripMenuItem>(form, "miSave");
            Assert.True(save.Enabled);
            Assert.EndsWith("(updated)", form.Text);
            save.PerformClick();
            // Saving disables Save again and writes both keys to the project file as auth= and
            // sign= lines.
            Assert.False(save.Enabled);
            string text = File.ReadAllText(path);
            Assert.Contains("auth=00112233445566778899AABBCCDDEEFF", text);
            Assert.Contains("sign=FFEEDDCCBBAA99887766554433221100", text);
        }
    }

    [Fact]
    public void Observer_HidesSerialLineForTheUsbInterface()
    {
        MainConfiguration conf = new MainConfiguration(null);
        // With 0B=00 the Serial line node is left out and with 01 it is shown; Output is there in
        // both cases.
        foreach (string iface in new[] { "00", "01" })
        {
            ProjectFile project = new ProjectFile(conf, null);
            string msg;
            Assert.True(project.LoadFromFile(Project("iface.multiconf", "[general]\nproduct=demo-reader\n[raw]\n0B=" + iface + "\n"), out msg), msg);
            // the tree is built again on each edit mode switch
            for (int build = 0; build < 2; build++)
            {
                TreeView tree = new TreeView();
                Assert.True(project.CreateConfigurationTree(tree, out msg), msg);
                // The second build must show or hide the node the same way as the first.
                Assert.Equal(iface == "01", Node(tree, "Serial line") != null);
                Assert.NotNull(Node(tree, "Output"));
            }
        }
    }

    [Fact]
    public void Registers_WindowListsEachRegisterByAddress()
    {
        using (MainForm form = new MainForm(null, Project("regs.multiconf", DemoProject), false, false))
        {
            // The form is shown so that the picture reports Visible, which the window depends on.
            form.Show();
            PictureBox picture = Get<PictureBox>(form, "pictureProduct");
            Assert.True(picture.Visible);
            Assert.NotNull(picture.Image);
            // double-clicking the product picture opens the register window
            Call(form, "PictureProductDoubleClick", picture, EventArgs.Empty);
            ProjectRawContentForm window = Get<ProjectRawContentForm>(form, "showRegistersForm");
            Assert.True(window.Visible);
            ListView list = Get<ListView>(window, "lvRegisters");
            // Rows give the address, the hex value, and in column 3 the write state letter: W for
            // the written 0D and K for the kept 70.
            ListViewItem row = list.Items.Cast<ListViewItem>().Single(i => i.SubItems[0].Text == "0D");
            Assert.Equal("03E8", row.SubItems[1].Text);
            Assert.Equal("W", row.SubItems[3].Text);
            Assert.Equal("K", list.Items.Cast<ListViewItem>().Single(i => i.SubItems[0].Text == "70").SubItems[3].Text);
            window.Close();
        }
    }

    [Fact]
    public void Preferences_LanguageIsTakenAtStart()
    {
        Preferences.SetProgramLanguage("fr");
        MultiConf.Program.SetLanguage();
        Assert.Equal("fr", Translation.Culture.Name);
        Preferences.SetProgramLanguage("");
        MultiConf.Program.SetLanguage();
        // An empty language makes SetLanguage fall back to a culture other than French.
        Assert.NotEqual("fr", Translation.Culture.Name);
    }

    static FieldNumberControl NumberField(string register, Registers regs)
    {
        // The register element's first child, the field element, is what Prepare gets, together
        // with the register set it writes to.
        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        doc.LoadXml(register);
        FieldNumberControl field = new FieldNumberControl();
        field.Prepare(doc.DocumentElement.FirstChild, regs);
        return field;
    }

    [Fact]
    public void Number_HexFieldOverFourBytesShowsTheValue()
    {
        Registers regs = new Registers(null);
        FieldNumberControl field = NumberField("<register id=\"10\" size=\"8\"><field type=\"number\"/></register>", regs);
        Assert.Equal("00000000", Get<TextBox>(field, "eValue").Text);
    }

    [Fact]
    public void Number_TypedDigitsStayAsTypedAndAreSaved()
    {
        Registers regs = new Registers(null);
        // The registers are made writable first, as edit mode does.
        regs.SetWritable(true);
        FieldNumberControl field = NumberField("<register id=\"0D\" size=\"2\"><field type=\"number\"/></register>", regs);
        TextBox box = Get<TextBox>(field, "eValue");
        // Each partial entry stays as typed, with no padding or reformatting, and "12" is stored
        // in register 0D as hex 0x12.
        box.Text = "1";
        Assert.Equal("1", box.Text);
        box.Text = "12";
        Assert.Equal("12", box.Text);
        Assert.Equal(0x12u, regs[0x0D].GetUInt32(null));
    }

    [Fact]
    public void Tree_NodeFlagsReachItsChildrenOnlyAndPickItsIcon()
    {
        string regs = Conf("flags-test-registers.xml");
        // The register file goes into conf beside the binaries, because the products file, kept in
        // Dir, names it by bare file name; finally deletes it again.
        File.WriteAllText(regs, "<veldanix-multiconf-registers><tree><node title=\"Kept\" keep=\"true\"><register id=\"20\" size=\"1\" default=\"01\"/></node>"
            + "<node title=\"Plain\"><register id=\"21\" size=\"1\" default=\"01\"/></node></tree></veldanix-multiconf-registers>");
        string products = Project("flags-products.xml", "<sprincard-multiconf-products name=\"T\" version=\"1.0.0\" single=\"true\"><product id=\"flags\" title=\"Flags\">"
            + "<mode value=\"pcsc\"/><config type=\"registers\" title=\"Settings\" file=\"flags-test-registers.xml\"/></product></sprincard-multiconf-products>");
        try
        {
            ProjectFile project = new ProjectFile(new MainConfiguration(products), null);
            TreeView tree = new TreeView();
            string msg;
            Assert.True(project.LoadFromFile(Project("flags.multiconf", "[general]\nproduct=flags\n"), out msg), msg);
            Assert.True(project.CreateConfigurationTree(tree, out msg), msg);
            // A node with keep="true" makes its registers Keep and gets the GroupPreserved icon; a
            // node without it leaves EraseDefault and GroupDefault.
            Assert.Equal(Register.RegisterWriteState.Keep, project.Registers[0x20].WriteState);
            Assert.Equal(Register.RegisterWriteState.EraseDefault, project.Registers[0x21].WriteState);
            Assert.Equal((int)ProjectFile.TreeImages.GroupPreserved, Node(tree, "Kept").ImageIndex);
            Assert.Equal((int)ProjectFile.TreeImages.GroupDefault, Node(tree, "Plain").ImageIndex);
        }
        finally
        {
            File.Delete(regs);
        }
    }

    [Fact]
    public void Tree_HiddenTopLevelNodeIsShownAgain()
    {
        TreeView tree = new TreeView();
        tree.Nodes.Add("First");
        tree.Nodes.Add("Second");
        HiddenNodes hidden = new HiddenNodes();
        // Hiding removes the node from the tree; showing it again puts it back at its old index 1,
        // after "First".
        hidden.HideNode("Second", tree, tree.Nodes);
        Assert.Null(Node(tree, "Second"));
        hidden.ShowHiddenNode(hidden.getNodeFromTitle("Second"));
        Assert.Equal(1, Node(tree, "Second").Index);
    }

    [Fact]
    public void Open_AnotherProjectOnTheSameInstanceTakesNothingFromTheOneBefore()
    {
        ProjectFile project = new ProjectFile(new MainConfiguration(Conf("multiconf-products-nortavex.xml")), null);
        string msg;
        Assert.True(project.LoadFromFile(Project("keys1.multiconf", "[general]\nproduct=demo-card-v1\n[keys]\nauth=00112233445566778899AABBCCDDEEFF\n"), out msg), msg);
        // The second load succeeds without a [general] section, but it must drop the first file's
        // custom auth key and product.
        Assert.True(project.LoadFromFile(Project("keys2.multiconf", "[raw]\n0C=05\n"), out msg), msg);
        Assert.Null(project.CustomAuthKey);
        // no product in the second file
        Assert.False(project.CreateConfigurationTree(new TreeView(), out msg));
    }

    [Fact]
    public void Archive_FileInAFolderWithNoEntryOfItsOwnIsExtracted()
    {
        string zip = Path.Combine(Dir, "nested.zip"), output = Path.Combine(Dir, "nested");
        // The archive has only a file entry under "icons/" and no entry for the folder itself;
        // WaitForExit makes sure the archive is written before it is extracted.
        System.Diagnostics.Process.Start("python3", "-c \"import zipfile; z = zipfile.ZipFile('" + zip + "', 'w'); z.writestr('icons/a.txt', 'a'); z.close()\"").WaitForExit();
        // an error box is closed after a while
        Timer close = new Timer { Interval = 3000 };
        close.Tick += (s, e) => Application.OpenForms.Cast<Form>().ToList().ForEach(f => f.Close());
        close.Start();
        // The helper is static, so Invoke gets null as the target, and it is found by its type
        // name.
        object extracted = typeof(ProjectFile).Assembly.GetType("MultiConf.Classes.MultiConfUtils").GetMethod("ExtractZipToDirectoryEx").Invoke(null, new object[] { zip, output });
        close.Stop();
        Assert.True((bool)extracted);
        Assert.Equal("a", File.ReadAllText(Path.Combine(output, "icons", "a.txt")));
    }

    /// <summary>Closes every other open box (as Cancel) while action runs.</summary>
    static void CancelBoxes(Form form, Action action)
    {
        // The ticks run on the UI thread inside the modal box's message loop; closing the box as
        // Cancel lets the blocked call in action return.
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 };
        timer.Tick += (s, e) =>
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                f.Close();
        };
        timer.Start();
        action();
        timer.Stop();
    }

    [Fact]
    public void Edit_NodeChangeDisposesEveryEditor()
    {
        using (MainForm form = new MainForm(null, Project("dispose.multiconf", DemoProject), false, false))
        {
            TreeView tree = Get<TreeView>(form, "treeView");
            Assert.NotEqual(IntPtr.Zero, tree.Handle);
            tree.SelectedNode = Node(tree, "General");
            // The editors are taken before the switch, because selecting another node must dispose
            // each one, not just remove it from the panel.
            Control[] editors = Get<Panel>(form, "pControl").Controls.Cast<Control>().ToArray();
            Assert.True(editors.Length > 2);
            tree.SelectedNode = Node(tree, "Output");
            Assert.All(editors, c => Assert.True(c.IsDisposed));
        }
    }

    [Fact]
    public void Edit_LeavingEditModeWithChangesIsRefusedAndShown()
    {
        using (MainForm form = new MainForm(null, Project("leave.multiconf", DemoProject), false, false))
        {
            TreeView tree = Get<TreeView>(form, "treeView");
            Assert.NotEqual(IntPtr.Zero, tree.Handle);
            ToolStripMenuItem edit = Get<ToolStripMenuItem>(form, "miEdit");
            edit.Checked = true;
            tree.SelectedNode = Node(tree, "General");
            Get<RadioButton>(Get<Panel>(form, "pControl").Controls.OfType<FieldCheckBoxControl>().Single(), "Off").Checked = true;
            // the refusal box is closed
            CancelBoxes(form, () => edit.Checked = false);
            // Leaving edit mode with unsaved changes is refused: Checked stays true and the
            // registers stay writable.
            Assert.True(edit.Checked);
            Assert.True(Get<ProjectFile>(form, "projectFile").Registers.Writable);
            // the button shows the edit mode image (1), as changeEditMode sets it
            System.Drawing.Bitmap shown = (System.Drawing.Bitmap)Get<ToolStripButton>(form, "toolStripBtnEditMode").Image;
            System.Drawing.Bitmap editImage = (System.Drawing.Bitmap)Get<ImageList>(form, "imageList1").Images[1];
            // The shown image and the list image are separate bitmaps, so they are compared by one
            // pixel.
            Assert.Equal(editImage.GetPixel(8, 8), shown.GetPixel(8, 8));
        }
    }

    [Fact]
    public void Welcome_HomeAsksBeforeDroppingChanges()
    {
        using (MainForm form = new MainForm(null, Project("home.multiconf", DemoProject), false, false))
        {
            TreeView tree = Get<TreeView>(form, "treeView");
            Assert.NotEqual(IntPtr.Zero, tree.Handle);
            Get<ToolStripMenuItem>(form, "miEdit").Checked = true;
            tree.SelectedNode = Node(tree, "General");
            Get<RadioButton>(Get<Panel>(form, "pControl").Controls.OfType<FieldCheckBoxControl>().Single(), "Off").Checked = true;
            // Cancel in the save prompt keeps the project and its changes
            CancelBoxes(form, () => Call(form, "ToolStripBtnHomeClick", form, EventArgs.Empty));
            ProjectFile project = Get<ProjectFile>(form, "projectFile");
            Assert.NotNull(project);
            Assert.True(project.IsUpdated);
        }
    }

    [Fact]
    public void Welcome_CancelledNewProjectShowsTheWelcomeAgain()
    {
        string path = Project("welcome.multiconf", DemoProject);
        using (MainForm form = new MainForm(Conf("multiconf-products.xml"), null, false, false))
        {
            // new project, product picker cancelled, then a recent project in the next welcome screen
            int welcomes = 0;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                // Only forms that still have no result are handled, so a box that was already
                // answered is not answered twice. The first welcome gets ":new", which opens the
                // product picker; the timer closes that picker as Cancel, and the second welcome
                // gets the project path. Every other box is closed.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != form && f.DialogResult == DialogResult.None).ToList())
                    if (f is WelcomeForm && welcomes++ < 2)
                    {
                        ((WelcomeForm)f).Filename = welcomes == 1 ? ":new" : path;
                        f.DialogResult = DialogResult.OK;
                    }
                    else
                        f.Close();
            };
            timer.Start();
            Call(form, "WelcomeScreen");
            timer.Stop();
            Assert.Equal(2, welcomes);
            // The project chosen in the second welcome is the one left open.
            Assert.Equal(path, Get<ProjectFile>(form, "projectFile").FileName);
        }
    }

    [Fact]
    public void Open_TreeRedrawsAfterAProjectThatFailedToShow()
    {
        // a product with a reader mode this program does not know
        string products = Path.Combine(Dir, "products-next.xml");
        // A product with the unknown mode "rdr-next" is put before the existing "demo-reader-old"
        // entry.
        File.WriteAllText(products, File.ReadAllText(Conf("multiconf-products.xml")).Replace("<product id=\"demo-reader-old\"",
            "<product id=\"demo-reader-next\" title=\"Demo reader (next)\"><mode value=\"rdr-next\"/></product>\n  <product id=\"demo-reader-old\""));
        using (MainForm form = new MainForm(products, null, false, false))
        {
            TreeView tree = Get<TreeView>(form, "treeView");
            Assert.NotEqual(IntPtr.Zero, tree.Handle);
            // Opening the unknown product fails and its error box is closed; then the demo project
            // must open and lay its tree out.
            CancelBoxes(form, () => Assert.False((bool)Call(form, "OpenProjectFile", Project("next.multiconf", "[general]\nproduct=demo-reader-next\n"))));
            Assert.True((bool)Call(form, "OpenProjectFile", Project("shown.multiconf", DemoProject)));
            // the rows of the second project are laid out one under the other
            Assert.True(Node(tree, "General").Bounds.Y > Node(tree, "Settings").Bounds.Y, string.Join(",", Flatten(tree.Nodes).Select(n => n.Text + n.Bounds)));
        }
    }

    [Fact]
    public void Preferences_LanguageIsAppliedToAMenuWithABox()
    {
        using (MainForm form = new MainForm(null, null, false, false))
        {
            ToolStripComboBox box = new ToolStripComboBox();
            // A combo box among the menu items must not stop ChangeCulture from translating the
            // other menu entries.
            Get<MenuStrip>(form, "menuStrip1").Items.Add(box);
            RuntimeLocalizer.ChangeCulture(form, "en");
            Assert.Equal("&Welcome screen", Get<ToolStripMenuItem>(form, "welcomeToolStripMenuItem").Text);
        }
    }

    [Fact]
    public void SelectReader_NetworkWithNoAddressHasNoDevice()
    {
        // The saved network address is cleared first, so choosing the network mode has no device
        // to offer.
        VeldaNix.LibCs.Windows.AppConfig.WriteSettingString("TelnetAddr", "");
        using (SelectReaderForm select = new SelectReaderForm())
        {
            select.SupportedModes = new System.Collections.Generic.List<ProjectFile.Mode> { ProjectFile.Mode.RdrSerial, ProjectFile.Mode.RdrTelnet };
            select.deviceName = "COM3";
            Get<RadioButton>(select, "rbRDR_Serial").Checked = true;
            Get<RadioButton>(select, "rbRDR_Telnet").Checked = true;
            // Moving from serial to network drops the COM3 device name, and with no address OK
            // stays disabled.
            Assert.Null(select.deviceName);
            Assert.False(Get<Button>(select, "btnOK").Enabled);
        }
    }
}
