/*
 * Collects the address objects of a device item, its linked modules and their submodules, then
 * pairs input and output addresses into raw telegrams by matching telegram ids. The
 * address-gathering constructor fills Addresses, and a subclass constructor then calls Init. Init
 * splits the addresses into inputs and outputs, builds a RawTelegram for each uniquely matched
 * pair and leaves unmatched addresses in the single-object lists. GetCollection2 browses from a
 * parent to its head modules, asks the virtual GetDevices for candidate items and wraps each
 * through the virtual Create, so subclasses supply both. setTelegramName and addTorqueInformation
 * are hooks that subclasses can override.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Siemens.Automation.Basics;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.ObjectFrame;
using System.Linq;

#endregion

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class DeviceObject : AddressProvidingObject
    {
        protected const int TLG750 = 750;

        /// <summary>
        /// When bTorque is true, the three lists stay empty, so Init finds no addresses to pair.
        /// </summary>
        protected internal DeviceObject(DeviceItem item, bool bTorque = false) : base(item)
        {
            Modules = new List<DeviceItem>();
            Submodules = new List<DeviceItem>();
            Addresses = new List<AddressObject>();

            if (!bTorque)
            {
                // Modules is replaced by the linked list here, so the empty list assigned above
                // only remains when bTorque is true.
                Modules = item.LinkedDeviceItems;

                foreach (DeviceItem link in Modules)
                {
                    Addresses.AddRange(link.LinkedAddresses);
                    Submodules.AddRange(link.LinkedDeviceItems);
                }

                // Addresses holds the module addresses first, then those of each submodule in the
                // order the submodules were gathered.
                foreach (DeviceItem subMod in Submodules)
                {
                    Addresses.AddRange(subMod.LinkedAddresses);
                }
            }
        }

        /// <summary>
        /// Used by Create&lt;T&gt; for an instance whose only job is to dispatch to the overridden
        /// Create; it builds none of the lists that Init reads.
        /// </summary>
        protected DeviceObject()
        {
            UsesDOModel = false;
        }

        /// <summary>
        /// Reads Addresses, so it must run after the address-gathering constructor; subclass
        /// constructors call it there.
        /// </summary>
        protected void Init()
        {
            SingleInputObjects.AddRange(Addresses.FindAll(AddressObject.IsInput));
            SingleOutputObjects.AddRange(Addresses.FindAll(AddressObject.IsOutput));

            List<AddressObject> inputsToRemove = new List<AddressObject>();
            List<AddressObject> outputsToRemove = new List<AddressObject>();

            foreach (AddressObject output in SingleOutputObjects)
            {
                // An id of -1 means no telegram id was found for the output's parent, and such
                // outputs stay single.
                int tlgid = GetTelegramId(output.Parent);

                if (tlgid != -1)
                {
                    // Candidates are all inputs whose parent has the same id; for example, output
                    // id 3 with inputs of ids 3, 3 and 5 gives two candidates.
                    List<AddressObject> input = SingleInputObjects.FindAll(delegate(AddressObject address)
                    {
                        return tlgid == GetTelegramId(address.Parent);
                    });

                    // One candidate is taken directly; with several, only those sharing the
                    // output's parent are kept, and unless exactly one remains the output stays
                    // unpaired. In the example, the two id-3 inputs narrow to the one on the
                    // output's parent.
                    if ((input.Count == 1) || (input.Count > 1 && (input = input.FindAll(delegate(AddressObject address)
                    {
                        return address.Parent == output.Parent;
                    })).Count == 1))
                    {
                        // Without a linked target no telegram is built, because the head naming
                        // object comes from it.
                        if (DeviceItem.LinkedTarget != null)
                        {
                            RawTelegram telegram = new RawTelegram();
                            DeviceItem namingDeviceItem = new DeviceItem(output.Parent);
                            telegram.Input = input[0];
                            telegram.Output = output;
                            setTelegramName(ref telegram, namingDeviceItem);

                            telegram.HeadNamingCoreObject = DeviceItem.LinkedTarget.CoreObject;
                            telegram.NamingDeviceItem = namingDeviceItem;
                            // The telegram keeps the id method itself, so ids can be recomputed
                            // later from IdCoreObject, which is the output's parent.
                            telegram.IdGetter = GetTelegramId;
                            telegram.IdCoreObject = telegram.Output.Parent;

                            if (telegram.Input != null && telegram.Output != null)
                            {
                                addTorqueInformation(ref telegram);
                                RawTelegrams.Add(telegram);
                                // Paired addresses are only recorded here and removed after the
                                // loop, because removing from SingleOutputObjects while iterating
                                // over it would throw.
                                inputsToRemove.Add(telegram.Input);
                                outputsToRemove.Add(telegram.Output);
                            }
                        }
                    }
                }
            }

            // Whatever remains in the two single lists had no unique partner.
            SingleInputObjects.RemoveAll(delegate(AddressObject address)
            {
                return inputsToRemove.Contains(address);
            });

            SingleOutputObjects.RemoveAll(delegate(AddressObject address)
            {
                return outputsToRemove.Contains(address);
            });
        }

        internal string Name { get { return GetName(); } }
        protected IList<DeviceItem> Modules { get; private set; }
        protected List<DeviceItem> Submodules { get; private set; }
        protected List<AddressObject> Addresses { get; private set; }
        protected bool UsesDOModel { get; set; }

        protected virtual List<DeviceItem> GetDevices(DeviceItem master)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Builds a T through its parameterless constructor only to call its overridden Create, so
        /// T must override Create or the base version throws NotImplementedException.
        /// </summary>
        internal static DeviceObject Create<T>(DeviceItem item) where T : DeviceObject, new()
        {
            return new T().Create(item);
        }

        protected virtual DeviceObject Create(DeviceItem item)
        {
            throw new NotImplementedException();
        }

        protected virtual void setTelegramName(ref RawTelegram telegram, DeviceItem addressParent)
        {
            // With UsesDOModel, the name and torque root come from the parent of the address's
            // device item; otherwise they come from that item itself.
            telegram.Name = UsesDOModel ? addressParent.LinkedParent.Name : addressParent.Name;
            telegram.TorqueRootNamingDeviceItem = UsesDOModel ? addressParent.LinkedParent : addressParent;
        }

        protected virtual void addTorqueInformation(ref RawTelegram telegram) { }

        protected override string GetName()
        {
            if (DeviceItem == null || DeviceItem.LinkedTarget == null)
            {
                return null;
            }

            return DeviceItem.LinkedTarget.Name;
        }

        /// <summary>Returns the order number of a drive object</summary>
        protected override string GetOrderNumber()
        {
            return DeviceItem.LinkedTarget.OrderNumber;
        }

        /// <summary>
        /// A MastersystemData parent contributes its core object; any other parent is used as a
        /// core object directly.
        /// </summary>
        internal override IBrowsableCollection GetCollection2(IBrowsable parent, IBrowsingFilter filter)
        {
            BrowsableCollection collection = new BrowsableCollection();
            MastersystemData masterSystem = parent as MastersystemData;
            DeviceItem Item = new DeviceItem(masterSystem == null ? parent as ICoreObject : masterSystem.CoreObject);
            if (Item == null)
            {
                return collection;
            }

            List<DeviceItem> l_Modules = new List<DeviceItem>();

            // Each head module is expanded through the subclass GetDevices, and each result
            // becomes a new instance through Create.
            foreach (DeviceItem mod in Item.LinkedHeadModules)
            {
                l_Modules.AddRange(GetDevices(mod));
            }

            foreach (DeviceItem link in l_Modules)
            {
                DeviceObject info = this.Create(link);
                if (masterSystem != null)
                {
                    // FirstAncestor is copied only when browsing from a master system, while
                    // MsSubtype always comes from the parent's item.
                    info.FirstAncestor = masterSystem.FirstAncestor;
                }
                info.MsSubtype = Item.Subtype;
                // A null filter accepts every item.
                if (filter == null)
                {
                    collection.Add(info);
                }
                else
                {
                    if (filter.MatchesFilter(info) == true)
                    {
                        collection.Add(info);
                    }
                }
            }
            return collection;
        }

        /// <summary>
        /// Ids are looked up in this order: DriveTelegram, then MC_TelegramId. If both fail and the
        /// target subtype contains UploadProxy, items with the StartDrive or Tm API use the low 16
        /// bits of the submodule ident number.
        /// </summary>
        protected int GetTelegramId(ICoreObject idCoreObject)
        {
            DeviceItem DeviceModel = new DeviceItem(idCoreObject);
            int id = DeviceModel.DriveTelegram;
            if (-1 == id)
            {
                id = DeviceModel.MC_TelegramId;
            }

            if (-1 == id && DeviceItem.LinkedTarget != null && DeviceItem.LinkedTarget.Subtype.Contains("UploadProxy"))
            {
                if (DeviceModel.PnAPI == (uint)ProfinetComponentApi.StartDrive || DeviceModel.PnAPI == (uint)ProfinetComponentApi.Tm)
                {
                    // For example, an ident of 0x00010003 masks to 3, while a masked value of
                    // 0xFFFF is rejected and leaves -1.
                    uint SubModuleNoLean = DeviceModel.PnSubmoduleIdentNumber_NoLean & 0xFFFF;
                    if (SubModuleNoLean < 65535)
                    {
                        id = (int)SubModuleNoLean;
                    }
                }
            }
            return id;
        }
    }
}
