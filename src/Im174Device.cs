/*
 * A device object for an IM174 interface device, built from the device item it wraps. The private
 * constructor sorts the modules by channel index. On channels 0 to 3, an IoType 1 item and an
 * IoType 2 item that each hold exactly one address are paired into a raw telegram. Addresses of
 * modules outside that channel range become single input and output objects. GetBrowsables adds
 * drive entries only through heads of subtype IM174.IM.PB that are linked to a module whose parent
 * is not a TM.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Basics.Browsing;

namespace Siemens.Welrator.Tech.Base.DOSelector
{ 
    class Im174Device : DeviceObject
    {
        /// <summary>
        /// The parameterless instance holds no device data; populated devices come from Create.
        /// </summary>
        public Im174Device() { }

        private Im174Device(DeviceItem container)
            : base(container, false)
        {
            // After the base constructor runs, InitIm174 fills RawTelegrams and the single address
            // lists from Modules.
            InitIm174();
        }

        protected override DeviceObject Create(DeviceItem item)
        {
            return new Im174Device(item);
        }

        private void InitIm174()
        {
            // Single addresses 
            List<AddressObject> singles = new List<AddressObject>();
            

            // RawTelegrams
            DeviceItem[] inputs = new DeviceItem[4];
            DeviceItem[] outputs = new DeviceItem[4];
            List<DeviceItem> telegramList = new List<DeviceItem>();

            foreach (DeviceItem io in Modules)
            {
                // Channel indices outside 0 to 3 are skipped here and end up as single addresses
                // below.
                if (4 > io.ChannelIndex && 0 <= io.ChannelIndex)
                {
                    if (1 == io.IoType)
                    {
                        inputs[io.ChannelIndex] = io;
                    }
                    if (2 == io.IoType)
                    {
                        outputs[io.ChannelIndex] = io;
                    }
                    // Every module in range is recorded even if it never forms a pair, so an
                    // unpaired channel contributes neither a telegram nor single addresses.
                    telegramList.Add(io);
                }
            }
            for (int i = 0; i < 4; ++i)
            {
                // A pair needs both directions on the same channel with exactly one address each;
                // for example, channel 2 with an input item holding two addresses forms no
                // telegram.
                if (null != inputs[i] && 1 == inputs[i].LinkedAddresses.Count
                    && null != outputs[i] && 1 == outputs[i].LinkedAddresses.Count)
                {
                    RawTelegram raw = new RawTelegram();
                    raw.Input = inputs[i].LinkedAddresses[0];
                    raw.Output = outputs[i].LinkedAddresses[0];
                    // The id comes from the input item and the name from the output item, while
                    // head naming uses this device's own item.
                    raw.IdCoreObject = inputs[i].CoreObject;
                    raw.Name = outputs[i].Name;
                    raw.NamingDeviceItem = outputs[i];
                    raw.HeadNamingCoreObject = DeviceItem.CoreObject;
                    raw.IdGetter = GetTelegramId;
                    RawTelegrams.Add(raw);
                }
            }

            foreach (DeviceItem io in Modules)
            {
                if (false == telegramList.Contains(io))
                {
                    singles.AddRange(io.LinkedAddresses);
                }
            }
            SingleInputObjects.AddRange(singles.FindAll(AddressObject.IsInput));
            SingleOutputObjects.AddRange(singles.FindAll(AddressObject.IsOutput));
        }

        protected override List<DeviceItem> GetDevices(DeviceItem parentItem)
        {
            // The device list is only the parent item itself.
            return new List<DeviceItem>() { parentItem };
        }

        protected override string GetName()
        {
            return DeviceItem.Name;
        }

        protected override String GetOrderNumber()
        {
            return DeviceItem.OrderNumber;
        }

        internal override BrowsableCollection GetBrowsables(DeviceItem module)
        {
            BrowsableCollection coll = new BrowsableCollection();

            // Projekierung Verbindungen von einem TM Module zur Head (interface mixed) entfernen
            // Nur direkte Verbindungen zur Head werden betrarchtet
            if (false == module.LinkedParent.IsTm)
            {
                foreach (DeviceItem item in module.LinkedHeads)
                {
                    // Only heads whose core object's runtime type name matches this implementation
                    // class are considered.
                    if ("PE.Siemens.Welrator.HwConfiguration.Model.HeadDeviceItemDataImplementation" ==
                        item.CoreObject.GetType().ToString())
                    {
                        if ("IM174.IM.PB" == item.Subtype)
                        {
                            // Falls das TM-Module Eingänge oder Ausgänge hat, diese hinzufügen
                            DeviceObject iface = this.Create(new DeviceItem(item.CoreObject));
                            coll.Add(new InOutDrive().GetCollection2(iface,null), false);
                            coll.Add(new OutputModule().GetCollection2(iface, null), false);
                        }
                    }
                }
            }
            return coll;
        }
    }
}
