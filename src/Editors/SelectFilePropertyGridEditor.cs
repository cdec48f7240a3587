using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;

namespace BraleLor.Editors
{
    /// <summary>
    /// Property-grid editor for a file path: an OpenFileDialog at the current file.
    /// </summary>
    public class SelectFilePropertyGridEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Returns the chosen path on OK and the original on Cancel. An OpenFileDialog is not a
        /// Form, so it shows itself rather than through the grid's IWindowsFormsEditorService.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            string filename = value as string;
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                if (filename != null && filename.Length > 0)
                {
                    dialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(filename));
                    dialog.FileName = Path.GetFileName(filename);
                }
                if (dialog.ShowDialog() == DialogResult.OK)
                    return dialog.FileName;
            }
            return value;
        }
    }
}
