/*
 * Holds one pairing of an input and an output address, with the naming, head, torque and channel
 * data needed to show it as a selectable telegram. The constructor sets defaults: channel 0, a
 * channel-count getter that always returns 1, an empty name, radio value "0" and the non-TM DO
 * type.
 */
using Siemens.Automation.ObjectFrame;


namespace Siemens.Welrator.Tech.Base.DOSelector
{
	internal class RawTelegram
	{
        private string m_ChannelDisplayString;

        #region Ctors/Dtor

		internal RawTelegram()
		{
			Input = null;
			Output = null;
			Channel = 0;
			ChCountGetter = x => 1;
			Name = "";
			RadioButtonValue = "0";
			DOType = (int)EnumDOType.DO_NO_TM;
			NamingDeviceItem = null;
			HeadNamingCoreObject = null;
			TorqueCoreObject = null;
            m_ChannelDisplayString = null;
			TorqueRootNamingDeviceItem = null;

		}

		#endregion

		#region Interface Properties

		internal DeviceItem TorqueRootNamingDeviceItem { get; set; }

		internal DeviceItem NamingDeviceItem { get; set; }

		internal ICoreObject HeadNamingCoreObject { get; set; }

		/// <summary>
		/// Argument passed to both IdGetter and ChCountGetter when the id or the channel count is
		/// read.
		/// </summary>
		internal ICoreObject IdCoreObject { get; set; }
		internal TelegramIdGetter IdGetter { get; set; }
		internal ChannelCountGetter ChCountGetter { get; set; }

		internal string RadioButtonValue { get; set; }

		internal int DOType { get; set; }

		internal AddressObject Input { get; set; }

		internal AddressObject Output { get; set; }

		/// <summary>
		/// Computed on every read from ChCountGetter and IdCoreObject; with the default getter it
		/// is 1.
		/// </summary>
		internal uint ChannelCount => ChCountGetter(IdCoreObject);

		internal uint Channel { get; set; }


        internal string ChannelDisplayString
        {
            get
            {
                // An explicitly set string takes precedence; otherwise, for example, channel 2
                // shows as "Channel 2".
                if (this.m_ChannelDisplayString != null)
                    return this.m_ChannelDisplayString;
                return "Channel " + Channel.ToString();
            }
            set
            {
                m_ChannelDisplayString = value;
            }
        }

		internal string Name { get; set; }

        internal uint DiDqBitAddress { get; set; }

        internal ICoreObject TorqueCoreObject
        {
            get;
            set;
        }

        #endregion

        #region Helper Providers

        internal delegate uint ChannelCountGetter(ICoreObject idCoreObject);
		internal delegate int TelegramIdGetter(ICoreObject idCoreObject);

        #endregion
	}
}
