/*
 * Each test writes an Input, Output or bit address as a string into the adapted objects and reads
 * back the selected axis, device, telegram id and the other address of the selection. The
 * addresses and names come from the modules of SampleConfiguration. xUnit builds a new instance
 * for every test, so each test starts from a fresh configuration and an empty selection.
 */
using DOSelectorExample;
using Xunit;

namespace Siemens.Welrator.Tech.Base.DOSelector.Tests
{
    /// <summary>
    /// An I/O address or a bit address selects the drive object.
    /// </summary>
    public class AddressSelectionTests
    {
        /// <summary>
        /// One configuration per test instance, so renames and deletes in one test cannot leak into
        /// another.
        /// </summary>
        private readonly SampleConfiguration m_Configuration = new SampleConfiguration();
        private readonly IAdaptedObjects m_Objects;

        public AddressSelectionTests()
        {
            m_Objects = Host.CreateAdaptedObjects(m_Configuration);
        }

        /// <summary>
        /// Shorthand for the string form of a named field, so the asserts compare text as the
        /// editor shows it.
        /// </summary>
        private string this[string name]
        {
            get { return m_Objects[name].StringValue; }
        }

        [Fact]
        public void InputAddressSelectsTheTmChannelAndRaisesObjectChanged()
        {
            int changes = 0;
            // The handler is attached before the write, so the count covers only that write.
            m_Objects.ObjectChanged += (s, e) => changes++;

            m_Objects["Input"].StringValue = "16";

            Assert.Equal("PLC_1.TM PosInput 2_1.Channel 1", this["Axis"]);
            Assert.Same(m_Configuration.TmPosInputSub, m_Objects["Axis"].CoreObject);
            Assert.Equal("TM PosInput 2_1 []", this["Device"]);
            Assert.Equal("83", this["TelegramId"]);
            // The channel's other address is filled in from the selected channel, and the Output
            // field points at the same core object as the axis.
            Assert.Equal("16", this["Input"]);
            Assert.Equal("12", this["Output"]);
            Assert.Same(m_Configuration.TmPosInputSub, m_Objects["Output"].CoreObject);
            // A single ObjectChanged is expected for the one write, although axis, device,
            // telegram id and output all change.
            Assert.Equal(1, changes);
        }

        [Fact]
        public void OutputAddressOfAHeadModuleTelegramSelectsTheModuleAndItsTorqueTelegram()
        {
            m_Objects["Output"].StringValue = "205";

            Assert.Equal("IM 155-6 PN ST.Drive_2", this["Axis"]);
            Assert.Equal("Drive_2 []", this["Device"]);
            Assert.Equal("3", this["TelegramId"]);
            Assert.Equal("200", this["Input"]);
            // Torque data is no string field, so it is read as a property of the master adapter
            // behind the adapted objects.
            BlTorqueObject torque = (BlTorqueObject)Host.MasterAdapterOf(m_Objects)["TorqueObject"].PropertyValue;
            Assert.Same(m_Configuration.DriveTelegram750, torque.CoreObject);
            // Writing the head module's output address also takes the 750 telegram of the same
            // module as the torque object, with that telegram's input address.
            Assert.Equal(220, torque.InputAddress);
        }

        [Fact]
        public void TelegramOfAStartDriveBehindAVirtualSlaveIsNamedAfterTheDrive()
        {
            m_Objects["Input"].StringValue = "300";

            // Address 300 belongs to a telegram behind a virtual slave, and the axis name is built
            // from the drive name, not from a module path.
            Assert.Equal("Drive_1.Standard telegram 105", this["Axis"]);
            Assert.Equal("105", this["TelegramId"]);
            Assert.Equal("Drive_1 telegrams []", this["Device"]);
            BlTorqueObject torque = (BlTorqueObject)Host.MasterAdapterOf(m_Objects)["TorqueObject"].PropertyValue;
            Assert.Same(m_Configuration.StartDriveTelegram750, torque.CoreObject);
        }

        [Fact]
        public void OnboardHscIsFoundBeforeTheGenericModules()
        {
            m_Objects["Input"].StringValue = "1010";

            Assert.Equal("PLC_1.HSC_1", this["Axis"]);
            Assert.Equal("83", this["TelegramId"]);
            // The address resolves to the controller's own HSC, so the device shown is the
            // controller itself.
            Assert.Equal("PLC_1 []", this["Device"]);
        }

        [Fact]
        public void RenamedModuleRenamesTheAxisAndDeletedTelegramClearsIt()
        {
            m_Objects["Input"].StringValue = "200";
            int changes = 0;
            // Attached after the selection, so the selection's own change is not counted and only
            // the rename's is.
            m_Objects.ObjectChanged += (s, e) => changes++;

            m_Configuration.DriveModule.Name = "Axis_2";

            Assert.Equal("IM 155-6 PN ST.Axis_2", this["Axis"]);
            Assert.Equal(1, changes);

            // Deleting the selected telegram clears both the axis and the address that pointed at
            // it.
            m_Configuration.DriveTelegram3.Delete();

            Assert.Equal("", this["Axis"]);
            Assert.Equal("", this["Input"]);
        }

