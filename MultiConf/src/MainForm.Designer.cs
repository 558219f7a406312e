namespace MultiConf
{
    partial class MainForm
    {
        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur Windows Form

        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.splitContainerLevel1 = new System.Windows.Forms.SplitContainer();
			this.pTreeView = new System.Windows.Forms.Panel();
			this.treeView = new System.Windows.Forms.TreeView();
			this.imageForTreeView = new System.Windows.Forms.ImageList(this.components);
			this.pTreeViewPicture = new System.Windows.Forms.Panel();
			this.pictureProduct = new System.Windows.Forms.PictureBox();
			this.splitContainerLevel2 = new System.Windows.Forms.SplitContainer();
			this.pControl = new System.Windows.Forms.Panel();
			this.pData = new System.Windows.Forms.Panel();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.miNew = new System.Windows.Forms.ToolStripMenuItem();
			this.miOpen = new System.Windows.Forms.ToolStripMenuItem();
			this.welcomeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.miRecent = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.miSave = new System.Windows.Forms.ToolStripMenuItem();
			this.miSaveAs = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
			this.miExit = new System.Windows.Forms.ToolStripMenuItem();
			this.projectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.miEdit = new System.Windows.Forms.ToolStripMenuItem();
			this.changeProductToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.miWriteReader = new System.Windows.Forms.ToolStripMenuItem();
			this.miReadReader = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
			this.miWriteCard = new System.Windows.Forms.ToolStripMenuItem();
			this.miReadCard = new System.Windows.Forms.ToolStripMenuItem();
			this.miEraseNortaVex = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.testTemplatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ReaderDocumentationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.templatesDocumentationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
			this.changelogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pTop = new System.Windows.Forms.Panel();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.toolStripBtnHome = new System.Windows.Forms.ToolStripButton();
			this.toolStripBtnNew = new System.Windows.Forms.ToolStripButton();
			this.toolStripBtnOpen = new System.Windows.Forms.ToolStripButton();
			this.toolStripBtnSave = new System.Windows.Forms.ToolStripButton();
			this.toolStripBtnSaveAs = new System.Windows.Forms.ToolStripButton();
			this.toolStripBtnOptions = new System.Windows.Forms.ToolStripButton();
			this.toolStripBtnEditMode = new System.Windows.Forms.ToolStripButton();
			this.toolStripBtnWriteReader = new System.Windows.Forms.ToolStripButton();
			this.toolStripBtnTestTemplates = new System.Windows.Forms.ToolStripButton();
			this.linkUpdate = new System.Windows.Forms.ToolStripLabel();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			((System.ComponentModel.ISupportInitialize)(this.splitContainerLevel1)).BeginInit();
			this.splitContainerLevel1.Panel1.SuspendLayout();
			this.splitContainerLevel1.Panel2.SuspendLayout();
			this.splitContainerLevel1.SuspendLayout();
			this.pTreeView.SuspendLayout();
			this.pTreeViewPicture.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureProduct)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerLevel2)).BeginInit();
			this.splitContainerLevel2.Panel1.SuspendLayout();
			this.splitContainerLevel2.Panel2.SuspendLayout();
			this.splitContainerLevel2.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			this.pTop.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainerLevel1
			// 
			resources.ApplyResources(this.splitContainerLevel1, "splitContainerLevel1");
			this.splitContainerLevel1.Name = "splitContainerLevel1";
			// 
			// splitContainerLevel1.Panel1
			// 
			resources.ApplyResources(this.splitContainerLevel1.Panel1, "splitContainerLevel1.Panel1");
			this.splitContainerLevel1.Panel1.Controls.Add(this.pTreeView);
			this.toolTip1.SetToolTip(this.splitContainerLevel1.Panel1, resources.GetString("splitContainerLevel1.Panel1.ToolTip"));
			// 
			// splitContainerLevel1.Panel2
			// 
			resources.ApplyResources(this.splitContainerLevel1.Panel2, "splitContainerLevel1.Panel2");
			this.splitContainerLevel1.Panel2.Controls.Add(this.splitContainerLevel2);
			this.toolTip1.SetToolTip(this.splitContainerLevel1.Panel2, resources.GetString("splitContainerLevel1.Panel2.ToolTip"));
			this.toolTip1.SetToolTip(this.splitContainerLevel1, resources.GetString("splitContainerLevel1.ToolTip"));
			// 
			// pTreeView
			// 
			resources.ApplyResources(this.pTreeView, "pTreeView");
			this.pTreeView.BackColor = System.Drawing.Color.White;
			this.pTreeView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pTreeView.Controls.Add(this.treeView);
			this.pTreeView.Controls.Add(this.pTreeViewPicture);
			this.pTreeView.Name = "pTreeView";
			this.toolTip1.SetToolTip(this.pTreeView, resources.GetString("pTreeView.ToolTip"));
			// 
			// treeView
			// 
			resources.ApplyResources(this.treeView, "treeView");
			this.treeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.treeView.HideSelection = false;
			this.treeView.ImageList = this.imageForTreeView;
			this.treeView.Name = "treeView";
			this.treeView.ShowNodeToolTips = true;
			this.treeView.ShowRootLines = false;
			this.toolTip1.SetToolTip(this.treeView, resources.GetString("treeView.ToolTip"));
			this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewAfterSelect);
			// 
			// imageForTreeView
			// 
			this.imageForTreeView.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageForTreeView.ImageStream")));
			this.imageForTreeView.TransparentColor = System.Drawing.Color.Transparent;
			this.imageForTreeView.Images.SetKeyName(0, "spacer-1x1.png");
			this.imageForTreeView.Images.SetKeyName(1, "circle-brown-16x16.png");
			this.imageForTreeView.Images.SetKeyName(2, "circle-white-16x16.png");
			this.imageForTreeView.Images.SetKeyName(3, "circle-grey-16x16.png");
			this.imageForTreeView.Images.SetKeyName(4, "sc-mono-16x16.png");
			this.imageForTreeView.Images.SetKeyName(5, "gear-16x16.png");
			this.imageForTreeView.Images.SetKeyName(6, "template-16x16.png");
			// 
			// pTreeViewPicture
			// 
			resources.ApplyResources(this.pTreeViewPicture, "pTreeViewPicture");
			this.pTreeViewPicture.Controls.Add(this.pictureProduct);
			this.pTreeViewPicture.Name = "pTreeViewPicture";
			this.toolTip1.SetToolTip(this.pTreeViewPicture, resources.GetString("pTreeViewPicture.ToolTip"));
			// 
			// pictureProduct
			// 
			resources.ApplyResources(this.pictureProduct, "pictureProduct");
			this.pictureProduct.Name = "pictureProduct";
			this.pictureProduct.TabStop = false;
			this.toolTip1.SetToolTip(this.pictureProduct, resources.GetString("pictureProduct.ToolTip"));
			this.pictureProduct.DoubleClick += new System.EventHandler(this.PictureProductDoubleClick);
			// 
			// splitContainerLevel2
			// 
			resources.ApplyResources(this.splitContainerLevel2, "splitContainerLevel2");
			this.splitContainerLevel2.Name = "splitContainerLevel2";
			// 
			// splitContainerLevel2.Panel1
			// 
			resources.ApplyResources(this.splitContainerLevel2.Panel1, "splitContainerLevel2.Panel1");
			this.splitContainerLevel2.Panel1.Controls.Add(this.pControl);
			this.toolTip1.SetToolTip(this.splitContainerLevel2.Panel1, resources.GetString("splitContainerLevel2.Panel1.ToolTip"));
			// 
			// splitContainerLevel2.Panel2
			// 
			resources.ApplyResources(this.splitContainerLevel2.Panel2, "splitContainerLevel2.Panel2");
			this.splitContainerLevel2.Panel2.Controls.Add(this.pData);
			this.toolTip1.SetToolTip(this.splitContainerLevel2.Panel2, resources.GetString("splitContainerLevel2.Panel2.ToolTip"));
			this.splitContainerLevel2.Panel2Collapsed = true;
			this.toolTip1.SetToolTip(this.splitContainerLevel2, resources.GetString("splitContainerLevel2.ToolTip"));
			// 
			// pControl
			// 
			resources.ApplyResources(this.pControl, "pControl");
			this.pControl.BackColor = System.Drawing.Color.White;
			this.pControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pControl.ForeColor = System.Drawing.Color.Black;
			this.pControl.Name = "pControl";
			this.toolTip1.SetToolTip(this.pControl, resources.GetString("pControl.ToolTip"));
			// 
			// pData
			// 
			resources.ApplyResources(this.pData, "pData");
			this.pData.Name = "pData";
			this.toolTip1.SetToolTip(this.pData, resources.GetString("pData.ToolTip"));
			// 
			// statusStrip1
			// 
			resources.ApplyResources(this.statusStrip1, "statusStrip1");
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
			this.statusStrip1.Name = "statusStrip1";
			this.toolTip1.SetToolTip(this.statusStrip1, resources.GetString("statusStrip1.ToolTip"));
			// 
			// toolStripStatusLabel1
			// 
			resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			// 
			// menuStrip1
			// 
			resources.ApplyResources(this.menuStrip1, "menuStrip1");
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.projectToolStripMenuItem,
            this.helpToolStripMenuItem});
			this.menuStrip1.Name = "menuStrip1";
			this.toolTip1.SetToolTip(this.menuStrip1, resources.GetString("menuStrip1.ToolTip"));
			this.menuStrip1.MenuActivate += new System.EventHandler(this.MenuStrip1MenuActivate);
			// 
			// fileToolStripMenuItem
			// 
			resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miNew,
            this.miOpen,
            this.welcomeToolStripMenuItem,
            this.miRecent,
            this.toolStripSeparator1,
            this.optionsToolStripMenuItem,
            this.toolStripMenuItem2,
            this.miSave,
            this.miSaveAs,
            this.toolStripMenuItem4,
            this.miExit});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			// 
			// miNew
			// 
			resources.ApplyResources(this.miNew, "miNew");
			this.miNew.Name = "miNew";
			this.miNew.Click += new System.EventHandler(this.miNewClick);
			// 
			// miOpen
			// 
			resources.ApplyResources(this.miOpen, "miOpen");
			this.miOpen.Name = "miOpen";
			this.miOpen.Click += new System.EventHandler(this.miOpenClick);
			// 
			// welcomeToolStripMenuItem
			// 
			resources.ApplyResources(this.welcomeToolStripMenuItem, "welcomeToolStripMenuItem");
			this.welcomeToolStripMenuItem.Name = "welcomeToolStripMenuItem";
			this.welcomeToolStripMenuItem.Click += new System.EventHandler(this.WelcomeToolStripMenuItemClick);
			// 
			// miRecent
			// 
			resources.ApplyResources(this.miRecent, "miRecent");
			this.miRecent.Name = "miRecent";
			// 
			// toolStripSeparator1
			// 
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			// 
			// optionsToolStripMenuItem
			// 
			resources.ApplyResources(this.optionsToolStripMenuItem, "optionsToolStripMenuItem");
			this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
			this.optionsToolStripMenuItem.Click += new System.EventHandler(this.OptionsToolStripMenuItemClick);
			// 
			// toolStripMenuItem2
			// 
			resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            // 
			// miSave
			// 
			resources.ApplyResources(this.miSave, "miSave");
			this.miSave.Name = "miSave";
			this.miSave.Click += new System.EventHandler(this.miSaveClick);
			// 
			// miSaveAs
			// 
			resources.ApplyResources(this.miSaveAs, "miSaveAs");
			this.miSaveAs.Name = "miSaveAs";
			this.miSaveAs.Click += new System.EventHandler(this.miSaveAsClick);
			// 
			// toolStripMenuItem4
			// 
			resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			// 
			// miExit
			// 
			resources.ApplyResources(this.miExit, "miExit");
			this.miExit.Name = "miExit";
			this.miExit.Click += new System.EventHandler(this.miExitClick);
			// 
			// projectToolStripMenuItem
			// 
			resources.ApplyResources(this.projectToolStripMenuItem, "projectToolStripMenuItem");
			this.projectToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miEdit,
            this.changeProductToolStripMenuItem,
            this.toolStripMenuItem1,
            this.miWriteReader,
            this.miReadReader,
            this.toolStripMenuItem3,
            this.miWriteCard,
            this.miReadCard,
            this.miEraseNortaVex,
            this.toolStripSeparator2,
            this.testTemplatesToolStripMenuItem});
			this.projectToolStripMenuItem.Name = "projectToolStripMenuItem";
			// 
			// miEdit
			// 
			resources.ApplyResources(this.miEdit, "miEdit");
			this.miEdit.CheckOnClick = true;
			this.miEdit.Name = "miEdit";
			this.miEdit.CheckedChanged += new System.EventHandler(this.MiEditCheckedChanged);
			// 
			// changeProductToolStripMenuItem
			// 
			resources.ApplyResources(this.changeProductToolStripMenuItem, "changeProductToolStripMenuItem");
			this.changeProductToolStripMenuItem.Name = "changeProductToolStripMenuItem";
			// 
			// toolStripMenuItem1
			// 
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			// 
			// miWriteReader
			// 
			resources.ApplyResources(this.miWriteReader, "miWriteReader");
			this.miWriteReader.Name = "miWriteReader";
			this.miWriteReader.Click += new System.EventHandler(this.MiWriteReaderClick);
			// 
			// miReadReader
			// 
			resources.ApplyResources(this.miReadReader, "miReadReader");
			this.miReadReader.Name = "miReadReader";
			// 
			// toolStripMenuItem3
			// 
			resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			// 
			// miWriteCard
			// 
			resources.ApplyResources(this.miWriteCard, "miWriteCard");
			this.miWriteCard.Name = "miWriteCard";
			this.miWriteCard.Click += new System.EventHandler(this.MiWriteCardClick);
			// 
			// miReadCard
			// 
			resources.ApplyResources(this.miReadCard, "miReadCard");
			this.miReadCard.Name = "miReadCard";
			this.miReadCard.Click += new System.EventHandler(this.MiReadCardClick);
			// 
			// miEraseNortaVex
			// 
			resources.ApplyResources(this.miEraseNortaVex, "miEraseNortaVex");
			this.miEraseNortaVex.Name = "miEraseNortaVex";
			this.miEraseNortaVex.Click += new System.EventHandler(this.MiEraseNortaVexClick);
			// 
			// toolStripSeparator2
			// 
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			// 
			// testTemplatesToolStripMenuItem
			// 
			resources.ApplyResources(this.testTemplatesToolStripMenuItem, "testTemplatesToolStripMenuItem");
			this.testTemplatesToolStripMenuItem.Name = "testTemplatesToolStripMenuItem";
			this.testTemplatesToolStripMenuItem.Click += new System.EventHandler(this.TestTemplatesToolStripMenuItemClick);
			// 
			// helpToolStripMenuItem
			// 
			resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ReaderDocumentationToolStripMenuItem,
            this.templatesDocumentationToolStripMenuItem,
            this.toolStripMenuItem6,
            this.changelogToolStripMenuItem,
            this.aboutToolStripMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			// 
			// ReaderDocumentationToolStripMenuItem
			// 
			resources.ApplyResources(this.ReaderDocumentationToolStripMenuItem, "ReaderDocumentationToolStripMenuItem");
			this.ReaderDocumentationToolStripMenuItem.Name = "ReaderDocumentationToolStripMenuItem";
			this.ReaderDocumentationToolStripMenuItem.Click += new System.EventHandler(this.ReaderDocumentationToolStripMenuItemClick);
			// 
			// templatesDocumentationToolStripMenuItem
			// 
			resources.ApplyResources(this.templatesDocumentationToolStripMenuItem, "templatesDocumentationToolStripMenuItem");
			this.templatesDocumentationToolStripMenuItem.Name = "templatesDocumentationToolStripMenuItem";
			this.templatesDocumentationToolStripMenuItem.Click += new System.EventHandler(this.TemplatesDocumentationToolStripMenuItemClick);
			// 
			// toolStripMenuItem6
			// 
			resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");
			this.toolStripMenuItem6.Name = "toolStripMenuItem6";
			// 
			// changelogToolStripMenuItem
			// 
			resources.ApplyResources(this.changelogToolStripMenuItem, "changelogToolStripMenuItem");
			this.changelogToolStripMenuItem.Name = "changelogToolStripMenuItem";
			this.changelogToolStripMenuItem.Click += new System.EventHandler(this.changelogToolStripMenuItem_Click);
			// 
			// aboutToolStripMenuItem
			// 
			resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			this.aboutToolStripMenuItem.Click += new System.EventHandler(this.AboutToolStripMenuItemClick);
			// 
			// pTop
			// 
			resources.ApplyResources(this.pTop, "pTop");
			this.pTop.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
			this.pTop.Controls.Add(this.toolStrip1);
			this.pTop.Name = "pTop";
			this.toolTip1.SetToolTip(this.pTop, resources.GetString("pTop.ToolTip"));
			// 
			// toolStrip1
			// 
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.BackColor = System.Drawing.SystemColors.Control;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripBtnHome,
            this.toolStripBtnNew,
            this.toolStripBtnOpen,
            this.toolStripBtnSave,
            this.toolStripBtnSaveAs,
            this.toolStripBtnOptions,
            this.toolStripBtnEditMode,
            this.toolStripBtnWriteReader,
            this.toolStripBtnTestTemplates,
            this.linkUpdate});
			this.toolStrip1.Name = "toolStrip1";
			this.toolTip1.SetToolTip(this.toolStrip1, resources.GetString("toolStrip1.ToolTip"));
			// 
			// toolStripBtnHome
			// 
			resources.ApplyResources(this.toolStripBtnHome, "toolStripBtnHome");
			this.toolStripBtnHome.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripBtnHome.Name = "toolStripBtnHome";
			this.toolStripBtnHome.Click += new System.EventHandler(this.ToolStripBtnHomeClick);
			// 
			// toolStripBtnNew
			// 
			resources.ApplyResources(this.toolStripBtnNew, "toolStripBtnNew");
			this.toolStripBtnNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripBtnNew.Name = "toolStripBtnNew";
			this.toolStripBtnNew.Click += new System.EventHandler(this.ToolStripBtnNewClick);
			// 
			// toolStripBtnOpen
			// 
			resources.ApplyResources(this.toolStripBtnOpen, "toolStripBtnOpen");
			this.toolStripBtnOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripBtnOpen.Name = "toolStripBtnOpen";
			this.toolStripBtnOpen.Click += new System.EventHandler(this.ToolStripBtnOpenClick);
			// 
			// toolStripBtnSave
			// 
			resources.ApplyResources(this.toolStripBtnSave, "toolStripBtnSave");
			this.toolStripBtnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripBtnSave.Name = "toolStripBtnSave";
			this.toolStripBtnSave.Click += new System.EventHandler(this.ToolStripBtnSaveClick);
			// 
			// toolStripBtnSaveAs
			// 
			resources.ApplyResources(this.toolStripBtnSaveAs, "toolStripBtnSaveAs");
			this.toolStripBtnSaveAs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripBtnSaveAs.Name = "toolStripBtnSaveAs";
			this.toolStripBtnSaveAs.Click += new System.EventHandler(this.ToolStripBtnSaveAsClick);
			// 
			// toolStripBtnOptions
			// 
			resources.ApplyResources(this.toolStripBtnOptions, "toolStripBtnOptions");
			this.toolStripBtnOptions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripBtnOptions.Name = "toolStripBtnOptions";
			this.toolStripBtnOptions.Click += new System.EventHandler(this.ToolStripBtnOptionsClick);
			// 
			// toolStripBtnEditMode
			// 
			resources.ApplyResources(this.toolStripBtnEditMode, "toolStripBtnEditMode");
			this.toolStripBtnEditMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripBtnEditMode.Name = "toolStripBtnEditMode";
			this.toolStripBtnEditMode.Click += new System.EventHandler(this.ToolStripBtnEditModeClick);
			// 
			// toolStripBtnWriteReader
			// 
			resources.ApplyResources(this.toolStripBtnWriteReader, "toolStripBtnWriteReader");
			this.toolStripBtnWriteReader.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripBtnWriteReader.Name = "toolStripBtnWriteReader";
			this.toolStripBtnWriteReader.Click += new System.EventHandler(this.MiWriteReaderClick);
			// 
			// toolStripBtnTestTemplates
			// 
			resources.ApplyResources(this.toolStripBtnTestTemplates, "toolStripBtnTestTemplates");
			this.toolStripBtnTestTemplates.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripBtnTestTemplates.Name = "toolStripBtnTestTemplates";
			this.toolStripBtnTestTemplates.Click += new System.EventHandler(this.ToolStripBtnTestTemplatesClick);
			// 
			// linkUpdate
			// 
			resources.ApplyResources(this.linkUpdate, "linkUpdate");
			this.linkUpdate.IsLink = true;
			this.linkUpdate.Name = "linkUpdate";
			this.linkUpdate.Click += new System.EventHandler(this.LinkUpdateClick);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.AutoUpgradeEnabled = false;
			this.openFileDialog1.DefaultExt = "multiconf";
			resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
			this.openFileDialog1.ShowReadOnly = true;
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.AutoUpgradeEnabled = false;
			this.saveFileDialog1.DefaultExt = "multiconf";
			resources.ApplyResources(this.saveFileDialog1, "saveFileDialog1");
			this.saveFileDialog1.SupportMultiDottedExtensions = true;
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "MutiConf-editmode.png");
			this.imageList1.Images.SetKeyName(1, "MutiConf-noeditmode.png");
			// 
			// MainForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.splitContainerLevel1);
			this.Controls.Add(this.pTop);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.menuStrip1);
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "MainForm";
			this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainFormFormClosing);
			this.Shown += new System.EventHandler(this.MainFormShown);
			this.splitContainerLevel1.Panel1.ResumeLayout(false);
			this.splitContainerLevel1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainerLevel1)).EndInit();
			this.splitContainerLevel1.ResumeLayout(false);
			this.pTreeView.ResumeLayout(false);
			this.pTreeViewPicture.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureProduct)).EndInit();
			this.splitContainerLevel2.Panel1.ResumeLayout(false);
			this.splitContainerLevel2.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainerLevel2)).EndInit();
			this.splitContainerLevel2.ResumeLayout(false);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.pTop.ResumeLayout(false);
			this.pTop.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ImageList imageForTreeView;
        private System.Windows.Forms.ToolStripMenuItem welcomeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem miEraseNortaVex;
        private System.Windows.Forms.PictureBox pictureProduct;
        private System.Windows.Forms.ToolStripMenuItem miReadCard;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem miReadReader;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.TreeView treeView;
        private System.Windows.Forms.SplitContainer splitContainerLevel1;
        private System.Windows.Forms.Panel pTop;
        private System.Windows.Forms.ToolStripMenuItem changeProductToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem miExit;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem miSaveAs;
        private System.Windows.Forms.ToolStripMenuItem miSave;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem miRecent;
        private System.Windows.Forms.ToolStripMenuItem miOpen;
        private System.Windows.Forms.ToolStripMenuItem miNew;
        private System.Windows.Forms.ToolStripMenuItem miWriteCard;
        private System.Windows.Forms.ToolStripMenuItem miWriteReader;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem miEdit;
        private System.Windows.Forms.ToolStripMenuItem projectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripMenuItem ReaderDocumentationToolStripMenuItem;
        private System.Windows.Forms.SplitContainer splitContainerLevel2;
        private System.Windows.Forms.Panel pControl;
        private System.Windows.Forms.Panel pData;
        private System.Windows.Forms.Panel pTreeView;
        private System.Windows.Forms.Panel pTreeViewPicture;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripMenuItem templatesDocumentationToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripBtnHome;
        private System.Windows.Forms.ToolStripButton toolStripBtnNew;
        private System.Windows.Forms.ToolStripButton toolStripBtnOpen;
        private System.Windows.Forms.ToolStripButton toolStripBtnSave;
        private System.Windows.Forms.ToolStripButton toolStripBtnSaveAs;
        private System.Windows.Forms.ToolStripButton toolStripBtnOptions;
        private System.Windows.Forms.ToolStripButton toolStripBtnEditMode;
        private System.Windows.Forms.ToolStripLabel linkUpdate;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ToolStripButton toolStripBtnTestTemplates;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem testTemplatesToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton toolStripBtnWriteReader;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem changelogToolStripMenuItem;
    }
}
