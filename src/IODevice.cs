/*
 * Device object for IO-device entries: GetDevices accepts only items of subtype Internal.IODevice,
 * steps to their linked parent and returns that parent's virtual slaves; any other item, or one
 * without a linked parent, yields an empty list.
 */
using System.Collections.Generic;
using Siemens.Automation.ObjectFrame;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class IODevice : DeviceObject
    {
        public IODevice() : base() { }

        private IODevice(DeviceItem container) : base(container, false)
        {
            this.Init();
        }

        protected override DeviceObject Create(DeviceItem item)
        {
            return new IODevice(item);
        }

        protected override List<DeviceItem> GetDevices(DeviceItem parentItem)
        {
            if (parentItem.Subtype != "Internal.IODevice")
            { return new List<DeviceItem>(); }
            DeviceItem iDevice = parentItem.LinkedParent;
            if (iDevice == null)
            { return new List<DeviceItem>(); }
            return iDevice.LinkedVirtualSlave;
        }
    }
}
