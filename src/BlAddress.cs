/*
 * Holds the Input or Output byte address of a selection and keeps the rest of the container in
 * step with it. A picked object becomes the Selectable, whose address object yields the core
 * object and a per-channel start address. A typed byte number is instead resolved to a module,
 * then to the channel of a selectable on that module whose byte range contains it. It is then
 * resolved to the one selectable that also agrees with the other address, which is pushed to the
 * axis, device, telegram and related entries before update events fire. Change notifications from
 * the address container are forwarded to OnChange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.Basics;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Welrator.HwConfiguration.Basics.Utilities;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    public class BlAddress : BlObject
    {
        /// <summary>
        /// Last byte address typed in; AsString shows it when no core object is resolved.
        /// </summary>
        uint m_CurrentAddress;

        private BlAddress(BlContainer blContainer, IDOSelectorDataProvider provider, string name) : base(name, blContainer, provider) 
        {
            this.ReadOnly = false;
        }

        internal static BlAddress CreateInput(BlContainer blContainer, IDOSelectorDataProvider provider)
        {
            return new BlAddress(blContainer, provider, "Input");
        }

        internal static BlAddress CreateOutput(BlContainer blContainer, IDOSelectorDataProvider provider)
        {
            return new BlAddress(blContainer, provider, "Output");
        }

        internal AddressObject Address
        {
            get 
            {
                if (this.Selectable != null)
                {
                    return this.Selectable.GetAddress(this.Name);
                }
                else
                {
                    // With nothing picked, an empty address is returned so callers never get null:
                    // core object null, start -1, length 0.
                    return new AddressObject();
                }
            }
        }

        public ICoreObject CoreObject
        {
            get 
            { 
                return Address.CoreObject;
            }
        }

        public int StartAddress
        {
            get 
            {
                AddressObject address = Address;
                // Length is in bits and split evenly over the channels. Example: start 256, length
                // 64, 2 channels, channel 1 gives 64/8/2*1 = 4, so 260. A channel at or above the
                // count adds nothing.
                return (int)(address.StartAddress 
                                + ((Channel < ChannelCount) 
                                    ? (address.Length / 8 / ChannelCount * Channel)
                                    : 0));
            }
        }

        internal string AsString
        {
            get
            {
                if (CoreObject == null) { return m_CurrentAddress.ToString(); /* bei Eingabe eingeschränkter Adresse */ }

                return StartAddress.ToString();
            }
        }

        internal override Type Type
        {
            get { return GetType(); }
        }

        internal override void UpdateFromPicker(object o)
        {
            // Unsubscribe from the old address before replacing Selectable, because Address is
            // derived from it; the new address is subscribed afterwards. Both steps are skipped
            // for internal use.
            if (!InternalUse)
            {
                this.Address.UnsubscribeObjectChanged(OnAddressChanged);
            }
            this.Selectable = o as Selectable;
            if (!InternalUse)
            {
                this.Address.SubscribeObjectChanged(OnAddressChanged);
            }
            this.PropertyValue = this;
        }

        internal override void UpdateFromAdapter(object o)
        {
            if (o == null)
            {
                BlContainer.UpdateFromPicker(null);
            }
            else if (o is string)
            {
                // Convert.ToUInt32 throws on text that is not a non-negative number. The byte
                // number is turned into a bit address for the module lookup, so 10 becomes 80.
                m_CurrentAddress = System.Convert.ToUInt32(o);
                uint bitAddress = m_CurrentAddress * 8;
                DeviceItem addressModule = FindModuleFromBitAddress(bitAddress);

                // With no module at that address, this entry and the Axis, Device and TelegramId
                // entries are cleared, and no update events are raised.
                if (addressModule == null)
                {
                    UpdateFromPicker(null);
                    foreach (string name in new string[] { "Axis", "Device", "TelegramId" })
                    {
                        BlContainer[name].UpdateFromPicker(null);
                    }
                    return;
                }

                List<Selectable> selectables = GetSelectablesFromModule(addressModule, bitAddress);

                // Picks the first selectable whose channel range holds the typed byte; if none
                // does, this entry is cleared.
                UpdateFromPicker(selectables.Find(ContainsCurrentAddress));

                List<Selectable> correspondingObjs = selectables.FindAll(IsCorrespondingObject);

                Selectable correspondingObj = null;
                // With several matches, a choice is made only when both Input and Output are set;
                // otherwise nothing is chosen and the dependent entries are cleared below.
                if (correspondingObjs.Count == 1)
                {
                    correspondingObj = correspondingObjs.First();
                }
                else if (correspondingObjs.Count > 1)
                {
                    if ((BlContainer["Output"].Value as BlAddress != null)
                        && (BlContainer["Input"].Value as BlAddress != null))
                    {
                        correspondingObj = correspondingObjs.First();
                    }
                }

                if (correspondingObj == null)
                {
                    // Input and Output are left as they are here, so the address just typed stays.
                    foreach (string name in new string[] { "Axis", "Device", "TelegramId", "ToDoSyncService", "TorqueObject" })
                    {
                        BlContainer[name].UpdateFromPicker(correspondingObj);
                    }
                }
                else
                {
                    foreach (string name in new string[] { "Axis", "Device", "TelegramId", "Input", "Output", "ToDoSyncService", "TorqueObject" })
                    {
                        // This entry is skipped because it was already set from the typed address
                        // above.
                        if (this.Name != name) { BlContainer[name].UpdateFromPicker(correspondingObj); }
                    }
                }
                // Only Axis, this entry and TelegramId raise slave update events, followed by the
                // master adapter.
                foreach (string name in new string[] { "Axis", this.Name, "TelegramId" })
                {
                    (BlContainer.MasterAdapter[name] as SlaveAdapter).RaiseUpdateEvent(this, new PropertyAdapterUpdateEventArgs());
                }
                BlContainer.MasterAdapter.RaiseUpdateEvent();
            }
        }

        private void OnAddressChanged(object sender, EventArgs e)
        {
            OnChange(sender, e as Siemens.Automation.ObjectFrame.Events.CoreObjectEventArgs);
        }

        private bool ContainsCurrentAddress(Selectable selectable)
        {
            AddressObject address = selectable.GetAddress(this.Name);
            int startaddress = address.StartAddress;
            int length = address.Length;
            uint channelcount = selectable.ChannelCount;
            uint channel = selectable.Channel;
            // An int length divided by a uint channel count is computed in long. Example: start
            // 256, length 64 bits, 2 channels, channel 1 gives 4 bytes from 260, so addresses 260
            // to 263 match.
            long channellength = length / 8 / channelcount;
            long channelstartaddress = startaddress + (channellength * channel);

            return (channelstartaddress <= m_CurrentAddress) && (m_CurrentAddress < channelstartaddress + channellength);
        }

        private bool IsCorrespondingObject(Selectable selectable) 
        {
            // An unset Input or Output places no constraint; a set one must match in both core
            // object and channel.
            BlAddress input = BlContainer["Input"].Value as BlAddress;
            if (input != null)
            {
                if ((selectable.GetAddress("Input").CoreObject != input.Address.CoreObject)
                    || (selectable.Channel != input.Channel))
                {
                    return false;
                }
            }
            BlAddress output = BlContainer["Output"].Value as BlAddress;
            if (output != null)
            {
                if ((selectable.GetAddress("Output").CoreObject != output.Address.CoreObject)
                    || (selectable.Channel != output.Channel))
                {
                    return false;
                }
            }
            return true;
        }

        private List<Selectable> GetSelectablesFromModule(DeviceItem addressModule,
            uint bitaddress = uint.MaxValue)
        {
            List<Selectable> allSelectables = new List<Selectable>();
            DriveObjectListHandler driveObjectListHandler = new DriveObjectListHandler();
            var searchList = driveObjectListHandler.GetSearchListForAddress();
            // Search-list entries are tried in order, and the first that yields selectables on
            // this module wins. The candidate list keeps growing across entries, so a later filter
            // also sees earlier candidates.
            foreach (DriveObject driveObject in searchList)
            {
                foreach (IBrowsable browsable in driveObject.GetBrowsables(addressModule))
                {
                    DriveObject driveObj = browsable as DriveObject;
                    if (driveObj is TmModuleBase)
                    {
                        foreach (IBrowsable child in driveObj.Children)
                        {
                            if (child is Selectable) { allSelectables.Add(child as Selectable); }
                        }
                    }
                    else if ((driveObj is OutputModule) || (driveObj is NormModule))
                    {
                        foreach (IBrowsable child in driveObj.Children)
                        {
                            if (child is Selectable) { allSelectables.Add(child as Selectable); }
                        }
                    }
                    else if (driveObj is Selectable)
                    {
                        allSelectables.Add(driveObj as Selectable);
                    }
                }
                // Keeps only selectables whose address of this entry's kind lies on the given
                // module.
                List<Selectable> correspondingSelectables = allSelectables.FindAll
                    (x => (x.GetAddress(this.Name).CoreObject == addressModule.CoreObject));
                if (correspondingSelectables.Count > 0)
                {
                    return correspondingSelectables;
                }
            }
            return new List<Selectable>();
        }
    }
}
