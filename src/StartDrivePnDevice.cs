/*
 * Device object for drives on IO-device entries whose drive configuration may use the DO model.
 * GetDevices walks from an Internal.IODevice item to its linked parent's virtual slaves. Browsing
 * a module collects the virtual slaves of every device item under its linked target and offers
 * their input/output and output entries without filtering. Torque information is looked up among
 * this device's single output addresses.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.Basics.Browsing;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class StartDrivePnDevice : DeviceObject
    {

        public StartDrivePnDevice() : base() { }

        private StartDrivePnDevice(DeviceItem container) : base(container, false)
        {
            // UsesDOModel is read from the linked target before Init, and is not assigned when
            // there is no device item or linked target.
            this.CheckDOModel();
            this.Init();
            
        }

        private void CheckDOModel()
        {
            if (this.DeviceItem != null && this.DeviceItem.LinkedTarget != null)
            {
                this.UsesDOModel = this.DeviceItem.LinkedTarget.MC_DriveConfiguration_UsesDOModel;
            }
        }

        protected override DeviceObject Create(DeviceItem item)
        {
            return new StartDrivePnDevice(item);
        }

        protected override List<DeviceItem> GetDevices(DeviceItem parentItem)
        {
            // the name of this IODevice is "Device X"
            if (parentItem.Subtype != "Internal.IODevice")
            { return new List<DeviceItem>(); }
            DeviceItem iDevice = parentItem.LinkedParent;
            if (iDevice == null)
            { return new List<DeviceItem>(); }
            return iDevice.LinkedVirtualSlave;
        }

        internal override BrowsableCollection GetBrowsables(DeviceItem module)
        {
            // get the StartDrive "DrivesContainer" DeviceItem
            List<DeviceItem> modules = new List<DeviceItem>();
            DeviceItem t_container = module.LinkedTarget;
            if (t_container != null)
            {
                foreach (DeviceItem item in t_container.LinkedDeviceItems)
                {
                    modules.AddRange(item.LinkedVirtualSlave);
                }
            }

            BrowsableCollection result = new BrowsableCollection();
            foreach (DeviceItem submod in modules)
            {
               
                // Unlike the DP variant, every virtual slave is offered, whether or not its
                // telegrams belong to the module.
                DeviceObject telegramParent = this.Create(submod);
                result.Add(new InOutDrive().GetCollection2(telegramParent, null), false);
                result.Add(new OutputModule().GetCollection2(telegramParent, null), false);
            }
            return result;
        }

        protected override void addTorqueInformation(ref RawTelegram telegram)
        {

            // Retrieve the output addresses whose module is a torque telegram (TLG750)
            List<AddressObject> singleOutputObjects = this.SingleOutputObjects.FindAll(delegate (AddressObject address)
                                       {
                                           // Only output addresses whose parent has telegram id
                                           // TLG750 are candidates.
                                           return TLG750 == GetTelegramId(address.Parent);
                                       }
           );

            // Take the torque telegram below the same head as the given telegram.
            if (singleOutputObjects.Count > 0)
            {
                DeviceItem headModule = new DeviceItem(telegram.IdCoreObject);
                foreach (AddressObject addressParent in singleOutputObjects)
                {
                    DeviceItem module = new DeviceItem(addressParent.Parent);
                    DeviceItem t_head = module.LinkedParent;
                    // A candidate matches when its module has the same linked parent as the
                    // telegram's id object. The first match in SingleOutputObjects order is taken;
                    // with no match the telegram is left unchanged.
                    if (t_head != null && t_head.CoreObject == headModule.LinkedParent.CoreObject)
                    {
                      telegram.TorqueCoreObject = module.CoreObject;
                        return;
                    }
                }
            }
        }
    }
}
