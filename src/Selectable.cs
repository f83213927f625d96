/*
 * Wraps one RawTelegram as a browsable drive object based on the telegram's output item. It
 * exposes the telegram's naming, channel and torque data and computes input and output start
 * addresses for each channel. GetSelectables passes every telegram of an address-providing parent
 * to a creator delegate, which can reject one by returning null, and copies the parent drive
 * object's FirstAncestor onto each accepted item. The openness channel methods report scaled
 * addresses and the channel number from the same telegram.
 */
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.ObjectFrame;
using Siemens.Welrator.Tech.Base.DOSelector.Openness;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
	internal class Selectable : DriveObject, IOpennessChannelHelper
	{
		#region Fields

		/// <summary>
		/// A creator returns null to drop a telegram; TelegramDrive.Create does so for a telegram
		/// without an output or one that fails the filter.
		/// </summary>
		protected internal delegate Selectable CreaterDelegate(RawTelegram telegram, IBrowsingFilter curFilter);

		private RawTelegram m_Telegram;

		#endregion Fields

		#region Constructors

		public Selectable()
		{
		}

		/// <summary>
		/// Requires telegram.Output, whose core object becomes this drive object's item.
		/// </summary>
		protected internal Selectable(RawTelegram telegram)
			: base(new DeviceItem(telegram.Output.CoreObject))
		{
			m_Telegram = telegram;
		}

		#endregion Constructors

		#region Properties

		public uint ChannelCount => m_Telegram.ChannelCount;

		public uint Channel => m_Telegram.Channel;

		public DeviceItem NamingDeviceItem => m_Telegram.NamingDeviceItem;

		public ICoreObject HeadNamingCoreObject => m_Telegram.HeadNamingCoreObject;

		public RawTelegram Telegram => m_Telegram;

		public int DOType => m_Telegram.DOType;

        public ICoreObject TorqueCoreObject
        {
            get
            {
                return m_Telegram.TorqueCoreObject;
            }
            internal set
            {
                m_Telegram.TorqueCoreObject = value;
            }
        }

        public IBrowsable Device => DeviceItem.Parent as IBrowsable;

		public uint InputAddress => StartAddress(Telegram.Input, Telegram.ChannelCount, Telegram.Channel);

		public uint OutputAddress => StartAddress(Telegram.Output, Telegram.ChannelCount, Telegram.Channel);

		internal bool ShowAllModules { get; set; }

		internal DeviceItem TorqueRootNamingDeviceItem => m_Telegram.TorqueRootNamingDeviceItem;

        #endregion Properties

        #region Methods

        protected static IBrowsableCollection GetSelectables(IBrowsable parent, Selectable.CreaterDelegate creater, IBrowsingFilter curFilter)
        {
            BrowsableCollection res = new BrowsableCollection();
            AddressProvidingObject device = parent as AddressProvidingObject;
            if (device != null)
            {
                foreach (RawTelegram telegram in device.RawTelegrams)
                {
                    Selectable item = creater(telegram, curFilter);
                    if (item != null)
                    {
                        DriveObject driveObj = parent as DriveObject;
                        if (driveObj != null)
                            item.FirstAncestor = driveObj.FirstAncestor;
                        res.Add(item);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// An unknown scope or a missing address gives a new empty AddressObject instead of null.
        /// </summary>
        public AddressObject GetAddress(string scope)
		{
			AddressObject res = null;
			if (scope == "Input")
			{
				res = m_Telegram.Input;
			}
			if (scope == "Output")
			{
				res = m_Telegram.Output;
			}
			return res ?? new AddressObject();
		}

		protected override string GetName()
		{
			return m_Telegram.Name;
		}

		/// <summary>
		/// Writes the channel's start address multiplied by eight and returns true only for inputs;
		/// any other io type leaves -1 and returns false. Example: start 10 gives 80.
		/// </summary>
		public virtual bool GetAddress(ChannelIoType ioType, out int address)
		{
			address = -1;
			bool isInput = false;
			switch (ioType)
			{
				case ChannelIoType.Input:
					address = (int)InputAddress * 8;
					isInput = true;
					break;
				case ChannelIoType.Output:
					address = (int)OutputAddress * 8;
					isInput = false;
					break;
			}
			return isInput;
		}

		public int GetChannelNumber()
		{
			return (int)m_Telegram.Channel;
		}

		/// <summary>
		/// When channel is below channelCount, adds an equal integer share of the address length
		/// for each channel; out-of-range channels use the plain start. Example: start 100, length
		/// 64, 4 channels, channel 2: 64/8/4*2 = 4, which gives 104.
		/// </summary>
		private static uint StartAddress(AddressObject address, uint channelCount, uint channel)
		{
			return (uint)(address.StartAddress
					+ ((channel < channelCount) ? address.Length / 8 / channelCount * channel : 0));
		}

		#endregion Methods
	}
}
