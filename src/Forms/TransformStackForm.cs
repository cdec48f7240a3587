/*
 * Dialog that edits a TransformStack in place. The list box holds the same transform objects as
 * the stack, so a row index and a stack index name the same transform. The remove and move
 * handlers change both at one index, and the add handlers push onto the stack and insert at row 0,
 * the row labelled top of stack. Selecting a row shows its transform in the property grid, which
 * edits the object directly, and sets which of Remove, Move Up and Move Down are enabled. The form
 * keeps no copy of the original stack, and OK and Cancel only set the dialog result.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using BraleLor.Transforms;

namespace BraleLor.Forms
{
	internal class TransformStackForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonMoveUp;
		private System.Windows.Forms.Button buttonMoveDown;
		private System.Windows.Forms.Button buttonCancel;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.PropertyGrid m_propertyGrid;
        private System.Windows.Forms.ListBox listbox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.MenuItem menuItemTranslate;
        private System.Windows.Forms.MenuItem menuItemScale;
        private System.Windows.Forms.MenuItem menuItemRotate;
		private System.Windows.Forms.MenuItem menuItemCustom;
		private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.ContextMenu contextMenuTransforms;
        /// <summary>
        /// Supplied by the caller and changed directly by every add, remove and move handler; the
        /// form never replaces or copies it.
        /// </summary>
        private TransformStack m_transformStack;

        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.MenuItem menuItemShearXY;
        private System.Windows.Forms.MenuItem menuItemShearXZ;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem menuItemShearYZ;
		/// <summary>
		/// Where the Add menu opens, in the Add button's own coordinates: 64 pixels below its
		/// top-left corner.
		/// </summary>
		private System.Drawing.Point contextMenuPt = new Point(0, 64);

		/// <summary>
		/// Creates the dialog for the given stack, which it edits in place.
		/// </summary>
		public TransformStackForm(TransformStack TransformStack)
		{
			InitializeComponent();
			m_transformStack = TransformStack;
			RefreshListBox();
		}

		/// <summary>
		/// Mono's auto-scaling scales the property grid's inner view a second time, past the grid's
		/// right edge, which hides its "..." and drop-down buttons; a resize lays the view out again.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			this.m_propertyGrid.Width += 1;
			this.m_propertyGrid.Width -= 1;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TransformStackForm));
            this.m_propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.listbox = new System.Windows.Forms.ListBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonMoveUp = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.buttonMoveDown = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.contextMenuTransforms = new System.Windows.Forms.ContextMenu();
            this.menuItemTranslate = new System.Windows.Forms.MenuItem();
            this.menuItemScale = new System.Windows.Forms.MenuItem();
            this.menuItemRotate = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItemCustom = new System.Windows.Forms.MenuItem();
            this.menuItemShearXY = new System.Windows.Forms.MenuItem();
            this.menuItemShearXZ = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItemShearYZ = new System.Windows.Forms.MenuItem();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_propertyGrid
            // 
            this.m_propertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_propertyGrid.CommandsVisibleIfAvailable = true;
            this.m_propertyGrid.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.m_propertyGrid.LargeButtons = false;
            this.m_propertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.m_propertyGrid.Location = new System.Drawing.Point(240, 16);
            this.m_propertyGrid.Name = "m_propertyGrid";
            this.m_propertyGrid.Size = new System.Drawing.Size(184, 232);
            this.m_propertyGrid.TabIndex = 0;
            this.m_propertyGrid.Text = "propertyGrid1";
            this.m_propertyGrid.ViewBackColor = System.Drawing.SystemColors.Window;
            this.m_propertyGrid.ViewForeColor = System.Drawing.SystemColors.WindowText;
            this.m_propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.OnTransformDataChanged);
            // 
            // listbox
            // 
            this.listbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.listbox.Location = new System.Drawing.Point(8, 32);
            this.listbox.Name = "listbox";
            this.listbox.Size = new System.Drawing.Size(160, 186);
            this.listbox.TabIndex = 1;
            this.listbox.SelectedIndexChanged += new System.EventHandler(this.OnTransformSelected);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(8, 272);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "&OK";
            // 
            // buttonMoveUp
            // 
            this.buttonMoveUp.Enabled = false;
            this.buttonMoveUp.ImageIndex = 0;
            this.buttonMoveUp.ImageList = this.imageList1;
            this.buttonMoveUp.Location = new System.Drawing.Point(176, 32);
            this.buttonMoveUp.Name = "buttonMoveUp";
            this.buttonMoveUp.Size = new System.Drawing.Size(24, 23);
            this.buttonMoveUp.TabIndex = 3;
            this.buttonMoveUp.Click += new System.EventHandler(this.buttonMoveUp_Click);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.White;
            // 
            // buttonMoveDown
            // 
            this.buttonMoveDown.Enabled = false;
            this.buttonMoveDown.ImageIndex = 1;
            this.buttonMoveDown.ImageList = this.imageList1;
            this.buttonMoveDown.Location = new System.Drawing.Point(176, 56);
            this.buttonMoveDown.Name = "buttonMoveDown";
            this.buttonMoveDown.Size = new System.Drawing.Size(24, 23);
            this.buttonMoveDown.TabIndex = 4;
            this.buttonMoveDown.Click += new System.EventHandler(this.buttonMoveDown_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(88, 272);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "&Cancel";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.buttonRemove);
            this.groupBox1.Controls.Add(this.buttonAdd);
            this.groupBox1.Controls.Add(this.m_propertyGrid);
            this.groupBox1.Controls.Add(this.buttonMoveDown);
            this.groupBox1.Controls.Add(this.buttonMoveUp);
            this.groupBox1.Controls.Add(this.listbox);
            this.groupBox1.Location = new System.Drawing.Point(8, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(432, 256);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 16);
            this.label1.TabIndex = 7;
            this.label1.Text = "Top of stack";
            // 
            // buttonRemove
            // 
            this.buttonRemove.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buttonRemove.Location = new System.Drawing.Point(96, 225);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.TabIndex = 6;
            this.buttonRemove.Text = "&Remove";
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // buttonAdd
            // 
            this.buttonAdd.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.buttonAdd.Location = new System.Drawing.Point(8, 225);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.TabIndex = 5;
            this.buttonAdd.Text = "&Add";
            this.buttonAdd.Click += new System.EventHandler(this.OnAddTransform);
            // 
            // contextMenuTransforms
            // 
            this.contextMenuTransforms.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemTranslate,
            this.menuItemScale,
            this.menuItemRotate,
            this.menuItem4,
            this.menuItemShearXY,
            this.menuItemShearXZ,
            this.menuItemShearYZ,
            this.menuItem5,
            this.menuItemCustom});
            // 
            // menuItemTranslate
            // 
            this.menuItemTranslate.Index = 0;
            this.menuItemTranslate.Text = "&Translate";
            this.menuItemTranslate.Click += new System.EventHandler(this.menuItemTranslate_Click);
            // 
            // menuItemScale
            // 
            this.menuItemScale.Index = 1;
            this.menuItemScale.Text = "&Scale";
            this.menuItemScale.Click += new System.EventHandler(this.menuItemScale_Click);
            // 
            // menuItemRotate
            // 
            this.menuItemRotate.Index = 2;
            this.menuItemRotate.Text = "&Rotate";
            this.menuItemRotate.Click += new System.EventHandler(this.menuItemRotate_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 7;
            this.menuItem5.Text = "-";
            // 
            // menuItemCustom
            // 
            this.menuItemCustom.Index = 8;
            this.menuItemCustom.Text = "&Custom Transform";
            this.menuItemCustom.Click += new System.EventHandler(this.menuItemCustom_Click);
            // 
            // menuItemShearXY
            // 
            this.menuItemShearXY.Index = 4;
            this.menuItemShearXY.Text = "Shear (XY)";
            this.menuItemShearXY.Click += new System.EventHandler(this.menuItemShearXY_Click);
            // 
            // menuItemShearXZ
            // 
            this.menuItemShearXZ.Index = 5;
            this.menuItemShearXZ.Text = "Shear (XZ)";
            this.menuItemShearXZ.Click += new System.EventHandler(this.menuItemShearXZ_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 3;
            this.menuItem4.Text = "-";
            // 
            // menuItemShearYZ
            // 
            this.menuItemShearYZ.Index = 6;
            this.menuItemShearYZ.Text = "Shear (YZ)";
            this.menuItemShearYZ.Click += new System.EventHandler(this.menuItemShearYZ_Click);
            // 
            // TransformStackForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(448, 302);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TransformStackForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Transformation Stack Editor";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		/// <summary>
		/// Fills the list in the stack's enumeration order, which has to match its indexer order
		/// for the index-based handlers to stay aligned; only the constructor calls it.
		/// </summary>
		void RefreshListBox()
		{
			this.listbox.Items.Clear();

			foreach(BraleLor.Transforms.Transform xform in m_transformStack)
			{
				this.listbox.Items.Add(xform);
			}
		}
			
		/// <summary>
		/// Runs on every selection change, including the ones the add and move handlers cause by
		/// setting SelectedIndex. With three rows, row 0 enables only Move Down, row 2 only Move Up
		/// and row 1 both; no selection clears the grid and disables all three.
		/// </summary>
		void OnTransformSelected(object sender, System.EventArgs e)
		{
			m_propertyGrid.SelectedObject = this.listbox.SelectedItem;
			if (this.listbox.SelectedItem == null)
			{
				this.buttonRemove.Enabled = false;
				this.buttonMoveDown.Enabled = false;
				this.buttonMoveUp.Enabled = false;
				return;
			}
			this.buttonRemove.Enabled = true;
			int selection = this.listbox.SelectedIndex;
			int numItems = this.listbox.Items.Count;
			this.buttonMoveUp.Enabled = selection > 0;
			this.buttonMoveDown.Enabled = selection < (numItems-1);
		}

        private void OnAddTransform(object sender, System.EventArgs e)
        {
            // With row 0 selected, inserting the new transform above it keeps index 0 selected
            // under Mono, so the handler's SelectedIndex = 0 would not count as a change and the
            // grid would keep the old transform. Clearing the selection first makes it one.
            this.listbox.SelectedIndex = -1;
            this.contextMenuTransforms.Show(this.buttonAdd, contextMenuPt);
        }

		/// <summary>
		/// The new transform is pushed and shown at row 0, and the other add handlers follow the
		/// same pattern. Setting SelectedIndex to 0 fires OnTransformSelected, which loads the new
		/// object into the grid.
		/// </summary>
		private void menuItemTranslate_Click(object sender, System.EventArgs e)
		{
			Translate xform = new Translate();
			this.m_transformStack.Push(xform);
			this.listbox.Items.Insert(0, xform);
			this.listbox.SelectedIndex = 0;
		}

		private void menuItemScale_Click(object sender, System.EventArgs e)
		{
			Scale xform = new Scale();
			this.m_transformStack.Push(xform);
			this.listbox.Items.Insert(0, xform);
			this.listbox.SelectedIndex = 0;
		}

		private void menuItemRotate_Click(object sender, System.EventArgs e)
		{
			Rotate xform = new Rotate();
			this.m_transformStack.Push(xform);
			this.listbox.Items.Insert(0, xform);
			this.listbox.SelectedIndex = 0;
		}

		private void menuItemCustom_Click(object sender, System.EventArgs e)
		{
			Transform xform = new Transform();
			this.m_transformStack.Push(xform);
			this.listbox.Items.Insert(0, xform);
			this.listbox.SelectedIndex = 0;
		}

		private void buttonRemove_Click(object sender, System.EventArgs e)
		{
			if (this.listbox.SelectedIndex >= 0)
			{
				// Both removals use the index read before the list changes, so the stack and the
				// list lose the same entry.
				this.m_transformStack.RemoveAt(this.listbox.SelectedIndex);
				this.listbox.Items.RemoveAt(this.listbox.SelectedIndex);
			}
		}

		private void buttonMoveUp_Click(object sender, System.EventArgs e)
		{
			int selection = this.listbox.SelectedIndex;
			if (selection > 0)
			{
				// The transform swaps places with the one above it in both the stack and the list.
				// With row 2 selected it ends at index 1, and reselecting index 1 updates the
				// buttons through OnTransformSelected.
				Transform xform = (Transform)this.m_transformStack[selection];
				this.m_transformStack.RemoveAt(selection);
				this.m_transformStack.Insert(selection-1, xform);

				object item = this.listbox.Items[selection];
				this.listbox.Items.RemoveAt(selection);
				this.listbox.Items.Insert(selection-1, item);

				this.listbox.SelectedIndex = selection-1;
			}
		}

		private void buttonMoveDown_Click(object sender, System.EventArgs e)
		{
			int selection = this.listbox.SelectedIndex;
			// OnTransformSelected enables Move Down only when a row lies below the selection. With
			// row 1 selected, the transform moves to index 2 in both the stack and the list.
			if (selection < this.listbox.Items.Count)
			{
				Transform xform = (Transform)this.m_transformStack[selection];
				this.m_transformStack.RemoveAt(selection);
				this.m_transformStack.Insert(selection+1, xform);

				object item = this.listbox.Items[selection];
				this.listbox.Items.RemoveAt(selection);
				this.listbox.Items.Insert(selection+1, item);

				this.listbox.SelectedIndex = selection+1;
			}
		}

		private void OnTransformDataChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
		{
			int selection = this.listbox.SelectedIndex;
			// The grid has already changed the object itself; assigning it back to its row makes
			// the list box redraw that row's text.
			this.listbox.Items[selection] = this.m_propertyGrid.SelectedObject;
		}

		private void menuItemShearXY_Click(object sender, System.EventArgs e)
		{
			XYShear xform = new XYShear();
			this.m_transformStack.Push(xform);
			this.listbox.Items.Insert(0, xform);
			this.listbox.SelectedIndex = 0;
		}

		private void menuItemShearXZ_Click(object sender, System.EventArgs e)
		{
			XZShear xform = new XZShear();
			this.m_transformStack.Push(xform);
			this.listbox.Items.Insert(0, xform);
			this.listbox.SelectedIndex = 0;
		}

		private void menuItemShearYZ_Click(object sender, System.EventArgs e)
		{
			YZShear xform = new YZShear();
			this.m_transformStack.Push(xform);
			this.listbox.Items.Insert(0, xform);
			this.listbox.SelectedIndex = 0;
		}

	}
}
