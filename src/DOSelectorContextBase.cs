/*
 * Shared object picker context for the DOSelector. The constructor checks the provider, builds the
 * root collection and the scope sets, and starts in the restricted, unchecked state. Derived
 * contexts customise it through two virtual hooks, AddAdditionalRootBrowsables and
 * SetObjectPickerScopes, which the constructor calls in that order, before any derived constructor
 * body runs. The four scope arrays are kept so that subclasses can later switch between restricted
 * and unrestricted browsing. The context also answers ISelectableChecker requests itself.
 */
using System;
using Siemens.Automation.Basics;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.FrameApplication;
using Siemens.Automation.FrameApplication.ObjectPicker;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.UI.Controls;
using Siemens.Welrator.HwConfiguration.Model;
using Siemens.Welrator.Tech.Base.DOSelector.Properties;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class DOSelectorContextBase : ObjectPickerContext, ISelectableChecker
    {
        public const string NoDataProviderMessage = "DataProvider == null is not supported";

        /// <summary>
        /// GenericBrowserID must be assigned before SetObjectPickerScopes, which builds the
        /// BrowsingContext from it; a null provider throws NotSupportedException.
        /// </summary>
        internal DOSelectorContextBase(IDOSelectorDataProvider provider, string listScope)
        {
            GenericBrowserID = "Siemens.Welrator.Tech.Base.DOSelector.DriveTelegram";

            if (provider == null)
            {
                throw new NotSupportedException(NoDataProviderMessage);
            }

            var getConnectedToNameCallback = default(GetToNameCallback);
            var getTelegramNameCallback = default(GetTelegramNameCallback);
            var displayConnection = false;
            // Only an IDOSelectorDataProvider2 supplies callbacks. A plain provider leaves both
            // callbacks null and displayConnection false, and so does a provider2 whose to-name
            // callback is null.
            var provider2 = provider as IDOSelectorDataProvider2;
            if (provider2 != null)
            {
                displayConnection = provider2.GetToNameCallback != null;
                getConnectedToNameCallback = provider2.GetToNameCallback;
                getTelegramNameCallback = provider2.GetTelegramNameCallback;
            }

            var c = new BrowsableCollection();
            // Extra roots are added first and so come before the controller node; when there are
            // none, index 0 is the controller node, which DOSelectorContextTorque removes.
            AddAdditionalRootBrowsables(provider, ref c); // for derived classes to add their root browsables..
            c.Add(new S7ControllerTargetData(provider.Root, getConnectedToNameCallback, getTelegramNameCallback, this));

            SetObjectPickerScopes(listScope, displayConnection);

            RootObjectCollection = c;

            this.CheckedState = false;
        }

        /// <summary>
        /// Example with listScope "DrivesOnly" and displayConnection false: the restricted sets are
        /// {"DrivesOnly", "InTree"} and {"DrivesOnly"}, the unrestricted sets are {"AllModules",
        /// "InTree"} and {"AllModules"}, and the restricted ones are made active.
        /// </summary>
        protected virtual void SetObjectPickerScopes(string listScope, bool displayConnection)
        {
            this.RestrictedTreeViewScope = new[] { listScope, "InTree" };
            this.RestrictedListViewScope = displayConnection ? new[] { listScope, "Connection" } : new[] { listScope };
            this.UnrestrictedTreeViewScope = new[] { "AllModules", "InTree" };
            this.UnrestrictedListViewScope = displayConnection ? new[] { "AllModules", "Connection" } : new[] { "AllModules" };
            this.TreeBrowsingContext = new BrowsingContext(this.GenericBrowserID, this.RestrictedTreeViewScope);
            SetGenericBrowserListViewScopes(this.RestrictedListViewScope);
        }

        protected virtual void AddAdditionalRootBrowsables(IDOSelectorDataProvider provider, ref BrowsableCollection collection)
        {
            return;
        }

        protected string GenericBrowserID { get; set; }

        protected string[] RestrictedTreeViewScope { get; set; }

        protected string[] RestrictedListViewScope { get; set; }

        protected string[] UnrestrictedTreeViewScope { get; set; }

        protected string[] UnrestrictedListViewScope { get; set; }

        internal bool CheckedState { get; set; }

        /// <summary>
        /// Returns the service provider implementation for a given type
        /// </summary>
        /// <param name="serviceType">Type of the requested service</param>
        /// <returns>the service provider implementation for the type; "null" if not found</returns>
        public override object GetService(Type serviceType)
        {
            // Both of these services resolve to this instance; any other type is passed on to
            // ObjectPickerContext.
            if (serviceType == typeof(ISelectableChecker))
                return this;
            if (serviceType == typeof(INotifyOPContextChanged))
                return this;
            return base.GetService(serviceType);
        }

        /// <summary>
        /// Only InOutDrive, DiDqBit, TelegramDrive and TelegramEncoder nodes, including their
        /// subclasses, may be picked; any other node, such as a folder, is rejected.
        /// </summary>
        bool ISelectableChecker.IsSelectable(object selectedObject)
        {
            return ((selectedObject is InOutDrive) || (selectedObject is DiDqBit)
                || (selectedObject is TelegramDrive) || (selectedObject is TelegramEncoder));
        }
    }
}
