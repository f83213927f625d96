/*
 * Supplies the drive-object selector with what it reads about a drive: the working context and CPU
 * root taken from a SampleConfiguration, the allowed telegram ids, fixed input and output
 * addresses and an encoder count. The class also implements the encoder-data interface itself, so
 * one instance answers both interfaces.
 */
using Siemens.Automation.Basics;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.UI.Controls;
using Siemens.Welrator.Tech.Base.DOSelector;

namespace DOSelectorExample
{
    /// <summary>
    /// The host's data provider of a technology object whose actor drive sits at the given addresses.
    /// </summary>
    public class ActorDataProvider : IDOSelectorDataProvider3, IActorInterfaceEncoderData
    {
        /// <summary>
        /// Program passes -1 for both addresses with no encoders for the editor jobs, and 300/300
        /// with 2 encoders for the encoder job, which is StartDrive telegram 105's range.
        /// </summary>
        public ActorDataProvider(SampleConfiguration configuration, int[] allowedTelegramIds, int inputAddress, int outputAddress, int encoders)
        {
            WorkingContext = configuration.WorkingContext;
            Root = configuration.Cpu;
            AllowedTelegramIds = allowedTelegramIds;
            InputAddress = inputAddress;
            OutputAddress = outputAddress;
            NrOfEncoders = encoders;
        }

        public IWorkingContext WorkingContext { get; }
        public ICoreObject Root { get; }
        /// <summary>
        /// Fixed answers: browsing goes through a dialog, and no simulated dialogs or drive-object
        /// control facade are supplied, so those three stay null.
        /// </summary>
        public bool BrowseInDialog { get { return true; } }
        public int[] AllowedTelegramIds { get; }
        public IPickerDialog SimulatedPickerDialog { get { return null; } }
        public IPickerDialog SimulatedInputDialog { get { return null; } }
        public IControlFacade DriveObjectControlFacade { get { return null; } }
        public int InputAddress { get; }
        public int OutputAddress { get; }
        public int NrOfEncoders { get; }

        /// <summary>
        /// Returns this instance, because the class itself implements the encoder interface; the
        /// addresses and NrOfEncoders above are what the caller gets.
        /// </summary>
        public IActorInterfaceEncoderData GetEncoderData() { return this; }
    }
}
