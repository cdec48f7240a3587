using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using BraleLor.Forms;

namespace BraleLor.Transforms
{
	/// <summary>
	/// Property-grid editor for a TransformStack: opens TransformStackForm on a copy of the stack.
	/// </summary>
	public class TransformStackUIEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		/// <summary>
		/// The form edits the copy in place; OK returns the copy and Cancel the untouched original.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			TransformStack stack = value as TransformStack;
			if( service == null || stack == null )
				return value;

			TransformStack copy = (TransformStack)stack.Clone();
			using( TransformStackForm form = new TransformStackForm( copy ) )
			{
				if( service.ShowDialog( form ) == DialogResult.OK )
					return copy;
			}
			return value;
		}
	}
}
