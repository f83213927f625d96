/*
 * Object picker dialog control that keeps OK disabled until the picker reports a valid selection,
 * records whether the user accepted, and tracks the show-all-modules option read from the picker
 * context. A double-click on a valid entry acts as OK. OK and Cancel both end in the base cancel
 * handling, so OkClicked is the only way to tell acceptance from cancellation. Cancel also puts
 * PreviousSelectedObject back on the picker interface.
 */
using Siemens.Automation.FrameApplication.ObjectPicker;
using Siemens.Automation.Basics.Browsing;
using System;
using Siemens.Automation.Basics;
using Siemens.Automation.FrameApplication;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.UI.Controls;
using System.Windows.Forms;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    public class DOSelectorControl : ObjectPickerControl
    {
        private bool m_OkClicked;
        private bool m_ShowAllModules;
        private DOSelectorOPInterface m_SelectorInterface;
        private Siemens.Automation.CommonServices.ICommandProcessor m_CommandProcessor;

        public bool OkClicked
        {
            get { return m_OkClicked; }
            protected set { m_OkClicked = value; }
        }

        public bool ShowAllModules
        {
            get { return m_ShowAllModules; }
            protected set { m_ShowAllModules = value; }
        }

        public DOSelectorControl(IObjectPicker objectPickerInterface)
            : base(objectPickerInterface)
        {
            // Selection changes update the OK button, and context changes re-read the show-all
            // option; see the two handlers below.
            this.ContentSelectionChanged += new ObjectPickerSelectionChangedEventHandler(this.OnSelectionChanged);
            this.ContextChanged += new EventHandler(this.OnShowAllModulesChanged);
            base.AcknowledgeArea = true;
            base.NewButtonVisible = false;
            base.TreeWidth = 230;
            // OK starts disabled and stays so until OnSelectionChanged sees a valid selection;
            // OkClicked starts false, so a picker that closes any other way reads as not accepted.
            base.OkButtonEnabled = false;
            this.OkClicked = false;
            // Null when the picker interface is of another type, since the as cast does not throw.
            this.m_SelectorInterface = objectPickerInterface as DOSelectorOPInterface;
        }

        protected void OnSelectionChanged(object sender, EventArgs args)
        {
            this.OkButtonEnabled = base.CurrentSelectionIsValid;
        }

        protected void OnShowAllModulesChanged(object sender, EventArgs args)
        {
            DOSelectorContext context = this.ObjectPickerContext as DOSelectorContext;
            // Any context that is not a DOSelectorContext, including null, turns the option off.
            this.m_ShowAllModules = context != null ? context.CheckedState : false;
        }
        protected override void InternalContentDoubleClick(object sender, EventArgs e)
        {
            base.InternalContentDoubleClick(sender, e);
            // An invalid selection does nothing beyond the base double-click handling, which
            // matches the disabled OK button.
            if (base.CurrentSelectionIsValid)
                this.OnOkButton(sender, e);
        }
        protected override void OnOkButton(object sender, EventArgs e)
        {
            // Set first, so the flag is already true when InitClose runs the cancel path below.
            this.OkClicked = true;
            base.OnOkButton(sender, e);
            // Runs the base cancel handling rather than this class's OnCancelButton, so OkClicked
            // stays true and SelectedValue is not reverted to PreviousSelectedObject.
            this.InitClose();
        }
        protected override void OnCancelButton(object sender, EventArgs e)
        {
            this.OkClicked = false;
            // Reverts the interface's SelectedValue to PreviousSelectedObject before the base
            // cancel handling runs.
            base.ObjectPickerInterface.SelectedValue = base.PreviousSelectedObject;
            base.OnCancelButton(sender, e);
        }

        private void InitClose()
        {
            base.OnCancelButton(this, EventArgs.Empty);
        }
    }
}