        [Fact]
        public void AddressThatNoModuleUsesClearsTheSelection()
        {
            // A real selection is made first, so the asserts show that an unknown address clears
            // it rather than that nothing had been set.
            m_Objects["Input"].StringValue = "300";

            m_Objects["Input"].StringValue = "5000";

            Assert.Equal("", this["Axis"]);
            Assert.Null(m_Objects["Axis"].CoreObject);
            Assert.Equal("", this["Device"]);
            // The unknown address text is kept, but there is no core object, and the telegram id
            // falls back to -1.
            Assert.Equal("-1", this["TelegramId"]);
            Assert.Equal("5000", this["Input"]);
            Assert.Null(m_Objects["Input"].CoreObject);
        }

        [Fact]
        public void AddressOfAnotherChannelThanTheOtherAddressSelectsNothing()
        {
            m_Objects["Input"].StringValue = "0";

            // Output 0 is still set from the first selection, and 16 belongs to another channel,
            // so no axis is chosen and the output address stays.
            m_Objects["Input"].StringValue = "16";

            Assert.Equal("", this["Axis"]);
            Assert.Equal("0", this["Output"]);
        }

        [Fact]
        public void ClearingAnAddressResetsEveryField()
        {
            m_Objects["Input"].StringValue = "16";

            // Null works like clearing: every field goes back to empty, and the telegram id to -1.
            m_Objects["Input"].StringValue = null;

            Assert.Equal("", this["Axis"]);
            Assert.Equal("", this["Output"]);
            Assert.Equal("-1", this["TelegramId"]);
        }

        [Fact]
        public void BitAddressSelectsTheTmTimerChannelOfItsDirection()
        {
            m_Objects["BitAddressInput"].StringValue = "481";

            Assert.Equal("PLC_1.TM Timer DIDQ_1.Channel 1", this["Axis"]);
            Assert.Equal("481", this["BitAddressInput"]);
            // A bit selects a channel, not a telegram, so the telegram id field holds a direction
            // id: 65536 here for the input bit.
            Assert.Equal("65536", this["TelegramId"]);
            Assert.Equal("60", this["Input"]);
            Assert.Same(m_Configuration.TmTimerSub, m_Objects["Axis"].CoreObject);

            // Writing the output bit replaces the input selection and switches the id to 65537.
            m_Objects["BitAddressOutput"].StringValue = "489";

            Assert.Equal("PLC_1.TM Timer DIDQ_1.Channel 9", this["Axis"]);
            Assert.Equal("65537", this["TelegramId"]);
        }

        [Theory]
        [InlineData("8802", "PLC_1.DI 16/DQ 16_1.Channel 2 (DI_0.1)", "65536")]
        [InlineData("1945", "IM 155-6 PN ST.Drive_3.Channel 1", "391")]
        [InlineData("2752", "S120_1.Telegram 391.Probe_1 (X122.1)", "391")]
        public void BitAddressSelectsOnboardTimerAndTelegram39xChannels(string bitAddress, string axis, string telegramId)
        {
            // One row each for an onboard DI channel, a telegram 391 channel of a head module and
            // a probe of a telegram 391; the first keeps the direction id and the other two report
            // 391.
            m_Objects["BitAddressInput"].StringValue = bitAddress;

            Assert.Equal(axis, this["Axis"]);
            Assert.Equal(bitAddress, this["BitAddressInput"]);
            Assert.Equal(telegramId, this["TelegramId"]);
        }

        [Fact]
        public void BitInsideAModuleThatIsNoChannelSelectsTheModuleWithoutChannel()
        {
            // Bit 481 lies in the TM Timer module but is no output channel, so the module itself
            // is selected without a channel, with output byte 60.
            m_Objects["BitAddressOutput"].StringValue = "481";

            Assert.Equal("PLC_1.TM Timer DIDQ_1", this["Axis"]);
            Assert.Equal("481", this["BitAddressOutput"]);
            Assert.Equal("60", this["Output"]);
        }

        [Fact]
        public void BitAddressThatNoModuleUsesClearsTheAxis()
        {
            m_Objects["BitAddressInput"].StringValue = "481";

            // The unknown bit text is kept while the axis clears and the id falls back to -1.
            m_Objects["BitAddressInput"].StringValue = "40000";

            Assert.Equal("", this["Axis"]);
            Assert.Equal("40000", this["BitAddressInput"]);
            Assert.Equal("-1", this["TelegramId"]);
        }
    }
}
