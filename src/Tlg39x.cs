/*
 * Turns drive and TM submodules that carry a 391, 392 or 393 telegram into address-providing
 * objects, with one raw telegram per timer DI or DQ channel. Browsing starts either from a parent
 * through GetCollection2 or from an address module through its linked heads, and both lead to the
 * private GetBrowsables. That method walks the head's container and tries each non-TM element and
 * its children through CreateTlg39x. CreateTlg39x reads the telegram id from the submodule and
 * looks it up in a static table of channel counts and bit offsets. It then computes a bit address
 * for each channel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation;
using System.Windows.Forms;
using Siemens.Automation.Basics;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class Tlg39x : AddressProvidingObject, Siemens.Welrator.Tech.Base.DOSelector.Openness.IOpennessChannelRelevant
    {
        /// <summary>
        /// Additional data for 39x telegram, describing channel counts for TM Timer/DI or DQ
        /// </summary>
        class TlgInfo
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="timerDiCount"></param>
            /// <param name="timerDqCount"></param>
            /// <param name="timerDiOfsFirstBit"></param>
            /// <param name="timerDqOfsFirstBit"></param>
            public TlgInfo( uint timerDiCount, uint timerDqCount, uint timerDiOfsFirstBit, uint timerDqOfsFirstBit)
            {
                TimerDiCount = timerDiCount;
                TimerDiOfsFirstBit = timerDiOfsFirstBit;
                TimerDqCount = timerDqCount;
                TimerDqOfsFirstBit = timerDqOfsFirstBit;
            }

            /// <summary>
            /// count of TM Timer/DI channels
            /// </summary>
            public uint TimerDiCount { get; private set; }

            /// <summary>
            /// count of TM Timer/DQ channels
            /// </summary>
            public uint TimerDqCount { get; private set; }

            /// <summary>
            /// Location of first Bit for TM Timer/DI within Address.StartAddress / Address.DataLenght 
            /// </summary>
            public uint TimerDiOfsFirstBit { get; private set; }

            /// <summary>
            /// Location of first Bit for TM Timer/DQ within Address.StartAddress / Address.DataLenght 
            /// </summary>
            public uint TimerDqOfsFirstBit { get; private set; }
        }

        /// <summary>
        /// all Tlg39x Infos mapped by TelegramIds
        /// </summary>
        static Dictionary<int, TlgInfo> TlgInfoMap;
        /// <summary>
        /// Only these three telegram ids are mapped, and each has DI timer channels but no DQ timer
        /// channels. Any other id makes CreateTlg39x return null.
        /// </summary>
        static Tlg39x()
        {
            TlgInfoMap = new Dictionary<int, TlgInfo>();
            TlgInfoMap.Add(391, new TlgInfo(2, 0, 24, 24));
            TlgInfoMap.Add(392, new TlgInfo(6, 0, 24, 24));
            TlgInfoMap.Add(393, new TlgInfo(8, 0, 24, 24));
        }

        /// <summary>
        /// The id of the DI (MIP timer) channels, handed as the DiDq filter value.
        /// </summary>
        internal enum Directions : uint { MIPTimer = 65536 }

        public Tlg39x()
        {

        }

        private Tlg39x(DeviceItem item)
            : base(item)
        {
        }

        /// <summary>
        /// The output address must be present, because its parent becomes the telegram id source.
        /// The id getter is set only when that parent is non-null.
        /// </summary>
        private Tlg39x(HeadDeviceItem head, DeviceItem module, List<AddressObject> addresses)
            : this(module)
        {
            RawTelegram rawTelegram = new RawTelegram();
            { rawTelegram.Input = addresses.Find(AddressObject.IsInput);}
            { rawTelegram.Output = addresses.Find(AddressObject.IsOutput); }
            var addressParent = rawTelegram.Output.Parent;
            if (addressParent != null)
            {
                rawTelegram.IdGetter = GetTelegramId;
                rawTelegram.IdCoreObject = addressParent;
            }
            rawTelegram.Name = module.Name;
            rawTelegram.NamingDeviceItem = module;
            rawTelegram.HeadNamingCoreObject = head.CoreObject;
            RawTelegrams.Add(rawTelegram);
        }

        internal override IBrowsableCollection GetCollection2(IBrowsable parent, IBrowsingFilter filter)
        {
            // The filter is rewritten to compare each candidate's telegram id, as read by
            // GetTelegramId, with the allowed ids.
            var exprGenerator = new ExpressionTreeGenerator(TelegramIsValid);

            if (filter != null)
                filter = filter.GetExpressionTree(exprGenerator) as IBrowsingFilter;

            var drv = parent as DeviceObject;
            // If the parent is a DeviceObject, its core object serves as the head and it is passed
            // on as headItem, so new objects inherit its FirstAncestor.
            var head = drv == null ? new HeadDeviceItem(parent):new HeadDeviceItem(drv.CoreObject);

            return GetBrowsables(head, null, drv, filter);
        }

        internal override IBrowsableCollection Children
        {
            get
            {
                // Children are the DI/DQ bits derived from this object's raw telegrams.
                return new DiDqBit().GetCollection2(this, null);
            }
        }

        internal override BrowsableCollection GetBrowsables(DeviceItem module)
        {
            BrowsableCollection result = new BrowsableCollection();
            // Modules whose linked parent is a TM are skipped entirely.
            if (!module.LinkedParent.IsTm)
            {
                HeadDeviceItem head = null;
                foreach (DeviceItem submodule in module.LinkedHeads)
                {
                    head = new HeadDeviceItem(submodule.CoreObject);
                    // headItem is null on this path, so the created objects get no FirstAncestor.
                    result.Add(GetBrowsables(head, module, null), false);
                }
            }

            return result;
        }

        /// <summary>
        /// Full type name of head data objects, compared against each element's core object type.
        /// </summary>
        private const string m_HeadModuleTypeString = "Siemens.Welrator.HwConfiguration.Model.HeadDeviceItemData";

        private BrowsableCollection GetBrowsables(HeadDeviceItem head, DeviceItem addressSubmodule, DeviceObject headItem, IBrowsingFilter curFilter = null)
        {
            BrowsableCollection ret = new BrowsableCollection();
            if (head == null) return ret;
            DeviceItem container = head.LinkedContainer;
            if (container == null) return ret;
            // LinkedElements includes module of the container
            List<DeviceItem> listTelegram = container.LinkedElements.FindAll(x => x.IsTm == false);
            foreach (DeviceItem submodule in listTelegram)
            {
                // The head module could be inconsistently anchored into a device module and module
                // For example, the EF_BA_PRODINT block is inserted into the CPU
                // in such case, the head module is not considered to be a start drive module
                if (submodule.CoreObject.GetObjectType().FullName == m_HeadModuleTypeString)
                    continue;
                List<AddressObject> addresses = new List<AddressObject>();
                // Each child of the element is tried as its own 39x telegram.
                foreach (DeviceItem tm in submodule.LinkedElements)
                {
                    var tlg = CreateTlg39x(submodule, tm, headItem, curFilter);
                    if (tlg != null) ret.Add(tlg);
                }
                
                addresses.AddRange(submodule.LinkedAddresses);
                // The element itself is also tried when it carries exactly one input and one
                // output address.
                if (addresses.FindAll(AddressObject.IsOutput).Count == 1
                    && addresses.FindAll(AddressObject.IsInput).Count == 1) 
                {
                    var tlg = CreateTlg39x(submodule, submodule, headItem, curFilter);
                    if (tlg != null) ret.Add(tlg);
                }
            }

            return ret;
        }

        /// <summary>
        /// Gets the telegram id of the given address parent
        /// </summary>
        /// <param name="addressParent">Core object of the address parent</param>
        /// <returns>Telegram id or -1 if no telegram id is available</returns>
        private static int GetTelegramId(ICoreObject addressParent)
        {
            // The drive telegram property is used when set. Otherwise, for StartDrive or TM
            // PROFINET APIs, the low 16 bits of the submodule ident number are used, unless they
            // are 0xffff: 0x00010187 gives 0x0187, which is 391.
            DeviceItem dItem = new DeviceItem(addressParent);
            if (dItem == null) return -1;
            int telID = dItem.DriveTelegram;
            if (telID == -1)
            {
                if (dItem.PnAPI == (uint)DriveObject.ProfinetComponentApi.StartDrive
                    || dItem.PnAPI == (uint)DriveObject.ProfinetComponentApi.Tm)
                {
                    var submoduleNumber = dItem.PnSubmoduleIdentNumber & 0xffff;
                    if (submoduleNumber < 0xffff)
                    {
                        telID = (int)submoduleNumber;
                    }
                }
            }
            return telID;
        }


        private static bool TelegramIsValid(IBrowsable browsable, IList<int> allowedIds)
        {
            var id = GetTelegramId((browsable as DriveObject).DeviceItem.CoreObject);
            return allowedIds.Contains(id);
        }

        /// <summary>
        /// Returns null when the filter rejects the submodule, when the submodule lacks exactly two
        /// addresses, or when its telegram id is not in TlgInfoMap.
        /// </summary>
        private Tlg39x CreateTlg39x(DeviceItem module, DeviceItem submodule, DeviceObject headItem, IBrowsingFilter curFilter)
        {
            var driveObject = new DriveObject(submodule);
            if (curFilter != null && curFilter.MatchesFilter(driveObject) == false)
                return null;
            List<AddressObject> addresses = submodule.LinkedAddresses;

            if (addresses.Count != 2)
                return null;

            // The object is keyed to the outer module, while the addresses and telegram id come
            // from the submodule.
            var tlg = new Tlg39x(module);// New additional object handles AdressObject of one module
            if (headItem != null)
            {
                tlg.FirstAncestor = headItem.FirstAncestor;
            }

            int telID = GetTelegramId(submodule.CoreObject);
            TlgInfo tlgInfo;
            if (!TlgInfoMap.TryGetValue(telID, out tlgInfo))
                return null;

            for (uint iDiCh = 0; iDiCh < tlgInfo.TimerDiCount; ++iDiCh)
            {
                var telegramDO = new RawTelegram();
                telegramDO.RadioButtonValue = "6"; // to match WinCC expression "strcmp(@TMS_OrgDOType, "6") == 0").
                { telegramDO.Input = addresses.Find(AddressObject.IsInput); }
                { telegramDO.Output = addresses.Find(AddressObject.IsOutput); }
                telegramDO.ChCountGetter = x => 0u;
                telegramDO.Channel = iDiCh;
                telegramDO.Name = "Channel " + iDiCh.ToString();
                telegramDO.IdCoreObject = submodule.CoreObject;
                telegramDO.IdGetter = GetTelegramId;
                telegramDO.NamingDeviceItem = module;
                // The bit address counts bits from the input start address plus the DI offset. For
                // telegram 391 with an input start of 10, channels 0 and 1 get 8*10+24+0 = 104 and
                // 105.
                telegramDO.DiDqBitAddress = 8 * (uint)telegramDO.Input.StartAddress + tlgInfo.TimerDiOfsFirstBit + iDiCh;
                if (module.LinkedController == null)
                {
                    // Without a linked controller, the first linked head names the channel, so the
                    // module must then have at least one head.
                    telegramDO.HeadNamingCoreObject = module.LinkedHeads[0].CoreObject;
                }
                else
                {
                    telegramDO.HeadNamingCoreObject = module.LinkedController.CoreObject;
                }

                tlg.RawTelegrams.Add(telegramDO);
            }

            for (uint iDqCh = 0; iDqCh < tlgInfo.TimerDqCount; ++iDqCh)
            {
                var telegramDO = new RawTelegram();
                telegramDO.RadioButtonValue = "5"; // to match WinCC expression "strcmp(@TMS_OrgDOType, "5") == 0").
                { telegramDO.Input = addresses.Find(AddressObject.IsInput); }
                { telegramDO.Output = addresses.Find(AddressObject.IsOutput); }
                telegramDO.ChCountGetter = x => 0u;
                telegramDO.Channel = iDqCh;
                telegramDO.Name = "Channel " + iDqCh.ToString();
                telegramDO.IdCoreObject = submodule.CoreObject;
                telegramDO.IdGetter = GetTelegramId;
                telegramDO.NamingDeviceItem = module;
                // DQ channels count from the output start address with the DQ offset instead.
                telegramDO.DiDqBitAddress = 8 * (uint)telegramDO.Output.StartAddress + tlgInfo.TimerDqOfsFirstBit + iDqCh;
                if (module.LinkedController == null)
                {
                    telegramDO.HeadNamingCoreObject = module.LinkedHeads[0].CoreObject;
                }
                else
                {
                    telegramDO.HeadNamingCoreObject = module.LinkedController.CoreObject;
                }

                tlg.RawTelegrams.Add(telegramDO);
            }

            return tlg;
        }
    }
}
