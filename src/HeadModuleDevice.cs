/*
 * Lists head-module device items for browsing and wraps each in a HeadModuleDevice whose telegrams
 * are paired by Init during construction. GetDevices selects items by the master's subtype or by
 * its core object's runtime type. The name and order number come from the item itself rather than
 * from its linked target.
 */
#region Using Directives

using System.Collections.Generic;

using Siemens.Automation.Basics.Browsing;

#endregion

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class HeadModuleDevice : DeviceObject
    {
        protected override List<DeviceItem> GetDevices(DeviceItem master)
        {
            List<DeviceItem> l_Modules = new List<DeviceItem>();

            // For an IODevice master, each head under its parent whose drive configuration does
            // not use the transfer area is returned; a missing parent yields an empty list.
            if (master.Subtype == "Internal.IODevice")
            {
                DeviceItem head = master.LinkedParent;
                if (head == null)
                {
                    return l_Modules;
                }

                foreach (DeviceItem mod in head.LinkedHeads)
                {
                    if (mod.MC_DriveConfiguration_UsesTransferArea == false)
                    {
                        l_Modules.Add(mod);
                    }
                }
            }
            else if (master.CoreObject.GetType().ToString() == "PE.Siemens.Welrator.HwConfiguration.Model.HeadDeviceItemDataImplementation" && master.Subtype != "IM174.IM.PB")
            {
                return new List<DeviceItem> { master };
            }

            return l_Modules;
        }

        protected override string GetName()
        {
            return DeviceItem.Name;
        } 

        protected override string GetOrderNumber()
        {
            return DeviceItem.OrderNumber;
        }

        protected override IBrowsableCollection GetRelatedObjects(string relationName)
        {
            // The Tlg39xs relation yields an empty collection, and any other relation yields null.
            switch (relationName)
            {
                case "Siemens.Welrator.Tech.Base.DOSelector.Browsing.Slave.Tlg39xs":
                    return new BrowsableCollection();

                default:
                    return null;
            }
        }
        public HeadModuleDevice() { }

        /// <summary>
        /// Runs the address-gathering base constructor first, then Init to pair the telegrams.
        /// </summary>
        HeadModuleDevice(DeviceItem container)
            : base(container)
        {
            Init();
        }

        protected override DeviceObject Create(DeviceItem item)
        {
            return new HeadModuleDevice(item);
        }
    }
}
