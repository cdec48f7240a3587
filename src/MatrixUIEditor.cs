using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace BraleLor
{
	/// <summary>
	/// Property-grid editor for a Matrix4x4f: a dialog with its 16 entries in 4 rows of 4.
	/// </summary>
	public class MatrixUIEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		/// <summary>
		/// Returns a new matrix of the typed entries on OK and the original on Cancel. An entry that
		/// is not a number keeps its old value.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			Matrix4x4f matrix = value as Matrix4x4f;
			if(service == null || matrix == null)
				return value;

			using(Form form = new Form())
			{
				TextBox[,] entries = new TextBox[4,4];
				for(int i = 0;i < 4;i ++)
				{
					for(int j = 0;j < 4;j ++)
					{
						entries[i,j] = new TextBox();
						entries[i,j].Text = matrix[i,j].ToString();
						entries[i,j].SetBounds(8 + j * 64,8 + i * 24,56,20);
						form.Controls.Add(entries[i,j]);
					}
				}
				Button buttonOK = new Button();
				buttonOK.Text = "&OK";
				buttonOK.DialogResult = DialogResult.OK;
				buttonOK.SetBounds(8,112,75,23);
				Button buttonCancel = new Button();
				buttonCancel.Text = "&Cancel";
				buttonCancel.DialogResult = DialogResult.Cancel;
				buttonCancel.SetBounds(88,112,75,23);
				form.Controls.Add(buttonOK);
				form.Controls.Add(buttonCancel);
				form.AcceptButton = buttonOK;
				form.CancelButton = buttonCancel;
				form.ClientSize = new System.Drawing.Size(264,144);
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.MaximizeBox = form.MinimizeBox = form.ShowInTaskbar = false;
				form.Text = "Matrix Editor";

				if(service.ShowDialog(form) != DialogResult.OK)
					return value;

				Matrix4x4f result = new Matrix4x4f();
				for(int i = 0;i < 4;i ++)
				{
					for(int j = 0;j < 4;j ++)
					{
						float entry;
						result[i,j] = float.TryParse(entries[i,j].Text,out entry) ? entry : matrix[i,j];
					}
				}
				return result;
			}
		}
	}
}
