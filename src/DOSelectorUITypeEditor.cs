/*
 * Wraps a drive-object picker control as a modal property-grid editor. The constructor builds the
 * picker interface, and CreatePickerControl hooks the control's close event to DoCloseEditor. On
 * close, an accepted selection is written back through the platform property adapter; the editor
 * then closes and the control is disposed, with its OK answer kept so OkClicked can still report
 * it. While a control exists, Value reads the picker's current selection instead of the base
 * value.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using Siemens.Automation.Basics;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.FrameApplication.ObjectPicker;
using System.Windows.Forms;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    public class DOSelectorUITypeEditor :  ObjectPickerUITypeEditor, IDisposable
    {
        #region constructor

        public DOSelectorUITypeEditor(IObjectPickerContext context,IWorkingContext workingContext)
        {
            // Every control built by CreatePickerControl is handed this same interface instance.
            this.ObjectPickerInterface = new DOSelectorOPInterface(context, "", workingContext);
        }

        public IObjectPicker ObjectPickerInterface { get; set; }

        #endregion constructor

        #region override
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the property grid open the editor as a dialog from an ellipsis button
            // rather than as a drop-down.
            return UITypeEditorEditStyle.Modal;
        }

        protected override Control CreatePickerControl()
        {
            m_Control = new DOSelectorControl(ObjectPickerInterface);
            m_Control.VisibleChanged += m_Control_VisibleChanged;
            // PickerClosed is the path that commits the value and disposes the control.
            m_Control.PickerClosed += DoCloseEditor;
            return m_Control;
        }
        #endregion override
        #region private methods
        private DOSelectorControl m_Control;
        // the answer of the last picker control, kept when the control is disposed
        private bool m_OkClicked = true;

        private void m_Control_VisibleChanged(object sender, EventArgs e)
        {
        }

        private void DoCloseEditor(object source, EventArgs args)
        {          
            // Only an OK close commits the value; a cancelled picker still closes and is disposed
            // below.
            if (null != m_Control  && m_Control.OkClicked)
            {
                if (null != PlatformTypeDescriptorContext)
                {
                    IPropertyAdapter adapter = PlatformTypeDescriptorContext.PropertyAdapter;
                    Selectable select = Value as Selectable;
                    if (null != select)
                    {
                        // Selectable values also carry the control's show-all-modules choice, so
                        // it is stored together with the selection.
                        select.ShowAllModules = m_Control.ShowAllModules;
                    }
                    // Value still reads the live picker selection here because m_Control is set;
                    // once it is cleared, Value falls back to base.Value.
                    adapter.PropertyValue=Value;
                }
            }
            this.CloseEditor(source, args);

            // The OK answer is copied before disposal so that OkClicked stays answerable after
            // m_Control is set to null.
            if (null != m_Control && !m_Control.Disposing)
            {
                m_OkClicked = m_Control.OkClicked;
                m_Control.Dispose();
                m_Control = null;
            }
        }

        #endregion private methods


        public bool OkClicked
        {
            // Before any control has been created this reports the field's initial value, true.
            get { return (m_Control==null ? m_OkClicked : m_Control.OkClicked); }
        }

        protected override object Value
        {
            get
            {
                if (null != m_Control)
                {
                    return m_Control.ObjectPickerInterface.SelectedValue;
                }
                return base.Value;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (null != m_Control)
            {
                m_Control.Dispose();
            }
        }

        #endregion
    }
}
