/*
 * Device object for drives reached through a linked target. Each instance made by the private
 * constructor sorts its modules by position and splits them into groups at separator modules, then
 * uses those groups to attach a torque telegram from the same group to a telegram. Browsing a
 * module goes to the container linked to it and offers the input/output and output entries of each
 * drive that owns a telegram of that module. Telegram names come from the linked drive object, or
 * from base naming when there is no link or the lookup fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.Basics.Browsing;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class StartDriveDpDevice : DeviceObject
    {
        /// <summary>
        /// Matched as a substring of module names in InitializeTorqueData, so any module whose name
        /// contains it starts a new group.
        /// </summary>
        private const string DriveSeparator = "DriveSeparator";
        /// <summary>
        /// Assigned only by the private constructor; the public parameterless constructor leaves it
        /// null, and addTorqueInformation calls Find on it.
        /// </summary>
        private List<List<DeviceItem>> SeparatedModules { get; set; }
        public StartDriveDpDevice() : base() { }

        private StartDriveDpDevice(DeviceItem container)
            : base(container, false)
        {
            this.InitializeTorqueData();
            this.Init();
        }

        protected override DeviceObject Create(DeviceItem item)
        {
            return new StartDriveDpDevice(item);
        }

        protected override List<DeviceItem> GetDevices(DeviceItem parentItem)
        {
            return parentItem.LinkedVirtualSlave;
        }

        internal override BrowsableCollection GetBrowsables(DeviceItem module)
        {
            // get the StartDrive "DrivesContainer" DeviceItem
            List<DeviceItem> modules = new List<DeviceItem>();
            DeviceItem t_container = module.LinkedTarget;
            if (t_container != null)
            {
                modules.AddRange(t_container.LinkedVirtualSlave);
            }

            BrowsableCollection result = new BrowsableCollection();
            foreach (DeviceItem submod in modules)
            {

                // Each candidate is built as a full device object so that its raw telegrams can be
                // compared with the module's core object.
                DeviceObject telegramParent = this.Create(submod);
                // Only the drive whose telegrams belong to the given module
                if (telegramParent.RawTelegrams.Any(x => x.IdCoreObject == module.CoreObject))
                {
                    result.Add(new InOutDrive().GetCollection2(telegramParent, null), false);
                    result.Add(new OutputModule().GetCollection2(telegramParent, null), false);
                }
            }
            return result;
        }

        protected override void setTelegramName(ref RawTelegram telegram, DeviceItem addressParent)
        {
            try
            {
                DeviceItem linkedDriveObject = addressParent.LinkedTarget;
                if (linkedDriveObject != null)
                {
                    if (linkedDriveObject.MC_DriveConfiguration_UsesDOModel)
                    {                        
                        // Does the address node name belong to the root node?
                        var rootLinkedElementList = linkedDriveObject.LinkedParent.LinkedElements.Where(x => addressParent.Name.StartsWith(x.Name.Replace(' ', '_')));
                        // The longest matching name wins. With elements 'Drive 1' and 'Drive 10'
                        // and address parent 'Drive_10_Tel', both prefixes match and 'Drive 10' is
                        // used. With no match FirstOrDefault yields null, and the resulting
                        // NullReferenceException falls back to base naming.
                        telegram.Name = rootLinkedElementList.OrderByDescending(x => x.Name.Length).FirstOrDefault().Name;
                    }
                    else
                        telegram.Name = linkedDriveObject.Name;
                    // Reached only when a linked drive object exists; both fallback paths leave
                    // this property unset.
                    telegram.TorqueRootNamingDeviceItem = addressParent;
                }
                else base.setTelegramName(ref telegram, addressParent);
            }
            catch (NullReferenceException)
            {
                base.setTelegramName(ref telegram, addressParent);
            }
        }

        protected override void addTorqueInformation(ref RawTelegram telegram){
            ICoreObject tel = telegram.IdCoreObject;
            // Find the module group separated by drive separators that holds the telegram
            List<DeviceItem> TelegramStartNodeDeviceItem = SeparatedModules.Find(x => x.Find(y => y.CoreObject == tel) != null);
            // The group is the one holding a module whose core object is the telegram's id object;
            // a telegram outside every group gets no torque object.
            if (TelegramStartNodeDeviceItem != null)
            {
                // Find the torque telegram of this group
                DeviceItem dItem = TelegramStartNodeDeviceItem.Find(y => TLG750 == GetTelegramId(y.CoreObject));
                if (dItem != null)
                { telegram.TorqueCoreObject = dItem.CoreObject; }
            }
        }

        private void InitializeTorqueData()
        {
            this.SeparatedModules = new List<List<DeviceItem>>();
            // The cast yields the same list object, so the sort below also reorders Modules
            // itself; any other collection type leaves SeparatedModules empty.
            List<DeviceItem> list = this.Modules as List<DeviceItem>;
            if (list == null) return;

            var modulesSet = new List<DeviceItem>();
            // The subtraction comparer orders modules by ascending PositionNumber, which makes
            // groups follow position order.
            list.Sort((x,y) => x.PositionNumber - y.PositionNumber);
            foreach (DeviceItem deviceItem in list)
            {
                if (!deviceItem.Name.Contains(DriveSeparator))
                { modulesSet.Add(deviceItem); continue; }
                // Separator modules join no group. Modules at positions 1, 2, a separator and 4
                // give groups [1, 2] and [4], and two separators in a row give an empty group.
                this.SeparatedModules.Add(new List<DeviceItem>(modulesSet));
                modulesSet.Clear();
            }
            // The trailing group is always added, even when empty, so a list without separators
            // gives one group of all modules.
            this.SeparatedModules.Add(new List<DeviceItem>(modulesSet));
        }
    }
}
