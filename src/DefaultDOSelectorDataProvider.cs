using Siemens.Automation.Basics;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.UI.Controls;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    /// <summary>
    /// A default data provider which contains Properties that are not externally set or passed.
    /// Generically, all properties default to null.
    /// </summary>
    public class DefaultDOSelectorDataProvider : IDOSelectorDataProvider2
    {
        #region Data provider fields

        /// <summary>
        /// Gets or sets the root node of the "generic telegram hierarchy" to be
        /// browsed/displayed; e.g. the CPU to which all DI/DQs and TMs are linked.
        /// </summary>
        private ICoreObject m_Root = null;

        /// <summary>
        /// Gets or sets a value indicating whether [browse in dialog].
        /// </summary>
        /// <value><c>true</c> if [browse in dialog]; otherwise, <c>false</c>.</value>
        private bool m_BrowseInDialog = true;

        /// <summary>
        /// Gets or sets the allowed telegram ids.
        /// </summary>
        private int[] m_AllowedTelegramIds = new int[0];

        /// <summary>
        /// If set only this picker dialog will be shown
        /// </summary>
        private IPickerDialog m_SimulatedPickerDialog;

        /// <summary>
        /// If set this input dialog will be shown
        /// </summary>
        private IPickerDialog m_SimulatedInputDialog;

        /// <summary>
        /// the working context of DOSelector
        /// </summary>
        private IWorkingContext m_WorkingContext;

        /// <summary>
        /// The hosting window (called hosting frame inside the ObjectPicker)
        /// </summary>
        private IControlFacade m_DriveObjectControlFacade;

        /// <summary>
        /// The callback to get the name of the connected object (if not <c>null</c>, the
        /// connection column is displayed in DOSelector)
        /// </summary>
        private GetToNameCallback m_GetConnectedToNameCallback;

        /// <summary>
        /// The callback to get the name of the connected telegram
        /// </summary>
        private GetTelegramNameCallback m_GetTelegramNameCallback;
        #endregion
        #region Provider methods
        /// <summary>
        /// Sets the root for the S7ControllerTargetData to be used.
        /// </summary>
        /// <param name="value">The value to be propagated.</param>
        public void SetRoot(ICoreObject value)
        {
            // Becomes the root of S7ControllerTargetData when a context is built. It is null until
            // set.
            m_Root = value;
        }

        /// <summary>
        /// Sets a value indicating whether [browse in dialog] to the value of 'value'.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void SetBrowseInDialog(bool value)
        {
            // Unlike most members, this one defaults to true.
            m_BrowseInDialog = value;
        }

        /// <summary>
        /// Sets the allowed telegram ids.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetAllowedTelegramIds(int[] value)
        {
            // Stored by reference, not copied. A DOSelectorContext reads it once at construction,
            // so set it before creating the context. It defaults to an empty array, not null.
            m_AllowedTelegramIds = value;
        }

        /// <summary>
        /// Sets the simulated picker dialog.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetSimulatedPickerDialog(IPickerDialog value)
        {
            m_SimulatedPickerDialog = value;
        }

        /// <summary>
        /// Sets the simulated input dialog.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetSimulatedInputDialog(IPickerDialog value)
        {
            m_SimulatedInputDialog = value;
        }

        /// <summary>
        /// Sets the working context.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetWorkingContext(IWorkingContext value)
        {
            // Needed before DriveObject.GetBrowsedChildren is used, because that loads the generic
            // browser through this context's DlcManager.
            m_WorkingContext = value;
        }

        /// <summary>
        /// Set the drive object control facade (host for the ObjectPicker control)
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetDriveObjectControlFacade(IControlFacade value)
        {
            m_DriveObjectControlFacade = value;
        }

        /// <summary>
        /// Gets the root.
        /// </summary>
        /// <value>The root.</value>
        public ICoreObject Root
        {
            get { return m_Root; }
        }

        /// <summary>
        /// Gets a value indicating whether [browse in dialog].
        /// </summary>
        /// <value><c>true</c> if [browse in dialog]; otherwise, <c>false</c>.</value>
        public bool BrowseInDialog
        {
            get { return m_BrowseInDialog; }
        }

        /// <summary>
        /// Gets the allowed telegram ids.
        /// </summary>
        /// <value>The allowed telegram ids.</value>
        public int[] AllowedTelegramIds
        {
            // Returns the stored array itself, so changes by a caller are visible here.
            get { return m_AllowedTelegramIds; }
        }

        /// <summary>
        /// Gets the simulated picker dialog.
        /// </summary>
        /// <value>The simulated picker dialog.</value>
        public IPickerDialog SimulatedPickerDialog
        {
            get { return m_SimulatedPickerDialog; }
        }

        /// <summary>
        /// Gets the simulated input dialog.
        /// </summary>
        /// <value>The simulated input dialog.</value>
        public IPickerDialog SimulatedInputDialog
        {
            get { return m_SimulatedInputDialog; }
        }

        /// <summary>
        /// Gets the working context.
        /// </summary>
        /// <value>The working context.</value>
        public IWorkingContext WorkingContext
        {
            get { return m_WorkingContext; }
        }

        /// <summary>
        /// Gets the drive object control facade (host for the ObjectPicker control).
        /// </summary>
        /// <value>The drive object control facade.</value>
        public IControlFacade DriveObjectControlFacade
        {
            get { return m_DriveObjectControlFacade; }
        }

        /// <summary>
        /// Gets the get to name callback.
        /// </summary>
        /// <value>The get to name callback.</value>
        public GetToNameCallback GetToNameCallback
        {
            // A non-null callback turns on the connection column. Contexts read it only when
            // constructed, so set it beforehand.
            get { return m_GetConnectedToNameCallback; }
            set { m_GetConnectedToNameCallback = value; }
        }

        /// <summary>
        /// Gets the get to name callback for the telegram
        /// </summary>
        /// <value>The telegram name callback.</value>
        public GetTelegramNameCallback GetTelegramNameCallback
        {
            // Passed to S7ControllerTargetData. When non-null, DriveObject uses it for the type
            // name instead of the device type name.
            get { return m_GetTelegramNameCallback; }
            set { m_GetTelegramNameCallback = value; }
        }

        #endregion
    }
}
