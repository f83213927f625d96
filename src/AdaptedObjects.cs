/*
 * Builds the data provider and master adapter for the selector and wraps every adapter property,
 * plus an extra RadioButtons entry, in an AdaptedObject. It turns adapter change notifications
 * into a single ObjectChanged event. The constructor records each entry's text and core object. On
 * every adapter change, the callback compares the current values against those snapshots, updates
 * them as it goes, and fires ObjectChanged only when at least one differs. Entries are looked up
 * by name through the indexer.
 */
using System;
using System.Collections.Generic;
using Siemens.Automation.UI.Controls;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.ObjectFrame;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class AdaptedObjects : IAdaptedObjects
    {
        private Dictionary<string, AdaptedObject> m_ObjectDictionary = new Dictionary<string,AdaptedObject>();
        private Dictionary<string, string> m_StringValues = new Dictionary<string,string>();
        private Dictionary<string, ICoreObject> m_CoreObjects = new Dictionary<string, ICoreObject>();

        public AdaptedObjects(
            Siemens.Automation.Basics.IWorkingContext workingContext,
            ICoreObject root,
            int[] allowedTelegramIds,
            GetToNameCallback getToNameCallback,
            GetTelegramNameCallback getTelegramNameCallback)
        {
            // The provider is fully configured before MasterAdapter is built on it, so the adapter
            // sees the root, working context, allowed telegram IDs and name callbacks.
            var dataProvider = new DefaultDOSelectorDataProvider();
            dataProvider.SetRoot(root);
            dataProvider.SetBrowseInDialog(true);
            dataProvider.SetWorkingContext(workingContext);
            dataProvider.SetAllowedTelegramIds(allowedTelegramIds);
            dataProvider.GetToNameCallback = getToNameCallback;
            dataProvider.GetTelegramNameCallback = getTelegramNameCallback;

            MasterAdapter = new MasterAdapter(dataProvider);

            IList<string> ObjectNames = MasterAdapter.Properties;
            ObjectNames.Add("RadioButtons");
            foreach (string objectName in ObjectNames)
            {
                AdaptedObject adaptedObject = new AdaptedObject(objectName, this);
                m_ObjectDictionary.Add(objectName, adaptedObject);
                // Every entry's adapter reports to the same callback; the snapshots taken next are
                // the baseline it compares against.
                MasterAdapter[objectName].PropertyChanged += new EventHandler<PropertyAdapterUpdateEventArgs>(ObjectChangedCallback);
                m_StringValues[objectName] = adaptedObject.StringValue;
                m_CoreObjects[objectName] = adaptedObject.CoreObject;
            }
        }

        public MasterAdapter MasterAdapter { get; private set; }

        private void ObjectChangedCallback(object sender, EventArgs e)
        {
            // With no subscriber the snapshots are left untouched, so the first comparison after
            // someone subscribes is made against older values.
            if (ObjectChanged != null)
            {
                bool changed = false;

                IList<string> ObjectNames = MasterAdapter.Properties;
                ObjectNames.Add("RadioButtons");
                foreach (string objectName in ObjectNames)
                {
                    AdaptedObject adaptedObject = m_ObjectDictionary[objectName];
                    if (m_StringValues[objectName] != adaptedObject.StringValue)
                    {
                        changed = true;
                        m_StringValues[objectName] = adaptedObject.StringValue;
                    }
                    // Core objects are compared by reference, while the text above compares by
                    // value.
                    if (m_CoreObjects[objectName] != adaptedObject.CoreObject)
                    {
                        changed = true;
                        m_CoreObjects[objectName] = adaptedObject.CoreObject;
                    }
                }
                if (changed)
                {
                    EventArgs args = new EventArgs();
                    ObjectChanged(this, args);
                }
            }
        }

        public event EventHandler ObjectChanged;

        public IList<string> ObjectNames { get { return MasterAdapter.Properties; } }

        public IAdaptedObject this[string name] { get { return m_ObjectDictionary[name]; } }
    }
}
