/*
 * Builds an in-memory hardware model for Program to query. Core objects are created through the
 * working context's CoreContext, linked by full relation names, given attributes and registered
 * with the AddressService for input and output ranges on the CPU. The constructor lays out the
 * CPU's rack and local modules, an IO system with a head module and three drive modules, and a
 * drive unit whose drive sits behind a virtual slave. The helpers build on each other: Item
 * creates and parents, Module and HeadItem add links and attributes, Profidrive and
 * DriveTelegramItem tag telegrams, and Addresses registers ranges. PlugTorqueTelegram reuses them
 * after construction.
 */
using System;
using Siemens.Automation.Basics;
using Siemens.Automation.ObjectFrame;
using Siemens.Welrator.HwConfiguration.Basics.Basics;
using Siemens.Welrator.HwConfiguration.Basics.Utilities.Addresses;
using Siemens.Welrator.HwConfiguration.BusinessLogic.Constants.AttributeValues;
using Siemens.Welrator.HwConfiguration.Model;

namespace DOSelectorExample
{
    /// <summary>
    /// The host's part: a small hardware configuration in the stand-in's working context. A CPU with local modules
    /// (TM PosInput with 2 channels, TM Count with 1 channel, TM Timer, onboard HSC and onboard DI/DQ), and a PROFINET
    /// IO system with an ET 200SP head module (PROFIdrive telegram and telegram 750, telegram 391, telegram 1) and a
    /// StartDrive drive behind a virtual slave (telegrams 105, 750 and 391).
    /// </summary>
    public class SampleConfiguration
    {
        /// <summary>
        /// Full relation names passed to Link. Parent–child wiring uses DeviceItems and Elements
        /// together with CoreObject.ParentRelation.
        /// </summary>
        public const string DeviceItems = "Siemens.Automation.DomainModel.HWObjectData.DeviceItems";
        public const string Elements = "Siemens.Automation.DomainModel.HWObjectData.Elements";
        public const string Container = "Siemens.Automation.DomainModel.BaseDeviceItemData.Container";
        public const string Target = "Siemens.Automation.ObjectFrame.CoreObject.Target";
        public const string Heads = "Siemens.Welrator.HwConfiguration.Model.DeviceItemBaseData.Heads";
        public const string Controller = "Siemens.Welrator.HwConfiguration.Model.DeviceItemBaseData.Controller";
        public const string VirtualSlave = "Siemens.Welrator.HwConfiguration.Model.DeviceItemBaseData.VirtualSlave";
        public const string LogicallyDependentItems = "Siemens.Welrator.HwConfiguration.Model.DeviceItemBaseData.LogicallyDependentItems";
        public const string HeadModules = "Siemens.Welrator.HwConfiguration.Model.MastersystemData.HeadModules";
        public const string Mastersystems = "Siemens.Welrator.HwConfiguration.Model.ConfigDeviceData.Mastersystems";

        /// <summary>
        /// Each ioch ties a channel number to an address relative to the item's own base. The
        /// timer's IB0.1 and QB1.0 on base byte 60 are Program's bits 481 (60 × 8 + 1) and 488 (61
        /// × 8).
        /// </summary>
        private const string TimerChannels = "<iodevtypes><device><channels><channel no=\"0\"/><channel no=\"1\"/><channel no=\"2\"/><channel no=\"3\"/></channels></device></iodevtypes>";
        private const string TimerTelegram = "<freetels><iotg>"
            + "<ioch no=\"0\" type=\"IX_DI.0\"><iopt data=\"ACTVAL\" addr=\"IB0.0\"/></ioch><ioch no=\"1\" type=\"IX_DI.1\"><iopt data=\"ACTVAL\" addr=\"IB0.1\"/></ioch>"
            + "<ioch no=\"2\" type=\"QX_DO.0\"><iopt data=\"SETVAL\" addr=\"QB1.0\"/></ioch><ioch no=\"3\" type=\"QX_DO.1\"><iopt data=\"SETVAL\" addr=\"QB1.1\"/></ioch></iotg></freetels>";
        private const string OnboardChannels = "<iodevtypes><device><channels><channel no=\"0\" name=\"DI_0\" pin=\"1\"/><channel no=\"1\" name=\"DQ_0\" pin=\"21\"/></channels></device></iodevtypes>";
        private const string OnboardTelegram = "<freetels><iotg><ioch no=\"0\" type=\"IX_MI.0\"><iopt data=\"ACTVAL\" addr=\"IB0.2\"/></ioch>"
            + "<ioch no=\"1\" type=\"QX_CAM.0\"><iopt data=\"SETVAL\" addr=\"QB0.3\"/></ioch></iotg></freetels>";
        private const string DriveChannels = "<iodevtypes><device><channels><channel no=\"0\" name=\"Probe_1\" pin=\"X122.1\"/><channel no=\"1\" name=\"Probe_2\" pin=\"X122.2\"/></channels></device></iodevtypes>";
        private const string DriveTelegram = "<freetels><iotg><ioch no=\"0\" type=\"IX_MI.0\"><iopt data=\"ACTVAL\" addr=\"IB4.0\"/></ioch>"
            + "<ioch no=\"1\" type=\"IX_MI.1\"><iopt data=\"ACTVAL\" addr=\"IB4.1\"/></ioch></iotg></freetels>";

