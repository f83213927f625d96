/*
 * Narrows the object picker of a DI/DQ selector context to timer objects. The base always gets the
 * fixed "DiDqOnly" scope, and the picker scopes are replaced here. Restricted views are prefixed
 * with "TimerOnly", while unrestricted views fall back to "AllModules".
 */
using System.Runtime.CompilerServices;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.FrameApplication;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    class DOSelectorContext4MipTimerDI : DOSelectorContext4TDiDq
    {
        public DOSelectorContext4MipTimerDI(IDOSelectorDataProvider provider, uint filterValue) 
            : base(provider , filterValue, "DiDqOnly")
        {

        }

        protected override void SetObjectPickerScopes( string listScope, bool displayConnection)
        {
            // The caller's listScope sits between the fixed filter and the view tag. For example,
            // listScope "X" with displayConnection true gives the list scope { "TimerOnly", "X",
            // "Connection" }.
            RestrictedTreeViewScope = new string[] { "TimerOnly", listScope, "InTree" };
            RestrictedListViewScope = displayConnection ? new string[] { "TimerOnly", listScope, "Connection" } 
                : new string[] { "TimerOnly", listScope };

            UnrestrictedTreeViewScope = new string[] { "AllModules", "InTree" };
            UnrestrictedListViewScope = displayConnection ? new string[] { "AllModules", "Connection" }
                : new string[] { "AllModules" };

            // The tree context is built from the restricted tree scope, so the picker opens
            // filtered. The unrestricted arrays are only stored by this method.
            TreeBrowsingContext = new BrowsingContext(GenericBrowserID, RestrictedTreeViewScope);
            SetGenericBrowserListViewScopes(RestrictedListViewScope);
        }
    }
}
