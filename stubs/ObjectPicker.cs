// Stand-in for the engineering system's framework (object picker, UI controls), not the real product:
// plain WinForms pieces that show a picker context's roots and children through the generic browser.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Siemens.Automation.Basics;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.CommonServices;

namespace Siemens.Automation.FrameApplication
{
    public class BrowsingContext
    {
        private readonly string[] m_ViewScopes;

        public BrowsingContext(string genericBrowserId, string[] viewScopes)
        {
            GenericBrowserId = genericBrowserId;
            m_ViewScopes = viewScopes;
        }

        public string GenericBrowserId { get; }

        public string[] GetGenericBrowserViewScopes() { return m_ViewScopes; }
    }
}

namespace Siemens.Automation.FrameApplication.ObjectPicker
{
    public interface IObjectPickerNewOption { }

    public interface IObjectPickerContext : IServiceProvider
    {
        IBrowsableCollection RootObjectCollection { get; }
        BrowsingContext TreeBrowsingContext { get; }
        string[] GetGenericBrowserListViewScopes();
        StringDictionary NamedFilterValues { get; }
        IObjectPickerNewOption NewOptions { get; }
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool checkedState) { CheckedState = checkedState; }

        public bool CheckedState { get; }
    }

    public delegate void CheckedChangedCallBack(object caller, CheckedChangedEventArgs args);

    public interface ICheckableOption
    {
        CheckedChangedCallBack CheckedChangedCallBack { get; }
        bool InitiallyChecked { get; }
        MultiLanguageString MultiLanguageText { get; }
        bool Visible { get; }
    }

    public interface ICheckableOptionsService
    {
        ICheckableOption[] GetCheckableOptions();
    }

    public interface ISelectableChecker
    {
        bool IsSelectable(object selectedObject);
    }

    public enum ObjectPickerContextProperties
    {
        RootObjects,
        Scopes,
        NamedFilterValues,
    }

    public class ObjectPickerContextChangedEventArgs : EventArgs
    {
        public ObjectPickerContextChangedEventArgs(ObjectPickerContextProperties property) { Property = property; }

        public ObjectPickerContextProperties Property { get; }
    }

    public interface INotifyOPContextChanged
    {
        event EventHandler<ObjectPickerContextChangedEventArgs> ContextChanged;
    }

    public abstract class ObjectPickerContext : IObjectPickerContext, ICheckableOptionsService, INotifyOPContextChanged
    {
        private string[] m_ListViewScopes = new string[0];

        public IBrowsableCollection RootObjectCollection { get; protected set; }

        public BrowsingContext TreeBrowsingContext { get; protected set; }

        public virtual StringDictionary NamedFilterValues { get { return new StringDictionary(); } }

        public virtual IObjectPickerNewOption NewOptions { get { return null; } }

        public event EventHandler<ObjectPickerContextChangedEventArgs> ContextChanged;

        public string[] GetGenericBrowserListViewScopes() { return m_ListViewScopes; }

        protected void SetGenericBrowserListViewScopes(string[] viewScopes) { m_ListViewScopes = viewScopes; }

        public ICheckableOption[] GetCheckableOptions() { return OnGetCheckableOptions(); }

        protected virtual ICheckableOption[] OnGetCheckableOptions() { return new ICheckableOption[0]; }

        protected void RaisePropertyChangedEvent(ObjectPickerContextProperties property)
        {
            ContextChanged?.Invoke(this, new ObjectPickerContextChangedEventArgs(property));
        }

        public virtual object GetService(Type serviceType) { return null; }
    }

    public interface IObjectPicker
    {
        string[] GetGenericBrowserContentViewScopes();
        IObjectPickerContext ObjectPickerContext { get; }
        object SelectedValue { get; set; }
        string TreeGenericBrowserId { get; }
        string[] GetGenericBrowserTreeViewScopes();
        IWorkingContext WorkingContext { get; }
    }

    public delegate void ObjectPickerSelectionChangedEventHandler(object sender, EventArgs e);

    /// <summary>
    /// The picker control: the context's roots and their children (tree scopes) in a tree, the children of the
    /// chosen tree node (content scopes) in a list, the context's checkable options, OK and Cancel.
    /// </summary>
    public class ObjectPickerControl : UserControl
    {
        private const string GenericBrowser = "Siemens.Automation.CommonServices.GenericBrowser";
        private readonly TreeView m_Tree = new TreeView { Name = "Tree", Dock = DockStyle.Left, Width = 230 };
        private readonly ListBox m_Content = new ListBox { Name = "Content", Dock = DockStyle.Fill };
        private readonly FlowLayoutPanel m_Options = new FlowLayoutPanel { Name = "Options", Dock = DockStyle.Top, AutoSize = true };
        private readonly FlowLayoutPanel m_Acknowledge = new FlowLayoutPanel { Name = "Acknowledge", Dock = DockStyle.Bottom, AutoSize = true };
        private readonly Button m_OkButton = new Button { Name = "OkButton", Text = "OK" };
        private readonly Button m_CancelButton = new Button { Name = "CancelButton", Text = "Cancel" };
        private readonly Button m_NewButton = new Button { Name = "NewButton", Text = "New" };

        public ObjectPickerControl(IObjectPicker objectPickerInterface)
        {
            ObjectPickerInterface = objectPickerInterface;
            PreviousSelectedObject = objectPickerInterface.SelectedValue;
            Size = new System.Drawing.Size(640, 400);
            m_Acknowledge.Controls.AddRange(new Control[] { m_OkButton, m_CancelButton, m_NewButton });
            Controls.AddRange(new Control[] { m_Content, m_Tree, m_Options, m_Acknowledge });
            m_Tree.AfterSelect += (s, e) => ShowContent(e.Node.Tag as IBrowsable);
            m_Content.SelectedIndexChanged += (s, e) => OnContentSelectionChanged();
            m_Content.DoubleClick += (s, e) => InternalContentDoubleClick(s, e);
            m_OkButton.Click += (s, e) => OnOkButton(s, e);
            m_CancelButton.Click += (s, e) => OnCancelButton(s, e);
            AddCheckableOptions();
            INotifyOPContextChanged notifier = ObjectPickerContext.GetService(typeof(INotifyOPContextChanged)) as INotifyOPContextChanged;
            if (notifier != null)
            {
                notifier.ContextChanged += (s, e) => { FillTree(); ContextChanged?.Invoke(this, e); };
            }
            FillTree();
        }

        public event ObjectPickerSelectionChangedEventHandler ContentSelectionChanged;

        public event EventHandler ContextChanged;

        /// <summary>
        /// Raised when the picker is done, after OK or Cancel.
        /// </summary>
        public event EventHandler PickerClosed;

        public IObjectPicker ObjectPickerInterface { get; }

        public IObjectPickerContext ObjectPickerContext { get { return ObjectPickerInterface.ObjectPickerContext; } }

        public object PreviousSelectedObject { get; }

        public object CurrentSelection { get; private set; }

        public bool AcknowledgeArea
        {
            get { return m_Acknowledge.Visible; }
            set { m_Acknowledge.Visible = value; }
        }

        public bool NewButtonVisible
        {
            get { return m_NewButton.Visible; }
            set { m_NewButton.Visible = value; }
        }

        public int TreeWidth
        {
            get { return m_Tree.Width; }
            set { m_Tree.Width = value; }
        }

        public bool OkButtonEnabled
        {
            get { return m_OkButton.Enabled; }
            set { m_OkButton.Enabled = value; }
        }

        public bool CurrentSelectionIsValid
        {
            get
            {
                ISelectableChecker checker = ObjectPickerContext.GetService(typeof(ISelectableChecker)) as ISelectableChecker;
                return CurrentSelection != null && (checker == null || checker.IsSelectable(CurrentSelection));
            }
        }

        protected virtual void InternalContentDoubleClick(object sender, EventArgs e) { }

        protected virtual void OnOkButton(object sender, EventArgs e)
        {
            ObjectPickerInterface.SelectedValue = CurrentSelection;
        }

        protected virtual void OnCancelButton(object sender, EventArgs e)
        {
            PickerClosed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The children of a node in the given view scopes, through the generic browser.
        /// </summary>
        public IBrowsableCollection GetChildren(IBrowsable parent, string[] viewScopes)
        {
            IGenericBrowser browser = ObjectPickerInterface.WorkingContext.DlcManager.Load(GenericBrowser) as IGenericBrowser;
            browser.InitBrowser(ObjectPickerInterface.TreeGenericBrowserId);
            browser.ResetViewScope();
            browser.DefineViewScope(viewScopes);
            return browser.GetChildren(parent, ObjectPickerContext.NamedFilterValues, BrowsableCollectionBehavior.None);
        }

        public static string NameOf(IBrowsable browsable)
        {
            IPropertyContainer container = (browsable as IServiceProvider)?.GetService(typeof(IPropertyContainer)) as IPropertyContainer;
            return container?[browsable.GetBrowsableType().GetNameOfNameAttribute()]?.PropertyValue as string ?? browsable.ToString();
        }

        private void AddCheckableOptions()
        {
            ICheckableOptionsService options = (ObjectPickerInterface as IServiceProvider)?.GetService(typeof(ICheckableOptionsService)) as ICheckableOptionsService;
            foreach (ICheckableOption option in options?.GetCheckableOptions() ?? new ICheckableOption[0])
            {
                CheckBox box = new CheckBox { Text = option.MultiLanguageText.ToString(), Checked = option.InitiallyChecked, Visible = option.Visible, AutoSize = true };
                box.CheckedChanged += (s, e) => option.CheckedChangedCallBack(this, new CheckedChangedEventArgs(box.Checked));
                m_Options.Controls.Add(box);
            }
        }

        private void FillTree()
        {
            m_Tree.Nodes.Clear();
            foreach (IBrowsable root in ObjectPickerContext.RootObjectCollection)
            {
                m_Tree.Nodes.Add(TreeNodeOf(root));
            }
            m_Tree.ExpandAll();
        }

        private TreeNode TreeNodeOf(IBrowsable browsable)
        {
            TreeNode node = new TreeNode(NameOf(browsable)) { Tag = browsable };
            foreach (IBrowsable child in GetChildren(browsable, ObjectPickerInterface.GetGenericBrowserTreeViewScopes()))
            {
                node.Nodes.Add(TreeNodeOf(child));
            }
            return node;
        }

        private void ShowContent(IBrowsable parent)
        {
            m_Content.Items.Clear();
            foreach (IBrowsable child in GetChildren(parent, ObjectPickerInterface.GetGenericBrowserContentViewScopes()))
            {
                m_Content.Items.Add(new Item(child));
            }
        }

        private void OnContentSelectionChanged()
        {
            CurrentSelection = (m_Content.SelectedItem as Item)?.Browsable;
            ObjectPickerInterface.SelectedValue = CurrentSelection;
            ContentSelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private class Item
        {
            internal Item(IBrowsable browsable) { Browsable = browsable; }

            internal IBrowsable Browsable { get; }

            public override string ToString() { return NameOf(Browsable); }
        }
    }

    /// <summary>
    /// The picker as a dialog of its own, with its own OK and Cancel.
    /// </summary>
    public class ObjectPickerDialog : Form
    {
        private readonly ObjectPickerControl m_Control;
        private MultiLanguageString m_MultiLanguageText;

        public ObjectPickerDialog(ObjectPickerContext context, IWorkingContext workingContext)
        {
            m_Control = new ObjectPickerControl(new Picker(context, workingContext)) { Dock = DockStyle.Fill, AcknowledgeArea = false };
            Button ok = new Button { Name = "OkButton", Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Button cancel = new Button { Name = "CancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.AddRange(new Control[] { m_Control, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            Size = new System.Drawing.Size(680, 480);
        }

        public MultiLanguageString MultiLanguageText
        {
            get { return m_MultiLanguageText; }
            set { m_MultiLanguageText = value; Text = value.ToString(); }
        }

        public ObjectPickerControl PickerControl { get { return m_Control; } }

        public IBrowsable Selection { get { return m_Control.CurrentSelection as IBrowsable; } }

        private class Picker : IObjectPicker, IServiceProvider
        {
            internal Picker(IObjectPickerContext context, IWorkingContext workingContext)
            {
                ObjectPickerContext = context;
                WorkingContext = workingContext;
            }

            public IObjectPickerContext ObjectPickerContext { get; }
            public IWorkingContext WorkingContext { get; }
            public object SelectedValue { get; set; }
            public string TreeGenericBrowserId { get { return ObjectPickerContext.TreeBrowsingContext.GenericBrowserId; } }
            public string[] GetGenericBrowserTreeViewScopes() { return ObjectPickerContext.TreeBrowsingContext.GetGenericBrowserViewScopes(); }
            public string[] GetGenericBrowserContentViewScopes() { return ObjectPickerContext.GetGenericBrowserListViewScopes(); }
            public object GetService(Type serviceType) { return serviceType.IsInstanceOfType(ObjectPickerContext) ? ObjectPickerContext : null; }
        }
    }

    /// <summary>
    /// The picker's type editor: a modal form around the picker control that a derived editor creates.
    /// </summary>
    public class ObjectPickerUITypeEditor : UITypeEditor
    {
        private object m_Value;
        private Form m_Form;

        protected IPETypeDescriptorContext PlatformTypeDescriptorContext { get; private set; }

        protected virtual object Value { get { return m_Value; } }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            PlatformTypeDescriptorContext = context as IPETypeDescriptorContext;
            m_Value = value;
            Control control = CreatePickerControl();
            if (control == null)
            {
                return value;
            }
            using (m_Form = new Form { Size = control.Size })
            {
                control.Dock = DockStyle.Fill;
                m_Form.Controls.Add(control);
                IWindowsFormsEditorService service = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
                if (service != null)
                {
                    service.ShowDialog(m_Form);
                }
                else
                {
                    m_Form.ShowDialog();
                }
            }
            m_Form = null;
            return Value;
        }

        /// <summary>
        /// The picker control of the derived editor; without one there is nothing to edit.
        /// </summary>
        protected virtual Control CreatePickerControl() { return null; }

        protected void CloseEditor(object source, EventArgs args)
        {
            m_Form?.Close();
        }
    }

    /// <summary>
    /// A property adapter whose value is picked with the object picker of the given context.
    /// </summary>
    public class ObjectPickerPropertyAdapter : IPropertyAdapter, IServiceProvider
    {
        private object m_Value;

        public ObjectPickerPropertyAdapter(string propertyName, IObjectPickerContext context, object propertyOwner)
        {
            PropertyName = propertyName;
            Context = context;
            PropertyOwner = propertyOwner;
        }

        public IObjectPickerContext Context { get; }
        public bool Browsable { get { return true; } }
        public bool Enable { get { return true; } }
        public event EventHandler<PropertyAdapterUpdateEventArgs> PropertyChanged;
        public string PropertyName { get; }
        public object PropertyOwner { get; }
        public Type PropertyType { get { return typeof(object); } }
        public object PropertyValue
        {
            get { return m_Value; }
            set { m_Value = value; PropertyChanged?.Invoke(this, new PropertyAdapterUpdateEventArgs()); }
        }
        public bool ReadOnly { get { return false; } }
        public void SetValueWithoutCommand(object value) { m_Value = value; }
        public TypeConverter TypeConverter { get { return null; } }
        public object TypeEditor { get { return null; } }
        public object GetService(Type serviceType) { return Context.GetService(serviceType); }
    }
}

namespace Siemens.Automation.UI.Controls
{
    public interface IControlFacade
    {
        IPropertyAdapter Adapter { get; set; }
    }

    public class DropDownDialogEventArgs : EventArgs { }

    public static class MessageBox
    {
        public static DialogResult Show(string text)
        {
            return System.Windows.Forms.MessageBox.Show(text);
        }
    }
}
