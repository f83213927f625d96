/*
 * Holds a single input or output bit address and ties it to a DiDqBit found under TmTimer or
 * Tlg39x browsables of the module that owns the bit. Typed text is kept as entered and resolved to
 * a module, then to a bit. A resolved bit is pushed into the Axis, Device, TelegramId, Input and
 * Output entries, and update events are raised for all of them. While selected, the entry listens
 * for changes on the telegram's input and output core objects.
 */
using System;
using System.Collections.Generic;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.Basics;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Welrator.HwConfiguration.Basics.Utilities.Addresses;
using Siemens.Welrator.HwConfiguration.Basics.Utilities;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    public class BlBitAddress : BlObject
    {
        /// <summary>
        /// Text exactly as typed, returned by AsString while nothing is selected.
        /// </summary>
        private string m_CurrentAddress;

        public BlBitAddress(BlContainer blContainer, IDOSelectorDataProvider provider, string name) : base(name, blContainer, provider) 
        {
            this.ReadOnly = false;
        }

        internal static BlBitAddress CreateInput(BlContainer blContainer, IDOSelectorDataProvider provider)
        {
            return new BlBitAddress(blContainer, provider, "BitAddressInput");
        }

        internal static BlBitAddress CreateOutput(BlContainer blContainer, IDOSelectorDataProvider provider)
        {
            return new BlBitAddress(blContainer, provider, "BitAddressOutput");
        }

        public string AsString
        {
            get
            {
                // UpdateFromPicker and OnChange set PropertyValue to this entry, so the cast reads
                // this entry's own telegram.
                if (this.Selectable == null || this.PropertyValue == null) { return m_CurrentAddress; }

                return (this.PropertyValue as BlBitAddress).Telegram.DiDqBitAddress.ToString();
            }
        }

        public int BitAddress
        {
            get
            {
                // -1 means no bit is selected.
                if (this.Selectable == null || this.PropertyValue == null) { return -1; }

                return (int)(this.PropertyValue as BlBitAddress).Telegram.DiDqBitAddress;
            }
        }     

        public bool XMLFileUsage
        {
            get
            {
                if (Selectable == null) { return false; }
                if (!(Selectable is DiDqBit)) { return false; }

                return (Selectable as DiDqBit).XMLFileUsage;
            }
        }

        internal override Type Type
        {
            get { return this.GetType(); }
        }

        internal override void UpdateFromPicker(object o)
        {
            // Subscriptions are dropped while the old Telegram is still reachable through
            // Selectable.
            if (this.Selectable != null)
            {
                UnsubscribeChanged(Telegram.Input.CoreObject);
                UnsubscribeChanged(Telegram.Output.CoreObject);
            }
            // Rejects anything that is not a DiDqBit allowed for this entry's I/O type. It also
            // rejects a bit whose address is uint.MaxValue, the marker ConvertFromString sets on
            // its fallback match. A rejected value leaves this entry empty.
            if ((o as DiDqBit == null) || !(o as DiDqBit).IsAllowedIOType(Name) || (o as DiDqBit).Telegram.DiDqBitAddress == uint.MaxValue)
            {
                this.Selectable = null;
                this.PropertyValue = this;
                return;
            }
            this.Selectable = o as Selectable;
            SubscribeChanged(Telegram.Input.CoreObject);
            SubscribeChanged(Telegram.Output.CoreObject);

            this.PropertyValue = this;
        }

        internal override void UpdateFromAdapter(object o)
        {
            if (o == null)
            {
                this.BlContainer.UpdateFromPicker(null);
            }
            else if (o is string)
            {
                m_CurrentAddress = o as string;
                // The text is taken directly as a bit address, unlike BlAddress, which multiplies
                // a byte number by 8; non-numeric text throws.
                uint bitAddress = System.Convert.ToUInt32(o);
                DeviceItem addressModule = FindModuleFromBitAddress(bitAddress);

                if (addressModule == null)
                {
                    if (Selectable != null)
                    {
                        UnsubscribeChanged(Telegram.Input.CoreObject);
                        UnsubscribeChanged(Telegram.Output.CoreObject);
                    }
                    this.Selectable = null;
                    this.PropertyValue = this;
                    foreach (string name in new string[] { "Axis", "Device", "TelegramId" })
                    {
                        this.BlContainer[name].UpdateFromPicker(null);
                    }
                    return;
                }

                // A fallback match carries the uint.MaxValue marker, so the call below leaves this
                // entry empty while the other entries are still set from it.
                object found = ConvertFromString(addressModule, bitAddress);

                // With no bit on the module, only this entry is cleared; the other entries keep
                // their values.
                if (found == null)
                {
                    if (Selectable != null)
                    {
                        UnsubscribeChanged(Telegram.Input.CoreObject);
                        UnsubscribeChanged(Telegram.Output.CoreObject);
                    }
                    this.Selectable = null;
                    this.PropertyValue = this;
                    return;
                }
                
                this.UpdateFromPicker(found);

                foreach (string name in new string[] { "Axis", "Device", "TelegramId", "Input", "Output" })
                {
                    this.BlContainer[name].UpdateFromPicker(found);
                }
                // Update events go to every entry set above and to this one, then to the master
                // adapter.
                foreach (string name in new string[] { "Axis", "Device", "TelegramId", "Input", "Output", Name })
                {
                    (this.BlContainer.MasterAdapter[name] as SlaveAdapter).RaiseUpdateEvent(this, new PropertyAdapterUpdateEventArgs());
                }
                BlContainer.MasterAdapter.RaiseUpdateEvent();
            }
        }

        protected internal override void OnChange(object sender, Automation.ObjectFrame.Events.CoreObjectEventArgs e)
        {
            // Re-storing itself refreshes the value before the update event; unlike BlAxis, the
            // adapter rather than this entry is passed as the sender.
            PropertyValue = this;
            SlaveAdapter adapter = (BlContainer.MasterAdapter[Name] as SlaveAdapter);
            ExtendedPropertyAdapterUpdateEventArgs args = new ExtendedPropertyAdapterUpdateEventArgs();
            args.CoreObjectEventArgs = e;
            adapter.RaiseUpdateEvent(adapter, args);
        }

        private object ConvertFromString(DeviceItem addressModule, uint bitAddress)
        {
            BrowsableCollection browsables = GetBrowsablesFromModule(addressModule, bitAddress);

            List<DiDqBit> allDOs = new List<DiDqBit>();
            foreach (var child in browsables)
            {
                DriveObject driveObj = child as DriveObject;
                // Only bits under TmTimer or Tlg39x objects are considered.
                if ((driveObj is TmTimer) || (driveObj is Tlg39x))
                {
                    foreach (var item in driveObj.Children)
                    {
                        if (item is DiDqBit) { allDOs.Add(item as DiDqBit); }
                    }
                }
            }
            // The first choice is a bit with exactly this address and an allowed I/O type; failing
            // that, any allowed bit on the same module is taken.
            DiDqBit di = allDOs.Find(x => ((x.Telegram.DiDqBitAddress == bitAddress) && x.IsAllowedIOType(Name)));
            if (di == null)
            {
                di = allDOs.Find(x => ((x.CoreObject == addressModule.CoreObject) && x.IsAllowedIOType(Name)));
                if (di != null)
                {
                    // The fallback bit's telegram is changed in place: its address and channel get
                    // the uint.MaxValue marker.
                    di.Telegram.DiDqBitAddress = uint.MaxValue;
                    di.Telegram.Channel = uint.MaxValue;
                    di.Telegram.ChCountGetter = delegate { 
                        return 1; }; 
                    //this means more than one channel is already in display string; ChCount = 1 inspires to continue as normal (no "channel-high")
                }
            }
            return di;
        }

        private BrowsableCollection GetBrowsablesFromModule(DeviceItem addressModule, uint bitaddress)
        {
            BrowsableCollection result = new BrowsableCollection();

            DriveObjectListHandler driveObjectListHandler = new DriveObjectListHandler();
            var searchList = driveObjectListHandler.GetSearchListForBitAddress();
            // Browsables from every search-list entry are merged into one collection.
            foreach (DriveObject driveObject in searchList)
            {
                result.Add(driveObject.GetBrowsables(addressModule), false);
            }
            return result;
        }
    }
}