        /// <summary>
        /// Both services are loaded in the constructor before any helper runs; Item needs the core
        /// context and Addresses needs the address service.
        /// </summary>
        private readonly CoreContext m_Context;
        private readonly AddressService m_Addresses;

        public SampleConfiguration()
        {
            // WorkingContext comes first, because both services are loaded from its DLC manager.
            WorkingContext = new WorkingContext();
            m_Context = (CoreContext)WorkingContext.DlcManager.Load(CoreContext.DlcName);
            m_Addresses = (AddressService)WorkingContext.DlcManager.Load(AddressService.DlcName);

            // the PLC station: rack with CPU, onboard functions and local modules
            CoreObject station = Item(null, "PLC_1 station", "S71500.Station");
            CoreObject rack = Item(station, "Rack_0", "S71500.Rack");
            // Cpu is assigned before any Module call, since Module compares its parent with Cpu
            // and Addresses registers every range against Cpu.
            Cpu = Item(rack, "PLC_1", "S71500.CPU", typeof(S7ControllerTargetData));
            Cpu.Link(Container, rack);
            // Arguments after the subtype: an optional ident number, then input start and byte
            // count, then output start and byte count. HSC_1 takes 16 input bytes and 12 output
            // bytes, both starting at 1000.
            Hsc = Module(Cpu, "HSC_1", "S71500.CPU.OnboardHSC", 0x0103u, 1000, 16, 1000, 12);
            OnboardDio = Module(Cpu, "DI 16/DQ 16_1", "S71500.CPU.OnboardDigitalIO", null, 1100, 2, 1100, 2);
            Xml(OnboardDio, OnboardChannels, OnboardTelegram);
            // The technology modules get -1 for both directions, so Addresses registers nothing
            // for them; their ranges sit on the channel submodules created under them.
            TmPosInput = Module(rack, "TM PosInput 2_1", "S71500.TM.TMPosInput", null, -1, 0, -1, 0);
            TmPosInputSub = Module(TmPosInput, "TM PosInput 2_1 channels", "", 0x0203u, 0, 32, 0, 24);
            TmCount = Module(rack, "TM Count 1x24V_1", "S71500.TM.TMC", null, -1, 0, -1, 0);
            TmCountSub = Module(TmCount, "TM Count 1x24V_1 channel", "", 0x0102u, 40, 16, 40, 12);
            TmTimer = Module(rack, "TM Timer DIDQ_1", "S71500.TM.Timer", null, -1, 0, -1, 0);
            TmTimerSub = Module(TmTimer, "TM Timer DIDQ_1 channels", "", null, 60, 4, 60, 4);
            Xml(TmTimerSub, TimerChannels, TimerTelegram);
            // Module adds Controller only for direct children of Cpu, so these rack modules are
            // linked here, each also getting OperatingModeGeneral as a one-element array.
            foreach (CoreObject tm in new[] { TmPosInput, TmCount, TmTimer })
            {
                tm.Link(Controller, Cpu);
                tm.SetAttribute("OperatingModeGeneral", new ArrayAccess<uint>(1u));
            }

            // the PROFINET IO system
            IoSystem = Item(null, "PROFINET IO-System", "PN.IOSystem");
            IoSystem.SetAttribute("PositionNumber", 100);
            station.Link(Mastersystems, IoSystem);

            // ET 200SP with PROFIdrive telegrams in its modules
            CoreObject etStation = Item(null, "ET200SP_1", "ET200SP.Rack");
            // Head is assigned before any HeadItem call, because HeadItem links every item it
            // creates to Head.
            Head = Item(etStation, "IM 155-6 PN ST", "ET200SP.IM.PN", typeof(HeadDeviceItemData));
            Head.Link(Container, etStation);
            Head.SetAttribute("MC_DriveConfiguration", 0x1000u);
            IoSystem.Link(HeadModules, Head);
            // Drive modules sit at positions 1 to 3. Drive_2 holds telegrams 3 and 750 at bytes
            // 200 and 220. Drive_3's telegram 391 gets only DriveTelegram and addresses, not
            // Profidrive. Drive_4 holds telegram 1 at 260 until PlugTorqueTelegram adds a 750.
            DriveModule = HeadItem(etStation, "Drive_2", 1);
            DriveTelegram3 = HeadItem(DriveModule, "Standard telegram 3", 1);
            Profidrive(DriveTelegram3, 3, 200, 18, 200, 10);
            DriveTelegram750 = HeadItem(DriveModule, "Torque telegram 750", 2);
            Profidrive(DriveTelegram750, 750, 220, 8, 220, 6);
            Drive39xModule = HeadItem(etStation, "Drive_3", 2);
            Drive39xTelegram = HeadItem(Drive39xModule, "Telegram 391", 1);
            Drive39xTelegram.SetAttribute("DriveTelegram", 391);
            Addresses(Drive39xTelegram, 240, 8, 240, 8);
            SecondDriveModule = HeadItem(etStation, "Drive_4", 3);
            SecondDriveTelegram = HeadItem(SecondDriveModule, "Standard telegram 1", 1);
            Profidrive(SecondDriveTelegram, 1, 260, 4, 260, 4);

            // StartDrive: drive unit with control unit and PROFINET interface, the drive behind a virtual slave
            DriveUnit = Item(null, "S120_1", "S120.DriveUnit");
            CoreObject controlUnit = Item(DriveUnit, "CU320-2 PN", "S120.CU");
            CoreObject pnInterface = Item(controlUnit, "PROFINET interface_1", "Internal.IODevice");
            // The control unit's interface joins the IO system. The drive is reached through the
            // virtual slave's Target link, and the telegrams are children of the virtual slave,
            // not of the drive.
            IoSystem.Link(HeadModules, pnInterface);
            CoreObject virtualSlave = Item(null, "Drive_1 virtual slave", "Internal.VirtualSlave");
            controlUnit.Link(VirtualSlave, virtualSlave);
            StartDrive = Item(null, "Drive_1", "S120.ServoDrive");
            StartDrive.SetAttribute("MC_DriveConfiguration", 0x02u);
            virtualSlave.Link(Target, StartDrive);
            CoreObject telegrams = Item(virtualSlave, "Drive_1 telegrams", "S120.Telegrams");
            // Telegram bases are 300, 320 and 340; only 391 also gets channel and telegram XML.
            StartDriveTelegram105 = DriveTelegramItem(telegrams, "Standard telegram 105", 105, 300, 20, 300, 20);
            StartDriveTelegram750 = DriveTelegramItem(telegrams, "Torque telegram 750", 750, 320, 8, 320, 6);
            StartDriveTelegram391 = DriveTelegramItem(telegrams, "Telegram 391", 391, 340, 8, 340, 8);
            Xml(StartDriveTelegram391, DriveChannels, DriveTelegram);
        }

