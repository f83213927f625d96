/*
 * Holder for the picker context, the selected value and the working context handed to the picker
 * control. Tree and content browsing ids and scopes are forwarded to the context or to its tree
 * browsing context. Lookups for the checkable-options and context-change services are answered
 * with the context object itself, so a control can reach the show-all option and context
 * notifications through this interface. SelectedValue is the only state that can change after
 * construction.
 */
using System;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.UI.Controls;
using Siemens.Automation.FrameApplication;
using Siemens.Welrator.Tech.Base.DOSelector.Properties;
using Siemens.Automation.FrameApplication.ObjectPicker;
using Siemens.Automation.Basics;
using Siemens.Automation.CommonServices;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    // A common DOSelector object selector opening the corresponding context
    internal class DOSelectorOPInterface : IObjectPicker, IServiceProvider, IDisposable
    {
        internal DOSelectorOPInterface(IObjectPickerContext objectPickerContext, object selectedValue, IWorkingContext workingContext)
        {
            this.m_ObjectPickerContext = objectPickerContext;
            this.m_SelectedValue = selectedValue;
            this.m_WorkingContext = workingContext;
        }

        #region IObjectPicker Members

        public string[] GetGenericBrowserContentViewScopes()
        {
            // Content-view scopes come from the context's list-view scopes, while the tree members
            // below use its tree browsing context.
            return this.m_ObjectPickerContext.GetGenericBrowserListViewScopes();
        }

        public IObjectPickerContext ObjectPickerContext
        {
            get { return this.m_ObjectPickerContext; }
        }

        public object SelectedValue
        {
            get { return this.m_SelectedValue; }
            set { this.m_SelectedValue = value; }
        }

        public string TreeGenericBrowserId
        {
            get { return m_ObjectPickerContext.TreeBrowsingContext.GenericBrowserId; }
        }

        public string[] GetGenericBrowserTreeViewScopes()
        {
            return this.m_ObjectPickerContext.TreeBrowsingContext.GetGenericBrowserViewScopes();
        }

        public IWorkingContext WorkingContext
        {
            get { return this.m_WorkingContext; }
        }
        #endregion

        #region IServiceProvider Members

        public object GetService(Type serviceType)
        {
            // Both service types resolve to the same context object, which the caller has to cast;
            // any other type gets null.
            if (serviceType == typeof(ICheckableOptionsService))
            {
                return m_ObjectPickerContext;
            }
            if (serviceType == typeof(INotifyOPContextChanged))
            {
                return m_ObjectPickerContext;
            }
            return null;
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// The stored context and working context are not disposed by this method.
        /// </summary>
        public void Dispose()
        {

        }
        #endregion

        private IObjectPickerContext m_ObjectPickerContext;
        private object m_SelectedValue;
        private IWorkingContext m_WorkingContext;
    }
}
