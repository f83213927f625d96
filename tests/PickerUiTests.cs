/*
 * Exercises the drive-object picker on real WinForms controls: a DOSelectorControl is built around
 * a DOSelectorOPInterface, placed on a shown Form and operated as a user would, by choosing tree
 * nodes and list items by their text and clicking buttons found by name. The tests cover which
 * items enable OK, Cancel restoring the previous value, double-click confirmation, the
 * show-all-modules option, the Axis property's modal type editor and the titled picker dialog.
 * Each test builds its own SampleConfiguration and ActorDataProvider, and the tests that show a
 * control dispose its form at the end.
 */
using System;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DOSelectorExample;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.FrameApplication.ObjectPicker;
using Xunit;

namespace Siemens.Welrator.Tech.Base.DOSelector.Tests
{
    /// <summary>
    /// The picker control, its type editor and the picker dialog, on real WinForms (under Xvfb).
    /// </summary>
    public class PickerUiTests
    {
        private readonly SampleConfiguration m_Configuration = new SampleConfiguration();
        private readonly ActorDataProvider m_Provider;

        public PickerUiTests()
        {
            // Uses the same allowed telegram ids as the adapted objects that Host creates.
            m_Provider = new ActorDataProvider(m_Configuration, Host.AllowedTelegramIds, -1, -1, 0);
        }

