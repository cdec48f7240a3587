using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using BraleLor.Transforms;
using Xunit;

namespace BraleLor.Tests
{
    /// <summary>
    /// The property-grid editors, each driven the way a user works its dialog. They open real
    /// windows, so they need a display (xvfb-run).
    /// </summary>
    public class EditorTests
    {
        /// <summary>
        /// Plays the PropertyGrid's editor service: shows the editor's dialog modally and, once it
        /// is up, lets the test act on it as a user would.
        /// </summary>
        class EditorService : IServiceProvider, IWindowsFormsEditorService
        {
            readonly Action<Form> m_user;
            Exception m_error;

            public EditorService(Action<Form> user)
            {
                m_user = user;
            }

            public object GetService(Type serviceType)
            {
                return serviceType == typeof(IWindowsFormsEditorService) ? this : null;
            }

            public DialogResult ShowDialog(Form dialog)
            {
                dialog.Shown += delegate
                {
                    try { m_user(dialog); }
                    catch (Exception e) { m_error = e; dialog.DialogResult = DialogResult.Abort; }
                };
                DialogResult result = dialog.ShowDialog();
                if (m_error != null)
                    throw new Exception("The dialog failed", m_error);
                return result;
            }

            public void CloseDropDown() { }
            public void DropDownControl(Control control) { }
        }

        static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Clicks a button, which a user can only do while it is enabled.
        /// </summary>
        static void Click(Form form, string name)
        {
            Button button = Find<Button>(form, name);
            Assert.True(button.Enabled, name + " is disabled");
            button.PerformClick();
        }

        /// <summary>
        /// Clicks Add, then the named item of the menu it pops up; a timer does that inside the
        /// menu's own modal loop.
        /// </summary>
        static void Add(Form form, string transform)
        {
            ContextMenu menu = (ContextMenu)form.GetType()
                .GetField("contextMenuTransforms", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                timer.Stop();
                menu.MenuItems.Cast<MenuItem>().Single(item => item.Text == transform).PerformClick();
                // Mono's popup closes through its internal Hide, as it does on a clicked item.
                typeof(ContextMenu).GetMethod("Hide", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, null);
            };
            timer.Start();
            Click(form, "buttonAdd");
            timer.Dispose();
        }

        static TransformStack Stack()
        {
            TransformStack stack = new TransformStack();
            stack.Push(new Scale(2, 2, 2));
            stack.Push(new Translate(1, 2, 3));
            return stack;
        }

        /// <summary>
        /// Adds a Rotate and an XY shear, moves the shear down below the Rotate, removes the
        /// Translate, and leaves with the given button.
        /// </summary>
        static object EditStack(TransformStack stack, string closeButton)
        {
            return new TransformStackUIEditor().EditValue(null, new EditorService(form =>
            {
                ListBox list = Find<ListBox>(form, "listbox");
                PropertyGrid grid = Find<PropertyGrid>(form, "m_propertyGrid");
                Assert.Equal(new[] { "Translate", "Scale" }, list.Items.Cast<object>().Select(i => i.GetType().Name));

                Add(form, "&Rotate");
                Add(form, "Shear (XY)");
                // The new transform is selected and shown in the grid.
                Assert.Equal(0, list.SelectedIndex);
                Assert.IsType<XYShear>(grid.SelectedObject);
                Click(form, "buttonMoveDown");
                list.SelectedIndex = 2;
                Click(form, "buttonRemove");
                Assert.Equal(3, list.Items.Count);
                Click(form, closeButton);
            }), stack);
        }

        [Fact]
        public void TheTransformStackDialogEditsACopyKeptOnOk()
        {
            TransformStack stack = Stack();
            TransformStack edited = (TransformStack)EditStack(stack, "buttonOK");

            Assert.Equal(new[] { "Rotate", "XYShear", "Scale" }, edited.Cast<object>().Select(t => t.GetType().Name));
            Assert.Equal(2, stack.Count);
            Assert.IsType<Translate>(stack[0]);
        }

        [Fact]
        public void TheTransformStackDialogReturnsTheOriginalOnCancel()
        {
            TransformStack stack = Stack();
            Assert.Same(stack, EditStack(stack, "buttonCancel"));
            Assert.Equal(new[] { "Translate", "Scale" }, stack.Cast<object>().Select(t => t.GetType().Name));
        }

        [Fact]
        public void TheMatrixDialogReturnsTheTypedEntries()
        {
            Matrix4x4f matrix = new Matrix4x4f();
            matrix.ClearIdentity();
            Matrix4x4f edited = (Matrix4x4f)new MatrixUIEditor().EditValue(null, new EditorService(form =>
            {
                TextBox[] entries = form.Controls.OfType<TextBox>().ToArray();
                Assert.Equal(16, entries.Length);
                entries[3].Text = "5";
                entries[5].Text = "-2.5";
                ((Button)form.AcceptButton).PerformClick();
            }), matrix);

            Assert.NotSame(matrix, edited);
            Assert.Equal(5, edited[0, 3]);
            Assert.Equal(-2.5f, edited[1, 1]);
            Assert.Equal(1, edited[2, 2]);
            Assert.Equal(0, matrix[0, 3]);
        }

        [Fact]
        public void TheColourDialogReturnsTheChosenColour()
        {
            // A ColorDialog runs its own modal loop: a timer in that loop picks the colour and
            // clicks OK, as the user would.
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                timer.Stop();
                Form form = Application.OpenForms.Cast<Form>().Last();
                ColorDialog dialog = (ColorDialog)form.GetType()
                    .GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                dialog.Color = Color.FromArgb(255, 51, 0);
                form.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            };
            timer.Start();
            Color4f color = new Color4f(0, 0, 1);
            Color4f chosen = (Color4f)new ColorPropertyEditor().EditValue(null, new EditorService(null), color);
            timer.Dispose();

            Assert.NotSame(color, chosen);
            Assert.Equal(1, chosen.Red);
            Assert.Equal(0.2f, chosen.Green, 3);
            Assert.Equal(0, chosen.Blue);
        }
    }
}
