/*
 * Tests the address resolver that MasterAdapter builds for the sample CPU in both directions: from
 * Openness browsables of modules and channels to addresses, and from bit addresses back to
 * browsables through the same object cast to IObjectResolver. Each test gets a fresh
 * SampleConfiguration, and browsables come from the Openness support DLC loaded by type name in
 * the constructor. Addresses that match nothing give null, false or -1, and only a CPU may be
 * passed to GetAddressResolver.
 */
using System;
using DOSelectorExample;
using Siemens.Automation.Basics.Browsing;
using Siemens.Welrator.HwConfiguration.Basics.Services.Openness;
using Siemens.Welrator.Tech.Base.DOSelector.Openness;
using Xunit;
using ChannelIoType = Siemens.Welrator.Tech.Base.DOSelector.Openness.ChannelIoType;

namespace Siemens.Welrator.Tech.Base.DOSelector.Tests
{
    /// <summary>
    /// The Openness address resolver of a CPU.
    /// </summary>
    public class OpennessResolverTests
    {
        private readonly SampleConfiguration m_Configuration = new SampleConfiguration();
        private readonly IAddressResolver m_Resolver;
        private readonly IObjectResolver m_Objects;
        private readonly IHwcnOpennessBrowsableSupport m_Openness;

        public OpennessResolverTests()
        {
            m_Resolver = MasterAdapter.GetAddressResolver(m_Configuration.Cpu, m_Configuration.WorkingContext);
            // The resolver also has to implement IObjectResolver; if the cast fails, the
            // constructor throws and every test fails.
            m_Objects = (IObjectResolver)m_Resolver;
            m_Openness = (IHwcnOpennessBrowsableSupport)m_Configuration.WorkingContext.DlcManager.Load("Siemens.Welrator.HwConfiguration.Basics.Services.Openness.HwcnOpennessBrowsableSupport");
        }

        private IBrowsable Openness(Siemens.Automation.ObjectFrame.ICoreObject coreObject)
        {
            return m_Openness.GetOpennessDeviceItemBrowsable(coreObject);
        }

        private void AssertChannel(IBrowsable channel, Siemens.Automation.ObjectFrame.ICoreObject module, int number)
        {
            Siemens.Automation.ObjectFrame.ICoreObject coreObject;
            ChannelType type;
            Siemens.Welrator.HwConfiguration.Basics.Services.Openness.ChannelIoType ioType;
            int channelNumber;
            // Channel information must be found, but only the owning module and the channel number
            // are compared; the channel type and IO type are not checked.
            Assert.True(m_Openness.GetOpennessChannelInformation(channel, out coreObject, out type, out ioType, out channelNumber));
            Assert.Same(module, coreObject);
            Assert.Equal(number, channelNumber);
        }

        [Fact]
        public void ResolvesAddressesOfModulesAndChannels()
        {
            int address, input, output;

            // A module on its own resolves to its start byte address, 200 for the telegram 3
            // module.
            Assert.True(m_Resolver.ResolveAddress(Openness(m_Configuration.DriveTelegram3), out address));
            Assert.Equal(200, address);
            // The two-module overload takes the input address from the first module and the output
            // address from the second, 200 and 300 here.
            Assert.True(m_Resolver.ResolveAddresses(Openness(m_Configuration.DriveTelegram3), Openness(m_Configuration.StartDriveTelegram105), out input, out output));
            Assert.Equal(200, input);
            Assert.Equal(300, output);
            // With a channel index, the expected value is a bit address: channel 1 of the PosInput
            // submodule gives 16 * 8 = 128.
            Assert.True(m_Resolver.ResolveAddress(Openness(m_Configuration.TmPosInputSub), 1, out address));
            Assert.Equal(16 * 8, address);
            IBrowsable channel = m_Openness.GetOpennessChannelBrowsable(m_Configuration.TmTimerSub, ChannelType.Technology, Siemens.Welrator.HwConfiguration.Basics.Services.Openness.ChannelIoType.Complex, 3);
            // Technology channel 3 of the timer submodule has its output at bit 60 * 8 + 9 = 489.
            Assert.True(m_Resolver.ResolveChannelAddress(channel, ChannelIoType.Output, out address));
            Assert.Equal(60 * 8 + 9, address);
        }

        [Fact]
        public void ResolvesModulesAndChannelsFromBitAddresses()
        {
            int channelIndex;

            // Bit 200 * 8 + 17 = 1617 lies inside the telegram 3 module, which starts at byte 200,
            // so a bit past the module's first byte still finds that module.
            Assert.Same(Openness(m_Configuration.DriveTelegram3), m_Objects.InputModule(200 * 8 + 17));
            Assert.Same(Openness(m_Configuration.StartDriveTelegram105), m_Objects.OutputModule(300 * 8));
            // The telegram 105 module is found both as an output module and as an input/output
            // module at its output start, bit 2400.
            Assert.Same(Openness(m_Configuration.StartDriveTelegram105), m_Objects.InputOutputModule(300 * 8));
            // This overload also reports the channel index, 1 for bit 128.
            Assert.Same(Openness(m_Configuration.TmPosInputSub), m_Objects.InputModule(16 * 8, out channelIndex));
            Assert.Equal(1, channelIndex);
            // Input channel 1 sits at bit 481 and output channel 2 at bit 488 in the same timer
            // submodule.
            AssertChannel(m_Objects.Channel(true, 60 * 8 + 1), m_Configuration.TmTimerSub, 1);
            AssertChannel(m_Objects.Channel(false, 60 * 8 + 8), m_Configuration.TmTimerSub, 2);
        }

        [Fact]
        public void AddressesThatNoModuleOrChannelUsesAnswerNothing()
        {
            int address, channelIndex;

            // A negative address returns null in the same way as an unused one, without throwing.
            Assert.Null(m_Objects.InputModule(40000));
            Assert.Null(m_Objects.OutputModule(-8));
            Assert.Null(m_Objects.InputOutputModule(40000));
            Assert.Null(m_Objects.InputModule(40000, out channelIndex));
            // A miss also sets the channel index to -1.
            Assert.Equal(-1, channelIndex);
            // Bit 485 falls in the timer submodule's byte range, but no channel is at that bit, so
            // the result is null.
            Assert.Null(m_Objects.Channel(true, 60 * 8 + 5));
            Assert.False(m_Resolver.ResolveAddress(Openness(m_Configuration.TmTimerSub), 7, out address));
            // The CPU itself has no address, and a failed resolve still sets the out value, to -1.
            Assert.False(m_Resolver.ResolveAddress(m_Configuration.Cpu, out address));
            Assert.Equal(-1, address);
        }

        [Fact]
        public void OnlyACpuGetsAResolver()
        {
            // A head module, which is not a CPU, and null are both rejected with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => MasterAdapter.GetAddressResolver(m_Configuration.Head, m_Configuration.WorkingContext));
            Assert.Throws<ArgumentException>(() => MasterAdapter.GetAddressResolver(null, m_Configuration.WorkingContext));
        }
    }
}
