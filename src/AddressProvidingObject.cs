/*
 * A drive object tied to a device item that also carries three lists: raw telegrams, and single
 * input and output address objects. The lists start empty and are handed out by reference, so
 * callers fill them directly; the display name is the device item's name.
 */
using Siemens.Automation.ObjectFrame;
using System.Collections.Generic;
using Siemens.Automation.Basics;
using Siemens.Automation.FrameApplication;
using Siemens.Automation.ObjectFrame.Events;
using Properties = Siemens.Welrator.Tech.Base.DOSelector.Properties;
using Siemens.Welrator.HwConfiguration.Basics.Utilities.Addresses;
using Siemens.Welrator.HwConfiguration.Basics.Utilities;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class AddressProvidingObject : DriveObject
    {
        protected internal AddressProvidingObject(DeviceItem item): base(item) 
        {
        }

        protected AddressProvidingObject() { }

        List<RawTelegram> m_RawTelegrams = new List<RawTelegram>();
        /// <summary>
        /// The same list instance is returned on every call, so changes made through it persist.
        /// </summary>
        internal List<RawTelegram> RawTelegrams { get { return m_RawTelegrams; } }

        List<AddressObject> m_SingleInputObjects = new List<AddressObject>();
        internal List<AddressObject> SingleInputObjects { get { return m_SingleInputObjects; } }

        List<AddressObject> m_SingleOutputObjects = new List<AddressObject>();
        internal List<AddressObject> SingleOutputObjects { get { return m_SingleOutputObjects; } }

        protected override string GetName() 
        { 
            return this.DeviceItem.Name; 
        }
    }
}
