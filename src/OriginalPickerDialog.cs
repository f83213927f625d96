/*
 * Wraps the framework's ObjectPickerDialog behind IPickerDialog. Callers set PickerContext and
 * WorkingContext first, then call ShowDialog, then read Selection.
 */
using System.Windows.Forms;
using Siemens.Automation.Basics;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.FrameApplication;
using Siemens.Automation.FrameApplication.ObjectPicker;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.UI.Controls;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    class OriginalPickerDialog : IPickerDialog
    {
        // create and open a WinForms dialog

        private ObjectPickerContext m_PickerContext;
        private IWorkingContext m_WorkingContext;
        private IBrowsable m_Selection;
        public ObjectPickerContext PickerContext
        {
            set { m_PickerContext = value; }
        }
        public IWorkingContext WorkingContext
        {
            set { m_WorkingContext = value; }

        }

        /// <summary>
        /// The selection is replaced only on OK, so after a cancel Selection still holds the
        /// earlier pick or null. The dialog takes its title from the SelectDriveObject resource and
        /// is disposed before its result is returned.
        /// </summary>
        public DialogResult ShowDialog()
        {
            ObjectPickerDialog objPickerDialog = new ObjectPickerDialog(m_PickerContext, m_WorkingContext);
            objPickerDialog.MultiLanguageText = new MultiLanguageString("SelectDriveObject", typeof(Properties.Resources));
            DialogResult dialogResult = objPickerDialog.ShowDialog();
            if (DialogResult.OK == dialogResult)
            {
                m_Selection = objPickerDialog.Selection;
            }
            objPickerDialog.Dispose();
            return dialogResult;
        }

        public IBrowsable Selection
        {
            get { return m_Selection; }
        }
    }
}
