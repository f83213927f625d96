/*
 * Implements a loadable component that keeps the working context passed to Attach. It uses that
 * context to build adapted object collections from a root object, the allowed telegram ids and two
 * naming callbacks. Its lifecycle hooks do nothing, unloading always reports success, and cloning
 * yields null.
 */
using Siemens.Automation.Basics;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.FrameApplication;


using Siemens.Welrator.Tech.Base.DOSelector;
using Siemens.Welrator.Tech.Base.DOSelector.Openness;


namespace Siemens.Welrator.Tech.Base.DOSelector
{
    class DOSelectorDlc : IDlc, IDOSelectorDlc
    {
        /// <summary>
        /// This stays null until Attach runs, and CreateAdaptedObjects passes along whatever it
        /// holds. Calls made before Attach therefore hand null to AdaptedObjects.
        /// </summary>
        IWorkingContext m_WorkingContext = null;

        #region IDlc Members

        public bool Attach(IWorkingContext workingContext)
        {
            m_WorkingContext = workingContext;
            // Attach never refuses; a second call simply replaces the stored context.
            return true;
        }

        public PreDetachResults CanUnload
        {
            get { return PreDetachResults.Success; }
        }

        public string ClassName
        {
            // This uses the runtime type, so a derived class would report its own full name.
            get { return GetType().ToString(); }
        }

        public IDlc Clone(IWorkingContext workingContext)
        {
            return null; // We really don't support cloning
        }

        public void Detach()
        {
            // Nothing against shutdown
        }

        public void PostAttach()
        {
            // Nothing special on start
        }

        public void PreDetach()
        {
            // Nothing special here when shutting down
        }

        public IWorkingContext WorkingContext
        {
            get { return m_WorkingContext; }
        }

        #endregion

        #region IDOSelectorDlc Members

        public IAdaptedObjects CreateAdaptedObjects(ICoreObject root, int[] allowedTelegramIds,
            GetToNameCallback getToNameCallback, GetTelegramNameCallback getTelegramNameCallback)
        {
            // Every call constructs a new AdaptedObjects; nothing is cached or reused by this
            // class.
            return new AdaptedObjects(m_WorkingContext, root, allowedTelegramIds, getToNameCallback, getTelegramNameCallback);
        }

        #endregion
    }
}
