/*
 * Defines two picker contexts for technology modules. DOSelectorContext4TM is the plain base
 * context with the "TMsOnly" list scope. DOSelectorContext4TM_Drives keeps the drive-telegram
 * behaviour of DOSelectorContext but narrows the restricted scopes by putting "TMsOnly" before the
 * "DrivesOnly" scope, and it can add an encoder folder ahead of the controller root. Both
 * overrides run inside the base constructor, before any constructor body of these classes.
 */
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
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "The Base class commented out the IDisposables in the past and we must keep SC unchanged")]
    internal class DOSelectorContext4TM : DOSelectorContextBase
    {
        public DOSelectorContext4TM(IDOSelectorDataProvider provider)
            : base(provider, "TMsOnly")
        {
        }
    }
    
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "The Base class commented out the IDisposables in the past and we must keep SC unchanged")]
    internal class DOSelectorContext4TM_Drives : DOSelectorContext
    {
        public DOSelectorContext4TM_Drives(IDOSelectorDataProvider provider)
            : base(provider)
        {
        }

        /// <summary>
        /// Example with displayConnection true: the restricted tree is {"TMsOnly", "DrivesOnly",
        /// "InTree"} and the restricted list is {"TMsOnly", "DrivesOnly", "Connection"}, while the
        /// unrestricted sets match the base version. Like the base, it ends by activating the
        /// restricted sets, because the option starts unchecked.
        /// </summary>
        protected override void SetObjectPickerScopes(string listScope, bool displayConnection)
        {
            this.RestrictedTreeViewScope = new[] { "TMsOnly", listScope, "InTree" };
            this.RestrictedListViewScope = displayConnection ? new[] { "TMsOnly", listScope, "Connection" } : new[] { "TMsOnly", listScope };
            this.UnrestrictedTreeViewScope = new[] { "AllModules", "InTree" };
            this.UnrestrictedListViewScope = displayConnection ? new[] { "AllModules", "Connection" } : new[] { "AllModules" };
            this.TreeBrowsingContext = new BrowsingContext(this.GenericBrowserID, this.RestrictedTreeViewScope);
            SetGenericBrowserListViewScopes(this.RestrictedListViewScope);
        }

        protected override void AddAdditionalRootBrowsables(IDOSelectorDataProvider provider, ref BrowsableCollection collection)
        {
            // The folder is added only when the provider offers encoder data with at least one
            // encoder and MasterAdapter.GetActorSelectable resolves an axis selectable from it.
            // Adding it here places it before the controller root.
            var provider3 = provider as IDOSelectorDataProvider3;
            if (provider3 != null)
            {
                var encoderData = provider3.GetEncoderData();
                if(encoderData != null && encoderData.NrOfEncoders > 0)
                {
                    var dobj = MasterAdapter.GetActorSelectable(provider3);
                    if(dobj != null)
                    {
                        collection.Add(new DriveTelegramEncoderFolder(provider3, dobj));
                    }
                }
            }
        }
    }
}
