/*
 * Configures the object picker for choosing drive telegrams. The base constructor is called with
 * the "DrivesOnly" list scope and builds the root collection and both scope sets. This class adds
 * one checkbox option and a telegram-id filter. Ticking the checkbox switches the tree context and
 * list scopes between the restricted and unrestricted sets and stores the state in CheckedState,
 * which DriveObject.ShowAllModulesSet reads through the controller root. It then raises a Scopes
 * change. NamedFilterValues passes the provider's allowed telegram ids to the generic browser as
 * one comma-separated string.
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
using System.Collections.Specialized;
using System.Text;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    /// <summary>
    /// The global context of the DOSelector class
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "The Base class commented out the IDisposables in the past and we must keep SC unchanged")]
    internal class DOSelectorContext : DOSelectorContextBase
    {
        int[] m_AllowedTelegramIds;

        public DOSelectorContext(IDOSelectorDataProvider provider)
            : base(provider, "DrivesOnly")
        {
            // Assigned only after the base constructor has finished, so the virtual hooks that the
            // base constructor calls cannot see this field yet.
            m_AllowedTelegramIds = provider.AllowedTelegramIds;
        }

        #region Object Picker Context methods & properties overrides

        public override IObjectPickerNewOption NewOptions
        {
            get
            {
                // The telegram picker doesn't offer the user the option to create new target objects.
                return null;
            }
        }

        /// <summary>
        /// Supplies exactly one option. Its label comes from the "MyCheckableOptionText" resource
        /// and toggling it goes to CheckableOptionChangedCallback, so the option is visible.
        /// </summary>
        protected override ICheckableOption[] OnGetCheckableOptions()
        {
            MultiLanguageString optionText = new MultiLanguageString("MyCheckableOptionText",
                typeof(Siemens.Welrator.Tech.Base.DOSelector.Properties.Resources));

            return new ICheckableOption[] { new CheckableOption(CheckableOptionChangedCallback,
                                                                  optionText)
                                          };
        }

        /// <summary>
        /// Gets the IDs of the telegrams that are to be show during browsing. 
        /// </summary>
        public override StringDictionary NamedFilterValues
        {
            get
            {
                // A new dictionary is built on every read, so the filter reflects the ids array as
                // it is at the time of the call.
                StringDictionary filter = new StringDictionary();

                StringBuilder result = new StringBuilder("");
                string separator = "";

                // The separator is empty before the first id and a comma after it, so ids {1, 3,
                // 5} give "1,3,5" with no trailing comma, and an empty array gives an empty
                // string; the array must not be null, because the loop enumerates it.
                foreach (int i in m_AllowedTelegramIds)
                {
                    result.Append(separator);
                    result.Append(i);
                    separator = ",";
                }

                // The key begins with the same browser ID that the base class assigns to
                // GenericBrowserID; StringDictionary stores keys in lower case.
                filter.Add("Siemens.Welrator.Tech.Base.DOSelector.DriveTelegram.TelegramFilter", result.ToString());

                return filter;
            }
        }

        #endregion

        #region CheckableOption implementation

        /// <summary>
        /// Runs when the user ticks or clears the option. Unlike SwitchTreeBrowsingContext, it also
        /// records the new state and raises a Scopes property change after both scopes have been
        /// replaced.
        /// </summary>
        private void CheckableOptionChangedCallback(object caller, CheckedChangedEventArgs args)
        {
            // Stored before the scopes change, so nodes that read it through ShowAllModulesSet
            // during the following reload see the new value.
            CheckedState = args.CheckedState;
            if (args.CheckedState)
            {
                // Checked selects the "AllModules" sets built by SetObjectPickerScopes; unchecked
                // returns to the listScope-based restricted sets.
                this.TreeBrowsingContext = new BrowsingContext(this.GenericBrowserID,this. UnrestrictedTreeViewScope);
                SetGenericBrowserListViewScopes(this.UnrestrictedListViewScope);
            }
            else
            {
                this.TreeBrowsingContext = new BrowsingContext(this.GenericBrowserID,this. RestrictedTreeViewScope);
                SetGenericBrowserListViewScopes(this.RestrictedListViewScope);
            }
            base.RaisePropertyChangedEvent(ObjectPickerContextProperties.Scopes);
        }

        /// <summary>
        /// Switches the tree browsing context.
        /// When checkedState is 'true', all available telegram PlugIns are displayed in the ObjectPicker.
        /// When checkedState is 'false' only telegram PlugIns matching the current drive node type are displayed.
        /// </summary>
        /// <param name="checkedState">if set to <c>true</c> [checked state].</param>
        public void SwitchTreeBrowsingContext(bool checkedState)
        {
            // Performs the same switch without updating CheckedState or raising the Scopes event,
            // so a caller that needs either must do that separately.
            if (checkedState)
            {
                this.TreeBrowsingContext = new BrowsingContext(this.GenericBrowserID,this. UnrestrictedTreeViewScope);
                SetGenericBrowserListViewScopes(this.UnrestrictedListViewScope);
            }
            else
            {
                this.TreeBrowsingContext = new BrowsingContext(this.GenericBrowserID,this. RestrictedTreeViewScope);
                SetGenericBrowserListViewScopes(this.RestrictedListViewScope);
            }
        }

        /// <summary>
        /// Minimal option holding the callback and the label. It always starts unchecked, which
        /// matches the restricted scopes and the CheckedState of false set by the base constructor.
        /// </summary>
        private class CheckableOption : ICheckableOption
        {
            private CheckedChangedCallBack m_ChangedCallBack;
            private MultiLanguageString m_MultiLanguageText;
            private CheckableOption() { } // prevent the default ctor from being used by other classes

            public CheckableOption(CheckedChangedCallBack changedCallBack, MultiLanguageString multiLanguageText)
            {
                this.m_ChangedCallBack = changedCallBack;
                this.m_MultiLanguageText = multiLanguageText;
            }

            #region ICheckableOption Members

            public CheckedChangedCallBack CheckedChangedCallBack
            {
                get { return this.m_ChangedCallBack; }
            }

            public bool InitiallyChecked
            {
                get { return false; }
            }

            public MultiLanguageString MultiLanguageText
            {
                get { return this.m_MultiLanguageText; }
            }

            public bool Visible
            {
                // Visible only when a callback was supplied, because an option without one has
                // nothing to notify.
                get { if (this.m_ChangedCallBack != null) return true; else return false; }
            }

            #endregion
        }
        #endregion
    }
}
