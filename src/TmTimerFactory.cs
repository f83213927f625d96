/*
 * Builds a TmTimer from a device item by reading two XML strings from its submodule: a channel
 * definition and a telegram parameter description. Each channel listed in the first is looked up
 * by number in the second. Channels whose type passes the input or output filter become raw
 * telegrams with a bit-level DI/DQ address, and all others are dropped. The caller's filters, id
 * getters and optional naming setter decide classification, id and naming, while this class sets
 * the common fields.
 */
using Siemens.Automation.ObjectFrame;
using System;
using System.Xml;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class TmTimerFactory  
    {
        internal delegate void NamingSetter(ref RawTelegram telegram, XmlNode channel);

        /// <summary>
        /// Initialize the TmTimer channel.
        /// Sets common values and delegates the other actions to delegates.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="InputChannelFilter"></param>
        /// <param name="OutputChannelFilter"></param>
        /// <param name="inputIdGetter"></param>
        /// <param name="outputIdGetter"></param>
        /// <param name="namingSetter"></param>
        internal static TmTimer CreateTMTimer(
            DeviceItem item,
            Predicate<string> InputChannelFilter,
            Predicate<string> OutputChannelFilter, 
            RawTelegram.TelegramIdGetter inputIdGetter,
            RawTelegram.TelegramIdGetter outputIdGetter,
            NamingSetter namingSetter,
            DeviceItem smodule = null)
        {
            // An explicit submodule, as passed for an address module, takes precedence over the
            // item's first submodule.
            DeviceItem submod = smodule == null ? item.FirstSubmodule : smodule;
            string iotg = submod.U7T_TFIO_DEFINITION_LB;
            string freg = submod.U7T_PN_PARAM_TELEGRAM_XML_LB;
            string name = item.Name;
            TmTimer timer = new TmTimer(item);
            // parse the configurations
            XmlDocument iotgdoc = new XmlDocument();
            XmlDocument fregdoc = new XmlDocument();
            // Both strings must be well-formed XML, since LoadXml throws XmlException otherwise
            // before any telegram is built.
            iotgdoc.LoadXml(iotg);
            fregdoc.LoadXml(freg);
            foreach (XmlNode channel in iotgdoc.SelectNodes(@"/iodevtypes/device/channels/*"))
            {
                string Channel = channel.Attributes["no"].Value;
                // The no attribute must be numeric, because Convert.ToUInt32 throws on other text;
                // its value becomes the telegram's channel.
                uint DiDqBit = Convert.ToUInt32(Channel);
                // Channels with no matching ioch entry in the parameter description are skipped.
                XmlNode info = fregdoc.SelectSingleNode(@"/freetels/iotg/ioch[@no=""" + Channel + "\"]");
                if (info != null)
                {
                    string type = info.Attributes["type"].Value;
                    RawTelegram telegram = new RawTelegram();
                    // Input and output are the first input and first output address of the
                    // submodule; either is null when none exists.
                    telegram.Input = submod.LinkedAddresses.Find(AddressObject.IsInput);
                    telegram.Output = submod.LinkedAddresses.Find(AddressObject.IsOutput);
                    telegram.ChCountGetter = x => 0u;
                    telegram.Channel = DiDqBit;
                    telegram.Name = "Channel " + Channel;
                    telegram.IdCoreObject = submod.CoreObject;
                    telegram.DOType = (int)EnumDOType.DO_TM;
                    // The input filter is checked first, so a type that matches both filters is
                    // treated as input.
                    if (InputChannelFilter(type))
                    {
                        telegram.RadioButtonValue = @"6";
                        telegram.IdGetter = inputIdGetter;                       
                        // get granular address 
                        XmlNode addr = info.SelectSingleNode(@"iopt[@data =""ACTVAL""]");
                        // A channel without the ACTVAL point, or one whose address yields a
                        // negative bit, is skipped entirely rather than marked unused.
                        if (addr == null)
                        { continue; }
                        int bitval = GetBitAddressFromAttribute( addr.Attributes["addr"].Value);
                        if (bitval < 0)
                        { continue; }
                        telegram.Name = "Channel " + bitval;
                        telegram.ChannelDisplayString = telegram.Name;
                        // Absolute bit address: for example, Input.StartAddress 10 and bit offset
                        // 29 give 8 * 10 + 29 = 109.
                        telegram.DiDqBitAddress = (uint) (8 * telegram.Input.StartAddress + bitval);
                    }
                    else if (OutputChannelFilter(type))
                    {
                        telegram.RadioButtonValue = @"5";
                        telegram.IdGetter = outputIdGetter;
                        XmlNode addr = info.SelectSingleNode(@"iopt[@data =""SETVAL""]");
                        if (addr == null)
                        { continue; }
                        int bitval = GetBitAddressFromAttribute( addr.Attributes["addr"].Value);
                        if (bitval < 0)
                        { continue; }
                        telegram.Name = "Channel " + bitval;
                        telegram.ChannelDisplayString = telegram.Name;
                        telegram.DiDqBitAddress = (uint) (8 * telegram.Output.StartAddress + bitval);
                    }
                    // unused addresses
                    else telegram.RadioButtonValue = @"1";

                    // Only channels classified as input (6) or output (5) are named and added;
                    // unused ones (1) are discarded here.
                    if (telegram.RadioButtonValue != @"1")
                    {
                        telegram.NamingDeviceItem = item;
                        // With no naming setter, the head naming object is the linked controller
                        // or, when there is none, the first linked head, which must then exist.
                        if (namingSetter == null)
                        {
                            // Set naming to master device item
                            telegram.HeadNamingCoreObject = item.LinkedController != null ? item.LinkedController.CoreObject : item.LinkedHeads[0].CoreObject;
                        }
                        else
                        {
                            namingSetter(ref telegram, channel);
                        }
                        timer.RawTelegrams.Add(telegram);
                    }
                }
            }
            return timer;
        }

        static int GetBitAddressFromAttribute(string attributeVal)
        {
            if (attributeVal == null)
            { return -1; }

            // Matches one digit, a dot and one digit at the very end of the attribute value.
            System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(@"\d\.\d$");

            // Get the match of the pattern "byte.bit" at the end
                string match = rx.Match(attributeVal).Value;
                if (String.Empty == match)
                { return -1; }

            // Split it 
                 string[] values = match.Split('.');

                // Returns byte * 8 + bit from the matched text, so a value ending in 3.5 gives 3 *
                // 8 + 5 = 29. A null or non-matching value gives -1, which callers treat as skip.
                return Convert.ToInt32(values[0])* 8 + Convert.ToInt32(values[1]);
             
        }
        public TmTimerFactory() {}
    }
}