        public IWorkingContext WorkingContext { get; }
        public CoreObject Cpu { get; }
        public CoreObject Hsc { get; }
        public CoreObject OnboardDio { get; }
        public CoreObject TmPosInput { get; }
        public CoreObject TmPosInputSub { get; }
        public CoreObject TmCount { get; }
        public CoreObject TmCountSub { get; }
        public CoreObject TmTimer { get; }
        public CoreObject TmTimerSub { get; }
        public CoreObject IoSystem { get; }
        public CoreObject Head { get; }
        public CoreObject DriveModule { get; }
        public CoreObject DriveTelegram3 { get; }
        public CoreObject DriveTelegram750 { get; }
        public CoreObject Drive39xModule { get; }
        public CoreObject Drive39xTelegram { get; }
        public CoreObject SecondDriveModule { get; }
        public CoreObject SecondDriveTelegram { get; }
        public CoreObject DriveUnit { get; }
        public CoreObject StartDrive { get; }
        public CoreObject StartDriveTelegram105 { get; }
        public CoreObject StartDriveTelegram750 { get; }
        public CoreObject StartDriveTelegram391 { get; }

        /// <summary>
        /// Plugs a new telegram-750 submodule into a module of the head module, as the host does on an edit.
        /// </summary>
        public CoreObject PlugTorqueTelegram(CoreObject module, int input, int output)
        {
            // Uses the same position 2 and 8/6-byte sizes as Drive_2's 750 submodule, and
            // additionally links the new item to Head as a logically dependent item, a link the
            // constructor never makes.
            CoreObject telegram = HeadItem(module, "Torque telegram 750", 2);
            Profidrive(telegram, 750, input, 8, output, 6);
            Head.Link(LogicallyDependentItems, telegram);
            return telegram;
        }

