/*
 * Device object whose devices are the virtual slaves linked to a given interface item, and a null
 * item yields an empty list. Each telegram is named after the device item that owns its address.
 */
using Siemens.Automation.ObjectFrame;
using System.Collections.Generic;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class ISlaveDevice : DeviceObject
    {
        public ISlaveDevice() : base() { }

        private ISlaveDevice(DeviceItem container) : base(container, false)
        {
            this.Init();
        }

        protected override DeviceObject Create(DeviceItem item)
        {
            return new ISlaveDevice(item);
        }

        protected override List<DeviceItem> GetDevices(DeviceItem interfaceItem)
        {
            if (interfaceItem == null)
            { return new List<DeviceItem>(); }
            return interfaceItem.LinkedVirtualSlave;
        }

        protected override void setTelegramName(ref RawTelegram telegram, DeviceItem addressParent)
        {
            telegram.Name = addressParent.Name;
        }
    }
}