        private static T Find<T>(Control control, string name) where T : Control
        {
            // The search is recursive, and Single throws when no control or more than one control
            // has the name, so a renamed or duplicated control fails the test at once.
            return (T)control.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Depth-first search that returns the first node with the exact text in pre-order, or null
        /// when there is none.
        /// </summary>
        private static TreeNode Node(TreeNodeCollection nodes, string text)
        {
            foreach (TreeNode node in nodes)
            {
                TreeNode found = node.Text == text ? node : Node(node.Nodes, text);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Chooses the tree node and the item of its list, as a user does.
        /// </summary>
        private static void Choose(Control picker, string treeNode, string item)
        {
            TreeView tree = Find<TreeView>(picker, "Tree");
            tree.SelectedNode = Node(tree.Nodes, treeNode);
            ListBox content = Find<ListBox>(picker, "Content");
            // The list is read only after the node is selected, so its items are the ones shown
            // for that node. A missing item text gives IndexOf -1, which clears the selection
            // instead of throwing.
            content.SelectedIndex = content.Items.Cast<object>().Select(x => x.ToString()).ToList().IndexOf(item);
        }

        private DOSelectorControl ShowControl(DOSelectorOPInterface picker)
        {
            DOSelectorControl control = new DOSelectorControl(picker);
            Form form = new Form();
            form.Controls.Add(control);
            form.Show();
            return control;
        }

        private DOSelectorOPInterface Picker(object selectedValue)
        {
            // Every picker gets a fresh context over the shared provider; selectedValue is the
            // value in place before picking, which Cancel must restore.
            return new DOSelectorOPInterface(new DOSelectorContext(m_Provider), selectedValue, m_Configuration.WorkingContext);
        }

        [Fact]
        public void OkIsEnabledOnlyForASelectableItemAndConfirmsIt()
        {
            DOSelectorOPInterface picker = Picker("");
            DOSelectorControl control = ShowControl(picker);
            int closed = 0;
            control.PickerClosed += (s, e) => closed++;

            // Drive_2 listed under the interface module cannot be confirmed, so OK stays disabled.
            // Drive_4 under its own node can.
            Choose(control, "IM 155-6 PN ST", "Drive_2");
            Assert.False(control.OkButtonEnabled);
            Choose(control, "Drive_4", "Drive_4");
            Assert.True(control.OkButtonEnabled);
            Find<Button>(control, "OkButton").PerformClick();

            Assert.True(control.OkClicked);
            // OK replaces the string value with a TelegramDrive wrapping the second drive
            // telegram.
            Assert.Same(m_Configuration.SecondDriveTelegram, Assert.IsType<TelegramDrive>(picker.SelectedValue).CoreObject);
            // PickerClosed must fire exactly once per close.
            Assert.Equal(1, closed);
            control.ParentForm.Dispose();
        }

        [Fact]
        public void CancelPutsThePreviousSelectionBack()
        {
            DOSelectorOPInterface picker = Picker("previous");
            DOSelectorControl control = ShowControl(picker);
            int closed = 0;
            control.PickerClosed += (s, e) => closed++;

            Choose(control, "Drive_4", "Drive_4");
            Find<Button>(control, "CancelButton").PerformClick();

            Assert.False(control.OkClicked);
            // Drive_4 was chosen before Cancel, yet the value passed in at creation comes back
            // unchanged.
            Assert.Equal("previous", picker.SelectedValue);
            Assert.Equal(1, closed);
            control.ParentForm.Dispose();
        }

        [Fact]
        public void DoubleClickOnASelectableItemConfirmsIt()
        {
            DOSelectorOPInterface picker = Picker("");
            DOSelectorControl control = ShowControl(picker);
            ListBox content = Find<ListBox>(control, "Content");
            // OnDoubleClick is protected, so reflection is used to raise the list's DoubleClick
            // without real mouse input.
            MethodInfo doubleClick = typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance);

            Choose(control, "IM 155-6 PN ST", "Drive_2");
            doubleClick.Invoke(content, new object[] { EventArgs.Empty });
            // A double click on an item that cannot be confirmed is ignored.
            Assert.False(control.OkClicked);

            // The item "Drive_1 telegrams" stands for the telegram 105 module, as the assertion
            // below shows.
            Choose(control, "Drive_1", "Drive_1 telegrams");
            doubleClick.Invoke(content, new object[] { EventArgs.Empty });

            Assert.True(control.OkClicked);
            Assert.Same(m_Configuration.StartDriveTelegram105, ((TelegramDrive)picker.SelectedValue).CoreObject);
            control.ParentForm.Dispose();
        }

        [Fact]
        public void ShowAllModulesFollowsTheCheckableOption()
        {
            DOSelectorControl control = ShowControl(Picker(""));

            // Checks the single CheckBox inside the Options control; Single fails if that control
            // holds more or fewer.
            control.Controls.Find("Options", true).Single().Controls.OfType<CheckBox>().Single().Checked = true;

            Assert.True(control.ShowAllModules);
            // Drive_2 appears as a tree node of its own only after all modules are shown.
            Assert.NotNull(Node(Find<TreeView>(control, "Tree").Nodes, "Drive_2"));
            control.ParentForm.Dispose();
        }

        [Theory]
        [InlineData("OkButton", "IM 155-6 PN ST.Drive_4")]
        [InlineData("CancelButton", "")]
        public void AxisEditorSetsTheAxisOnlyWhenThePickIsConfirmed(string button, string axis)
        {
            MasterAdapter adapter = new MasterAdapter(m_Provider);
            IPropertyAdapter axisAdapter = adapter["Axis"];
            UITypeEditor editor = (UITypeEditor)axisAdapter.TypeEditor;
            Assert.Equal(UITypeEditorEditStyle.Modal, editor.GetEditStyle(null));
            IPromptTextServiceProvider prompt = (IPromptTextServiceProvider)((IServiceProvider)axisAdapter).GetService(typeof(IPromptTextServiceProvider));
            // The prompt service comes from the adapter acting as IServiceProvider, and an empty
            // value counts as prompt text.
            Assert.True(prompt.IsPromptText(null));
            Assert.Equal("< Select device and drive axis >", prompt.GetPromptText(null, null).ToString());
            // The user's actions run only after the editor's form is shown, because ShowDialog
            // blocks until the form closes.
            EditorService service = new EditorService(form =>
            {
                Choose(form, "Drive_4", "Drive_4");
                Find<Button>(form, button).PerformClick();
            });

            // Returns only after the simulated click has closed the editor's modal form.
            editor.EditValue(new PETypeDescriptorContext(null, axisAdapter), service, axisAdapter.PropertyValue);

            Assert.Equal(axis, Host.AsString(axisAdapter));
            Assert.Equal(axis == "" ? "" : "260", Host.AsString(adapter["Input"]));
            Assert.True(service.Closed);
            Assert.Equal(button == "OkButton", ((DOSelectorUITypeEditor)editor).OkClicked);
        }

        [Fact]
        public void PickerDialogIsTitledAndReturnsTheSelection()
        {
            OriginalPickerDialog dialog = new OriginalPickerDialog();
            dialog.PickerContext = (ObjectPickerContext)DOSelectorContextFactory.CreateContext(DOSelectorTypes.TM, m_Provider);
            dialog.WorkingContext = m_Configuration.WorkingContext;
            string title = null;
            ObjectPickerDialog shownDialog = null;
            // dialog.ShowDialog blocks the test, so a 50 ms timer, ticking inside the modal
            // message loop, waits for the ObjectPickerDialog to open. It stops itself before
            // acting, so the choice and the click happen only once.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                ObjectPickerDialog shown = Application.OpenForms.OfType<ObjectPickerDialog>().FirstOrDefault();
                if (shown == null) return;
                timer.Stop();
                title = shown.Text;
                shownDialog = shown;
                Choose(shown, "TM PosInput 2_1", "Channel 1");
                ((Button)shown.AcceptButton).PerformClick();
            };
            timer.Start();

            DialogResult result = dialog.ShowDialog();

            Assert.Equal(DialogResult.OK, result);
            Assert.Equal("Select drive object", title);
            // Choosing "Channel 1" yields a TelegramDrive whose Channel is 1.
            Assert.Equal(1u, Assert.IsType<TelegramDrive>(dialog.Selection).Channel);
            // The inner dialog is disposed once the outer dialog returns.
            Assert.True(shownDialog.IsDisposed);
        }

        /// <summary>
        /// The host's editor service: shows the editor's form and, once shown, acts in it as the user.
        /// </summary>
        private class EditorService : IWindowsFormsEditorService, IServiceProvider
        {
            private readonly Action<Form> m_User;

            internal EditorService(Action<Form> user) { m_User = user; }

            internal bool Closed { get; private set; }

            /// <summary>
            /// Answers only for IWindowsFormsEditorService and returns null for any other service
            /// type.
            /// </summary>
            public object GetService(Type serviceType) { return serviceType == typeof(IWindowsFormsEditorService) ? this : null; }

            public DialogResult ShowDialog(Form dialog)
            {
                // Both handlers are attached before ShowDialog, since that call returns only after
                // the form has closed.
                dialog.Shown += (s, e) => m_User(dialog);
                dialog.FormClosed += (s, e) => Closed = true;
                return dialog.ShowDialog();
            }

            /// <summary>
            /// The editor's style is modal, so the drop-down members are never needed and do
            /// nothing.
            /// </summary>
            public void CloseDropDown() { }

            public void DropDownControl(Control control) { }
        }
    }
}
