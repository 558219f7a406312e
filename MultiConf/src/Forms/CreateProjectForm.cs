/*
 * Lets the user pick a product for a new project from a category tree and a list of products.
 * MainConfiguration fills the tree, loads a category's products into the list and maps a list item
 * to its product ID. The OK button is enabled only while the selected item yields an ID. Accepting
 * stores it in ProductID and closes the dialog with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using MultiConf.Classes;
using VeldaNix.LibCs;

namespace MultiConf.Forms
{
	/// <summary>
	/// Product picker for a new project: the product tree of the products file on the left, the
	/// products of the selected category on the right. OK gives the chosen ProductID; a disabled
	/// product can't be chosen.
	/// </summary>
	public class CreateProjectForm : Form
	{
		/// <summary>
		/// Provides the tree, the product lists and the item-to-ID lookup for the whole life of the
		/// form.
		/// </summary>
		readonly MainConfiguration mainConfiguration;
		TreeView tvCategories = new TreeView();
		ListView lvProducts = new ListView();
		Button btnOK = new Button();
		Button btnCancel = new Button();

		/// <summary>
		/// Null until the dialog is accepted.
		/// </summary>
		public string ProductID { get; private set; }

		public CreateProjectForm(MainConfiguration mainConfiguration)
		{
			this.mainConfiguration = mainConfiguration;

			Text = T._("New project: choose the product");
			ClientSize = new Size(640, 400);
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			ShowInTaskbar = false;

			tvCategories.SetBounds(12, 12, 200, 340);
			tvCategories.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			tvCategories.HideSelection = false;
			// Each category change reloads the list and rechecks OK, because the previous
			// selection is gone.
			tvCategories.AfterSelect += (s, e) => { mainConfiguration.LoadProductView(e.Node, ref lvProducts); UpdateState(); };

			lvProducts.SetBounds(220, 12, 408, 340);
			lvProducts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lvProducts.View = View.LargeIcon;
			lvProducts.MultiSelect = false;
			lvProducts.HideSelection = false;
			lvProducts.LargeImageList = new ImageList();
			lvProducts.LargeImageList.ImageSize = new Size(48, 48);
			lvProducts.LargeImageList.ColorDepth = ColorDepth.Depth32Bit;
			lvProducts.SelectedIndexChanged += (s, e) => UpdateState();
			// A double click accepts only when OK would; a disabled product can't be picked this
			// way.
			lvProducts.DoubleClick += (s, e) => { if (btnOK.Enabled) BtnOKClick(s, e); };

			btnOK.Text = T._("Create");
			// btnOK has no DialogResult, so clicking it closes the form only through BtnOKClick.
			btnOK.SetBounds(472, 362, 75, 26);
			btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnOK.Click += BtnOKClick;
			btnCancel.Text = T._("Cancel");
			btnCancel.SetBounds(553, 362, 75, 26);
			btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnCancel.DialogResult = DialogResult.Cancel;

			Controls.AddRange(new Control[] { tvCategories, lvProducts, btnOK, btnCancel });
			AcceptButton = btnOK;
			CancelButton = btnCancel;

			// The first category is loaded here so that the list is filled when the dialog opens.
			mainConfiguration.LoadProductTree(ref tvCategories);
			if (tvCategories.Nodes.Count > 0)
			{
				tvCategories.SelectedNode = tvCategories.Nodes[0];
				mainConfiguration.LoadProductView(tvCategories.Nodes[0], ref lvProducts);
			}
			UpdateState();
		}

		string SelectedProductID()
		{
			// Null when nothing is selected; otherwise SelectProductID decides, and it can also
			// give null.
			if (lvProducts.SelectedItems.Count == 0)
				return null;
			return mainConfiguration.SelectProductID(lvProducts.SelectedItems[0]);
		}

		void UpdateState()
		{
			btnOK.Enabled = SelectedProductID() != null;
		}

		void BtnOKClick(object sender, EventArgs e)
		{
			ProductID = SelectedProductID();
			// Checked again because Enter or a double click can reach this handler; the dialog
			// then stays open.
			if (ProductID == null)
				return;
			DialogResult = DialogResult.OK;
		}
	}
}
