/*
 * Holds one business-logic object per picker field in a sorted dictionary keyed by field name, and
 * builds every object against the same MasterAdapter and data provider. Callers reach an object by
 * name through the indexer. A picker result is passed to every object through UpdateFromPicker,
 * and a null result clears the values instead.
 */
using System;
using System.Collections.Generic;
using Siemens.Automation.Basics;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.FrameApplication;
using Siemens.Automation.FrameApplication.ObjectPicker;
using Siemens.Automation.ObjectFrame;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    public class BlContainer
    {
        private MasterAdapter m_MasterAdapter;
        /// <summary>
        /// Because this is a SortedDictionary, every loop over the objects runs in key sort order
        /// (for example Axis before Device before TelegramId), not in the order the constructor
        /// adds them.
        /// </summary>
        private IDictionary<String, BlObject> m_BlObjectDictionary = new SortedDictionary<String, BlObject>();

        internal IDictionary<String, BlObject> BlObjectDictionary
        {
            get
            {
                return m_BlObjectDictionary;
            }
        }

        internal MasterAdapter MasterAdapter
        {
            get
            {
                return m_MasterAdapter;
            }
        }

        /// <summary>
        /// Registers twelve objects under distinct keys; Add throws on a repeated key, so a new
        /// entry needs a name not yet used. Each object receives this container so it can later
        /// reach its siblings and the MasterAdapter.
        /// </summary>
        internal BlContainer(MasterAdapter masterAdapter, IDOSelectorDataProvider provider)
        {
            m_MasterAdapter = masterAdapter;
            m_BlObjectDictionary.Add("Device", new BlDevice(this, provider));
            m_BlObjectDictionary.Add("Axis", new BlAxis(this, provider));
            m_BlObjectDictionary.Add("Input", BlAddress.CreateInput(this, provider));
            m_BlObjectDictionary.Add("Output", BlAddress.CreateOutput(this, provider));
            m_BlObjectDictionary.Add("TelegramId", new BlTelegramId(this, provider));
            m_BlObjectDictionary.Add("BitAddressInput", BlBitAddress.CreateInput(this, provider));
            m_BlObjectDictionary.Add("BitAddressOutput", BlBitAddress.CreateOutput(this, provider));
            m_BlObjectDictionary.Add("DriveEncoderNr", new BlDriveEncoder(this, provider));
            m_BlObjectDictionary.Add("ShowAllModules", new BlShowAllModules(this, provider));
            m_BlObjectDictionary.Add("IsUploadProxy", new BlIsUploadProxy(this, provider));
            m_BlObjectDictionary.Add("TorqueObject", new BlTorqueObject(this, provider));
            m_BlObjectDictionary.Add("ToDoSyncService", new BlToDoSyncService(this, provider));
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name that the constructor did not register.
        /// </summary>
        internal BlObject this[String name]
        {
            get
            {
                return m_BlObjectDictionary[name];
            }
        }

        /// <summary>
        /// With a non-null selection each object updates itself from it. With null the values are
        /// written directly, TelegramId to -1 and every other entry to 0, and no object method is
        /// called.
        /// </summary>
        internal void UpdateFromPicker(Object o)
        {
            foreach (KeyValuePair<String, BlObject> entry in BlObjectDictionary)
            {
                if (o != null)
                {
                    entry.Value.UpdateFromPicker(o);
                }
                else
                {
                    if (entry.Key == "TelegramId")
                    {
                        entry.Value.Value = -1; // reset to sytem selected
                    }
                    else
                    {
                        entry.Value.Value = 0;
                    }
                }
            }
        }

        // complete reset of adapter
        internal   void ResetContainer()
        {
            // Unlike UpdateFromPicker(null) above, this passes null to each object's own override,
            // so what gets cleared depends on each subclass; the base BlObject version does
            // nothing.
            foreach (KeyValuePair<String, BlObject> entry in BlObjectDictionary)
            {
                entry.Value.UpdateFromPicker(null);
            }
        }
    }
}
