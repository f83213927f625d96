/*
 * Builds the selectable drive objects for onboard CPU counters, pulse outputs and timer DI/DQ
 * channels, for drives running 39x telegrams, and for drive devices with torque telegrams. Each
 * onboard class stores one creator delegate in its constructor and passes it, with a subtype
 * predicate, to the shared base helpers in both browse paths. The SDR classes collect virtual
 * slaves from the linked controller and pick the raw telegram whose id object is the requested
 * module. Each one then wraps that telegram as a TM timer. The torque classes leave device
 * discovery, object creation and address collection to PN and DP overrides that the base
 * constructor and GetCollection2 call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using Siemens.Automation.Basics;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.ObjectFrame;
using Siemens.Welrator.Tech.Base.DOSelector.Properties;


namespace Siemens.Welrator.Tech.Base.DOSelector
{
    #region OnboardTM
    internal class OnboardHSC : OnboardTM
    {
        private OnboardTMCreater OnboardHSCCreater;
        internal OnboardHSC()
        {
            // The creator keeps an item only if its telegram id byte value is 3 and it has exactly
            // one channel; every other item yields null. The channel count is written into the
            // shared _ChannelCount field by the submodule lookup, so the last call leaves its
            // value there.
            OnboardHSCCreater = delegate(DeviceItem item)
            {
                if (3 != GetTelegramIdBytes_NoLean(item.CoreObject))
                {
                    return null;
                }
                Selectable ret = null;
                DeviceItem tmDeviceItem;
                GetSubmoduleInformation2(item, out _ChannelCount, out tmDeviceItem);
                if (tmDeviceItem == null) return null;
                if (_ChannelCount == 1)
                {
                    // With a single channel, the telegram is built for channel 0 and named after
                    // the onboard item itself.
                    ret = TelegramDrive.Create(CreateRawTelegram(item, tmDeviceItem, 
                        0,  //channel
                        item.Name,  //name
                        new RawTelegram.TelegramIdGetter(GetTelegramId_NoLean),
                        new RawTelegram.ChannelCountGetter(GetChannelCount_NoLean)), null);
                }
                return ret;
            };
        }

        internal override IBrowsableCollection GetCollection2(IBrowsable parent, IBrowsingFilter filter)
        {
            // Both browse paths use the same subtype test and the same creator, so the results
            // differ only in how the base helpers walk the hardware.
            return GetCollectionInternal(parent, filter,
                delegate(DeviceItem x) { return x.Subtype == "S71500.CPU.OnboardHSC"; },
                OnboardHSCCreater);
        }

        internal override BrowsableCollection GetBrowsables(DeviceItem addressModule)
        {
            return GetBrowsables(addressModule, delegate(DeviceItem x)
                    {
                        return x.Subtype == "S71500.CPU.OnboardHSC";
                    },
                    OnboardHSCCreater);
        }

    }

    internal class OnboardPTO : OnboardTM
    {
        private OnboardTMCreater OnboardPTOCreater;
        internal OnboardPTO()
        {
            // This creator matches the HSC one except that it needs a telegram id byte value of 1
            // and reads the telegram id through the PTO-specific getter.
            OnboardPTOCreater = delegate(DeviceItem item)
            {
                if (1 != GetTelegramIdBytes_NoLean(item.CoreObject))
                {
                    return null;
                }
                Selectable ret = null;
                DeviceItem tmDeviceItem;
                GetSubmoduleInformation2(item, out _ChannelCount, out tmDeviceItem);
                if (tmDeviceItem == null) return ret;
                if (_ChannelCount == 1)
                {
                    ret = TelegramDrive.Create(CreateRawTelegram(item, tmDeviceItem, 0, item.Name,
                        new RawTelegram.TelegramIdGetter(GetTelegramIdPTO_NoLean),
                        new RawTelegram.ChannelCountGetter(GetChannelCount_NoLean)),null);
                }
                return ret;
            };
        }

        internal override IBrowsableCollection GetCollection2(IBrowsable parent, IBrowsingFilter filter)
        {
            return GetCollectionInternal(parent, filter,
                delegate(DeviceItem x) { return x.Subtype == "S71500.CPU.OnboardPulse"; },
                OnboardPTOCreater);
        }

        internal override BrowsableCollection GetBrowsables(DeviceItem addressModule)
        {
            return GetBrowsables(addressModule, delegate(DeviceItem x)
                    {
                        return x.Subtype == "S71500.CPU.OnboardPulse";
                    },
                    OnboardPTOCreater);
        }

    }

    /// <summary>
    /// Onboard timer type, but only for DI channels, not for TmDrive
    /// </summary>
    internal class OnboardTimerDIDQ : OnboardTM
    {
        private OnboardTMCreater OnboardTimerDIDQCreater;
        internal OnboardTimerDIDQ()
        {
            // The creator builds a TM timer from the CPU item. DI channels are chosen by the IX_MI
            // prefix and DQ channels by the QX_CAM prefix, and the two directions are fixed to MIP
            // timer and combined timer/DI-DQ transfer. Items that fail IsOnboardTimerDIDQ yield
            // null.
            OnboardTimerDIDQCreater =
                delegate(DeviceItem item)
                {
                    DeviceItem cpuItem = item;

                    if (!IsOnboardTimerDIDQ(cpuItem))
                    {
                        return null;
                    }

                    return TmTimerFactory.CreateTMTimer(cpuItem,
                    delegate(string x) { return x.StartsWith("IX_MI"); },
                    delegate(string x) { return x.StartsWith("QX_CAM"); },
                    delegate(ICoreObject x) { return (int)TmTimer.Directions.MIPTimer; },
                    delegate(ICoreObject x) { return (int)TmTimer.Directions.TimerAndDiDqTransfer; },
                    delegate(ref RawTelegram telegram, XmlNode channel)
                    {
                        // The channel XML node must carry "name" and "pin" attributes. A telegram
                        // named "T" on block "B", pin "P" becomes "T (B.P)", and that text is also
                        // shown as the channel display string.
                        string blockName = channel.Attributes["name"].Value;
                        string pinName = channel.Attributes["pin"].Value;
                        telegram.Name += " (" + blockName + "." + pinName + ")";
                        telegram.ChannelDisplayString = telegram.Name;

                        // Head naming uses the linked controller, so the CPU item must have one.
                        telegram.HeadNamingCoreObject = cpuItem.LinkedController.CoreObject;
                    }
                    , item);
                };
        }

        internal override IBrowsableCollection GetCollection2(IBrowsable parent, IBrowsingFilter filter)
        {
            return GetCollectionInternal(parent, filter,
                delegate(DeviceItem x) { return IsOnboardTimerDIDQ(x); },
                OnboardTimerDIDQCreater);
        }

        /// <summary>
        /// Only the subtype is checked here, but the creator re-runs the full IsOnboardTimerDIDQ
        /// check, so modules missing the definition strings still yield no timer.
        /// </summary>
        internal override BrowsableCollection GetBrowsables(DeviceItem addressModule)
        {
            return GetBrowsables(addressModule, delegate(DeviceItem x)
                    {
                        return x.Subtype == "S71500.CPU.OnboardDigitalIO";
                    },
                    OnboardTimerDIDQCreater);
        }

        private bool IsOnboardTimerDIDQ(DeviceItem addressModule)
        {
            if (addressModule == null || addressModule.Subtype != "S71500.CPU.OnboardDigitalIO")
            {
                //The Onboard TM object must be of sybtype "S71500.CPU.OnboardDigitalIO
                return false;
            }

            // Both the TFIO definition and the telegram XML must be non-empty, because the timer
            // is built from them.
            if (string.Empty == addressModule.U7T_TFIO_DEFINITION_LB
            || string.Empty == addressModule.U7T_PN_PARAM_TELEGRAM_XML_LB)
            {
                return false;
            }

            return true;
        }
    }
    #endregion OnboardTM

    #region Drive Group
    //######################################################################################
    /// <summary>
    /// HwObject wraps access to hardware configuration data for further use
    /// </summary>
    internal class S7ControllerTargetData : DriveObject
    {
        /// <summary>
        /// The object becomes its own FirstAncestor, so descendants that copy FirstAncestor from it
        /// can reach these callbacks and this context.
        /// </summary>
        public S7ControllerTargetData(ICoreObject item, GetToNameCallback toNameCallback, GetTelegramNameCallback telegramNameCallback, DOSelectorContextBase context)
            : base(new DeviceItem(item))
        {
            GetToNameCallback = toNameCallback;
            GetTelegramNameCallback = telegramNameCallback;
            FirstAncestor = this;
            GetDOSelectorContext = context;
        }

        /// <summary>
        /// Callback handed in by the creator and kept for descendants that reach this object
        /// through FirstAncestor.
        /// </summary>
        public GetToNameCallback GetToNameCallback { get; private set; }

        // delegate to get description of telegram
        public GetTelegramNameCallback GetTelegramNameCallback { get; private set; }

        // delegate to get telegram context (Onboard I/O, .. ?)
        public DOSelectorContextBase GetDOSelectorContext { get; private set; }

        protected override string GetName()
        {
            return DeviceItem.Name;
        }


    }
    #endregion Drive Group

    #region SDR with telegram 39x
    internal class SDRTlg39x : TelegramDrive, Siemens.Welrator.Tech.Base.DOSelector.Openness.IOpennessChannelRelevant
    {
        public SDRTlg39x() { }
        internal override IBrowsableCollection GetCollection2(IBrowsable parent, IBrowsingFilter filter)
        {
            // The incoming filter is rewritten into an expression tree evaluated with
            // DriveIsValid. A null filter stays null and lets every drive through.
            var treeGenerator = new ExpressionTreeGenerator(DriveIsValid);
            var varFilter = (filter == null) ? null : filter.GetExpressionTree(treeGenerator) as IBrowsingFilter;

            BrowsableCollection ret = new BrowsableCollection();

            // Only an AddressProvidingObject parent supplies raw telegrams; any other parent gives
            // an empty collection.
            if (parent is AddressProvidingObject)
            {
                foreach (var telegram in (parent as AddressProvidingObject).RawTelegrams)
                {
                    GetBrowsable(ref ret, telegram, varFilter);
                }
            }

            return ret;
        }
        /// <summary>
        /// Uses the same test as the onboard timer check, without the subtype condition.
        /// </summary>
        private bool IsValid39xTel(DeviceItem addressModule)
        {
            if (string.Empty == addressModule.U7T_TFIO_DEFINITION_LB
            || string.Empty == addressModule.U7T_PN_PARAM_TELEGRAM_XML_LB)
            {
                return false;
            }

            return true;
        }

        protected void GetBrowsable(ref BrowsableCollection result, RawTelegram telegram, IBrowsingFilter filter)
        {
            // TelegramDrive.Create applies the filter, so a drive that is rejected returns null
            // and adds nothing.
            var drive = Siemens.Welrator.Tech.Base.DOSelector.TelegramDrive.Create(telegram, filter);
            if (drive != null && IsValid39xTel(drive.DeviceItem))
            {
                // The telegram's own IdGetter serves as both direction getter, so both directions
                // follow the telegram id instead of fixed values.
                result.Add(
                    TmTimerFactory.CreateTMTimer(drive.DeviceItem,
                    delegate(string x) { return x.StartsWith("IX_MI"); },
                    delegate(string x) { return x.StartsWith("QX_CAM"); },
                    telegram.IdGetter, telegram.IdGetter,
                    delegate(ref RawTelegram x, XmlNode channel)
                    {
                        string blockName = channel.Attributes["name"].Value;
                        string pinName = channel.Attributes["pin"].Value;
                        // Unlike the onboard timer, the name is rebuilt from the channel alone:
                        // block "B" with pin "P" becomes "B (P)". The head name comes from the
                        // linked target, and the DO type is set to DO_NO_TM.
                        x.Name = blockName + " (" + pinName + ")";
                        x.ChannelDisplayString = x.Name;

                        x.HeadNamingCoreObject = drive.DeviceItem.LinkedTarget.CoreObject;
                        x.DOType = (int)EnumDOType.DO_NO_TM;
                    }
                    , drive.DeviceItem)
                    );
            }
        }
    }

    /// <summary>
    /// PN SDR
    /// </summary>
    internal class SDRTlg39xPN : SDRTlg39x
    {
        public SDRTlg39xPN() { }
        internal override BrowsableCollection GetBrowsables(DeviceItem module)
        {
            // PN virtual slaves hang one level below the controller, under each of its linked
            // device items.
            var virtualSlaves = new List<DeviceItem>();
            {
                DeviceItem linkedController = module.LinkedTarget;
                if (linkedController != null)
                {
                    foreach (var submodule in linkedController.LinkedDeviceItems)
                    {
                        virtualSlaves.AddRange(submodule.LinkedVirtualSlave);
                    }
                }
            }

            BrowsableCollection result = new BrowsableCollection();
            foreach (var virtualDrives in virtualSlaves)
            {
                var telegrams = DeviceObject.Create<StartDrivePnDevice>(virtualDrives).RawTelegrams;
                // Only the first telegram whose id object is this very module is used. Slaves
                // without telegrams, or without a match, add nothing.
                var drivePath = telegrams == null ? null : telegrams.FirstOrDefault(x => x.IdCoreObject == module.CoreObject);

                if (drivePath != null)
                {
                    // No filter is applied on this path.
                    GetBrowsable(ref result, drivePath, null);
                }
            }

            return result;
        }
    }
    #endregion SDR

    #region SDR with telegram 3
    /// <summary>
    /// DP SDR
    /// </summary>
    internal class SDRTlg39xDP : SDRTlg39x
    {
        public SDRTlg39xDP() { }
        internal override BrowsableCollection GetBrowsables(DeviceItem module)
        {
            var virtualSlaves = new List<DeviceItem>();
            {
                DeviceItem linkedController = module.LinkedTarget;
                if (linkedController != null)
                {
                    // For DP, virtual slaves come straight from the linked controller, with no
                    // submodule level in between.
                    virtualSlaves.AddRange(linkedController.LinkedVirtualSlave);
                }
            }

            BrowsableCollection result = new BrowsableCollection();
            foreach (var virtualDrives in virtualSlaves)
            {
                // The DP device type here is the one without torque data, and it is built directly
                // instead of through DeviceObject.Create.
                var telegrams = new StartDriveDpDevice_NoTorqueData(virtualDrives).RawTelegrams;
                var drivePath = telegrams == null ? null : telegrams.FirstOrDefault(x => x.IdCoreObject == module.CoreObject);

                if (drivePath != null)
                {
                    GetBrowsable(ref result, drivePath, null);
                }
            }

            return result;
        }
    }

    #endregion DP drive

    #region StartDrive Torque
    internal partial class StartDriveDeviceTorque : DeviceObject
    {
        public StartDriveDeviceTorque()
        {

        }

        /// <summary>
        /// GetAddressObjects fills Addresses and Modules through the PN or DP override before Init
        /// runs, so Init sees the collected addresses.
        /// </summary>
        protected StartDriveDeviceTorque(DeviceItem item, DeviceItem root)
                : base(item, true)
        {
            GetAddressObjects(item, root);
            Init();
        }

        /// <summary>
        /// The parent is expected to be a TorqueTelegramParent. Its core object is the master whose
        /// devices are listed, and its Root picks the submodule whose addresses each created object
        /// takes.
        /// </summary>
        internal override IBrowsableCollection GetCollection2(IBrowsable parent, IBrowsingFilter filter)
        {
            BrowsableCollection param = new BrowsableCollection();
            var folder = parent as TorqueTelegramParent;

            var deviceItem = new DeviceItem(folder.CoreObject);

            if (deviceItem == null)
            {
                return param;
            }
            List<DeviceItem> list = new List<DeviceItem>();
            list.AddRange(GetDevices(deviceItem));

            foreach (DeviceItem current in list)
            {
                // Create is the subclass factory, so each device becomes a PN or DP torque object
                // of the same kind as this one.
                DeviceObject item = this.Create(current, folder.Root);

                // With no filter every created object is kept; otherwise only those that match.
                if (filter == null)
                {
                    param.Add(item);
                }
                else
                {
                    if (filter.MatchesFilter(item))
                    {
                        param.Add(item);
                    }
                }
            }
            return param;
        }

        /// <summary>
        /// Set telegram name from the address parent
        /// </summary>
        /// <param name="telegram"></param>
        /// <param name="addressParent"></param>
        protected override void setTelegramName(ref RawTelegram telegram, DeviceItem addressParent)
        {
            // The telegram takes the name of the module that owns its addresses.
            telegram.Name = addressParent.Name;
        }
    }

    /// <summary>
    /// PN device
    /// </summary>
    internal class StartDriveDeviceTorquePN : StartDriveDeviceTorque
    {
        public StartDriveDeviceTorquePN()
        {

        }

        /// <summary>
        /// Constructor of StartDriveDeviceTorquePN for PN devices.
        /// </summary>
        /// <param name="item"></param>
        private StartDriveDeviceTorquePN(DeviceItem item, DeviceItem root)
                : base(item, root)
        {

        }


        /// <summary>
        /// Collects the virtual slaves under every linked device item of the master's linked
        /// controller, and returns an empty list when there is no controller.
        /// </summary>
        protected override List<DeviceItem> GetDevices(DeviceItem master)
        {
            List<DeviceItem> list = new List<DeviceItem>();
            var linkedController = master.LinkedTarget;
            if (linkedController != null)
            {
                foreach (var submodule in linkedController.LinkedDeviceItems)
                {
                    list.AddRange(submodule.LinkedVirtualSlave);
                }
            }

            return list;
        }

        protected override DeviceObject Create(DeviceItem item, DeviceItem root)
        {
            return new StartDriveDeviceTorquePN(item, root);
        }

        /// <summary>
        /// Get Addresses from Head
        /// </summary>
        /// <param name="item"></param>
        protected override void GetAddressObjects(DeviceItem item, DeviceItem root)
        {
            // Only submodules whose core object equals the root are taken. Each contributes its
            // own addresses, its child items (to Submodules) and itself (to Modules).
            foreach (DeviceItem submodule in item.LinkedDeviceItems)
            {
                if (submodule.CoreObject == root.CoreObject)
                {
                    Addresses.AddRange(submodule.LinkedAddresses);
                    Submodules.AddRange(submodule.LinkedDeviceItems);
                    Modules.Add(submodule);
                }
            }
            // This second pass adds the addresses of every entry in Submodules, including the
            // children just collected.
            foreach (DeviceItem submodule in Submodules)
            {
                Addresses.AddRange(submodule.LinkedAddresses);
            }
        }
    }

    /// <summary>
    /// DP device
    /// </summary>
    internal class StartDriveDeviceTorqueDP : StartDriveDeviceTorque
    {
        /// <summary>
        /// Submodules whose name contains this text divide the DP slave into per-drive groups.
        /// </summary>
        private const string DriveSeparator = "DriveSeparator";

        public StartDriveDeviceTorqueDP()
        {

        }

        /// <summary>
        /// Constructor of StartDriveDeviceTorqueDP for DP devices.
        /// </summary>
        /// <param name="item"></param>
        private StartDriveDeviceTorqueDP(DeviceItem item, DeviceItem root)
                : base(item, root)
        {

        }


        /// <summary>
        /// Returns the virtual slaves linked directly to the master's controller, or an empty list
        /// when there is none.
        /// </summary>
        protected override List<DeviceItem> GetDevices(DeviceItem master)
        {
            List<DeviceItem> list = new List<DeviceItem>();
            var linkedController = master.LinkedTarget;
            if (linkedController != null)
            {
                list.AddRange(linkedController.LinkedVirtualSlave);
            }
            return list;
        }

        protected override DeviceObject Create(DeviceItem item, DeviceItem root)
        {
            return new StartDriveDeviceTorqueDP(item, root);
        }
        /// <summary>
        /// Get Addresses from Head
        /// </summary>
        /// <param name="item"></param>
        protected override void GetAddressObjects(DeviceItem item, DeviceItem root)
        {

            // Submodules are sorted by position number so that the groups between separators
            // follow slot order.
            List<DeviceItem> submodules = item.LinkedDeviceItems;
            submodules.Sort((x, y) => x.PositionNumber - y.PositionNumber);
            List<DeviceItem> modulesSet = new List<DeviceItem>();

            // Takes the addresses and modules of the current group only if the group holds the
            // root, and reports whether it did.
            var action = new Func<bool>(() =>
            {
                var find = modulesSet.Find((x) => x.CoreObject == root.CoreObject);
                if (find != null)
                {
                    foreach (DeviceItem submodule in modulesSet)
                    {
                        Addresses.AddRange(submodule.LinkedAddresses);
                        Modules.Add(submodule);
                    }
                    return true;
                }
                return false;
            }
            );

            // For example, with slots A, B, separator, C, D and root C: group [A, B] has no root
            // and is cleared at the separator; then C and D are gathered, and the final call after
            // the loop takes C and D. Separators are never part of a group.
            foreach (DeviceItem submodule in submodules)
            {
                if (!submodule.Name.Contains(DriveSeparator))
                {
                    modulesSet.Add(submodule);
                }
                else
                {
                    // The first group that holds the root ends the search, so later groups are not
                    // examined.
                    if (action())
                    {
                        return;
                    }
                    modulesSet.Clear();
                }
            }

            // The last group has no separator after it, so it is checked once the loop ends.
            action();
        }

    }
    #endregion
}
