using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace BraleLor
{
	/// <summary>
	/// Property-grid editor for a Color4f: a ColorDialog preset to the colour.
	/// </summary>
	public class ColorPropertyEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		/// <summary>
		/// Returns a new Color4f of the chosen colour on OK and the original on Cancel. A
		/// ColorDialog is not a Form, so it shows itself rather than through the grid's
		/// IWindowsFormsEditorService.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			Color4f color = value as Color4f;
			if(color == null)
				return value;

			using(ColorDialog dialog = new ColorDialog())
			{
				// The dialog gets a copy, since reading SysColor clamps the colour it is read from.
				dialog.Color = ((Color4f)color.Clone()).SysColor;
				dialog.FullOpen = true;
				if(dialog.ShowDialog() == DialogResult.OK)
					return new Color4f(dialog.Color);
			}
			return value;
		}
	}
}
