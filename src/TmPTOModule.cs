/*
 * Handles TM modules of subtype S71500.TM.PTO. It reads the channel count and telegram id from the
 * first submodule's PnSubmoduleIdentNumber_NoLean instead of the plain ident number. It also
 * accepts modules with a single channel, which TmModule skips.
 */
using System;
using System.Windows.Forms;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.ObjectFrame;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class TmPTOModule : TmModule
    {
        public TmPTOModule()
        {
        }
        private TmPTOModule(DeviceItem item)
            : base(item)
        {
        }
        protected override void GetSubmoduleInformation(DeviceItem item, out uint channelCount, out DeviceItem submodule, out RawTelegram.TelegramIdGetter getter, out RawTelegram.ChannelCountGetter chCountGetter)
        {
            try
            {
                // Any other subtype, or a missing index or attribute, gives a null submodule and
                // zero channels.
                if (item.Subtype == "S71500.TM.PTO")
                {
                    uint identNum = item.FirstSubmodule.PnSubmoduleIdentNumber_NoLean;
                    channelCount = (identNum & 0x0000FF00) >> 8;
                    submodule = item.FirstSubmodule;
                    getter = new RawTelegram.TelegramIdGetter(TmPTOModule.GetTelegramIdPTO);
                    chCountGetter = new RawTelegram.ChannelCountGetter(TmPTOModule.GetChannelCount_NoLean);
                }
                else
                {
                    submodule = null;
                    channelCount = 0;
                    getter = null;
                    chCountGetter = null;
                }
            }
            catch (System.ArgumentOutOfRangeException)
            {
                submodule = null;
                channelCount = 0;
                getter = null;
                chCountGetter = null;
            }
            catch (Siemens.Welrator.HwConfiguration.Basics.Basics.AttributeNotFoundException)
            {
                submodule = null;
                channelCount = 0;
                getter = null;
                chCountGetter = null;
            }
        }

        /// <summary>
        /// A low byte of 1 maps to telegram 3 and anything else to -1. For example, ident
        /// 0x00000101 gives one channel and telegram 3.
        /// </summary>
        protected static int GetTelegramIdPTO(ICoreObject sm)
        {
            DeviceItem dev = new DeviceItem(sm);
            switch (dev.PnSubmoduleIdentNumber_NoLean & 0x000000FF)
            {
                case 1:
                    return 3;
                default:
                    return -1;
            }
        }
        /// <summary>
        /// Any nonzero count passes, so GetCollection2 lists a one-channel PTO module, while zero
        /// channels still rejects it.
        /// </summary>
        protected override bool IsChannelCountAcceptable(uint channelCount)
        {
            return channelCount != 0;
        }
    }

}
