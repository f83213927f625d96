/*
 * Narrows the object picker of a DI/DQ selector context to "Tlg39xOnly" objects. It keeps the
 * base's fixed "DiDqOnly" scope and overrides only how the restricted and unrestricted picker
 * scopes are built.
 */
using System.Runtime.CompilerServices;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.FrameApplication;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    class DOSelectorContext4MipTlg39x : DOSelectorContext4TDiDq
    {
        public DOSelectorContext4MipTlg39x(IDOSelectorDataProvider provider, uint filterValue) 
            : base(provider , filterValue, "DiDqOnly")
        {

        }

        protected override void SetObjectPickerScopes(string listScope, bool displayConnection)
        {
            // listScope is inserted second and an "InTree" or optional "Connection" tag goes last.
            // With displayConnection false the list scope is just { "Tlg39xOnly", listScope }.
            RestrictedTreeViewScope = new string[] { "Tlg39xOnly", listScope, "InTree" };
            RestrictedListViewScope = displayConnection ? new string[] { "Tlg39xOnly", listScope, "Connection" } 
                : new string[] { "Tlg39xOnly", listScope };

            UnrestrictedTreeViewScope = new string[] { "AllModules", "InTree" };
            UnrestrictedListViewScope = displayConnection ? new string[] { "AllModules", "Connection" }
                : new string[] { "AllModules" };

            // Only the restricted tree and list scopes are applied here; the unrestricted pair is
            // kept for later use.
            TreeBrowsingContext = new BrowsingContext(GenericBrowserID, RestrictedTreeViewScope);
            SetGenericBrowserListViewScopes(RestrictedListViewScope);
        }
    }
}