        private CoreObject Item(CoreObject parent, string name, string subtype, Type modelType = null)
        {
            // Uses DeviceItemData when no model type is given. Items without a parent, such as the
            // stations, IO system, virtual slave and drive, are left unlinked as roots.
            CoreObject item = m_Context.CreateObject(modelType ?? typeof(DeviceItemData), name, subtype);
            if (parent != null)
            {
                parent.Link(DeviceItems, item);
                parent.Link(Elements, item);
                item.Link(CoreObject.ParentRelation, parent);
            }
            return item;
        }

        /// <summary>
        /// Links Controller only when the parent is Cpu, sets the ident number only when one is
        /// given, and skips each address direction with a negative start.
        /// </summary>
        private CoreObject Module(CoreObject parent, string name, string subtype, uint? identNumber, int input, int inputBytes, int output, int outputBytes)
        {
            CoreObject module = Item(parent, name, subtype);
            if (parent == Cpu)
            {
                module.Link(Controller, Cpu);
            }
            if (identNumber.HasValue)
            {
                module.SetAttribute("PnSubmoduleIdentNumber", identNumber.Value);
            }
            Addresses(module, input, inputBytes, output, outputBytes);
            return module;
        }

        /// <summary>
        /// Every head item gets a position number and a Heads link to Head, including telegram
        /// submodules nested inside a drive module.
        /// </summary>
        private CoreObject HeadItem(CoreObject parent, string name, int position)
        {
            CoreObject item = Item(parent, name, "ET200SP.DeviceItem");
            item.SetAttribute("PositionNumber", position);
            item.Link(Heads, Head);
            return item;
        }

        private CoreObject DriveTelegramItem(CoreObject parent, string name, int telegram, int input, int inputBytes, int output, int outputBytes)
        {
            // Tags the item with its telegram number and links it to DriveUnit as Target before
            // registering its ranges.
            CoreObject item = Item(parent, name, "S120.Telegram");
            item.SetAttribute("DriveTelegram", telegram);
            item.Link(Target, DriveUnit);
            Addresses(item, input, inputBytes, output, outputBytes);
            return item;
        }

        private void Profidrive(CoreObject submodule, uint telegram, int input, int inputBytes, int output, int outputBytes)
        {
            // The telegram number doubles as the submodule ident number, so standard telegram 3
            // gets ident 3.
            submodule.SetAttribute("PnAPI", 0x3A00u);
            submodule.SetAttribute("PnSubmoduleIdentNumber", telegram);
            Addresses(submodule, input, inputBytes, output, outputBytes);
        }

        /// <summary>
        /// A negative start skips that direction. The length is passed as 8 × bytes, so telegram
        /// 3's 18 input bytes become 144.
        /// </summary>
        private void Addresses(CoreObject addressee, int input, int inputBytes, int output, int outputBytes)
        {
            if (input >= 0) m_Addresses.Add(addressee, Cpu, IoType.Input, input, 8 * inputBytes);
            if (output >= 0) m_Addresses.Add(addressee, Cpu, IoType.Output, output, 8 * outputBytes);
        }

        /// <summary>
        /// Stores both texts as attributes; only the timer submodule, the onboard DI/DQ and
        /// StartDrive telegram 391 receive them.
        /// </summary>
        private static void Xml(CoreObject item, string channels, string telegram)
        {
            item.SetAttribute("U7T_TFIO_DEFINITION_LB", channels);
            item.SetAttribute("U7T_PN_PARAM_TELEGRAM_XML_LB", telegram);
        }
    }
}
