/*
 * Wraps a head device item core object and reads its linked items and attributes. The
 * linked-object properties follow forward relation targets and build fresh DeviceItem wrappers on
 * each access. PnoId and SdrTelegrammId read through the base class's full attribute access, which
 * throws AttributeNotFoundException when a value is missing or has the wrong type.
 */
using System;
using System.Collections.Generic;
using Siemens.Automation.ObjectFrame;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    class HeadDeviceItem : HwcnObject
    {
        internal HeadDeviceItem(ICoreObject o) : base(o)
        {  }

        internal HeadDeviceItem(Siemens.Automation.Basics.Browsing.IBrowsable o) : base(o)
        { }

        internal List<DeviceItem> LinkedLogicallyDependentItems
        {
            get
            {
                List<DeviceItem> result = new List<DeviceItem>();
                // A new list is built on every access, so callers get a snapshot and each read
                // repeats the lookup.
                foreach (ICoreObject item in m_Object.GetLinkedObjects(
                    "Siemens.Welrator.HwConfiguration.Model.DeviceItemBaseData.LogicallyDependentItems", 
                    GetLinkedObjectsFlags.ForwardTargets))
                {
                    result.Add(new DeviceItem(item));
                } 
                return result;
            }
        }

        internal List<DeviceItem> LinkedVirtualSlaves
        {
            get
            {
                List<DeviceItem> result = new List<DeviceItem>();
                foreach (ICoreObject item in m_Object.GetLinkedObjects(
                    "Siemens.Welrator.HwConfiguration.Model.DeviceItemBaseData.VirtualSlave", 
                    GetLinkedObjectsFlags.ForwardTargets))
                {
                    result.Add(new DeviceItem(item));
                }
                return result;
            }
        }

        internal DeviceItem LinkedContainer
        {
            get
            {
                return new DeviceItem(
                    m_Object.GetLinkedObject(
                    "Siemens.Automation.DomainModel.BaseDeviceItemData." + "Container",
                    GetLinkedObjectsFlags.ForwardTargets));
            }
        }

        internal int PnoId
        {
            get
            {
                // Throws AttributeNotFoundException when the attribute is missing or is not stored
                // as an int; no default is applied.
                return Attribute<int>("PNOIdentNumberSlave"); 
            }
        }

        /// <summary>
        /// Returns the telegram id of the first telegram (attribute "v_p000922"), or -1 if it is not found.
        /// </summary>
        internal Int32 SdrTelegrammId
        {
            get
            {
                try
                {
                    // The attribute must be stored as a uint; a value of any other type also
                    // counts as not found and yields -1.
                    return (int)this.Attribute<uint>("v_p000922");
                }
                catch (AttributeNotFoundException) 
                {
                    return -1; 
                    // Throwing no exception is failsave behavior.
                }
            }
        }
    }
}
