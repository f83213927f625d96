using System;
using System.Collections.Generic;

using Siemens.Automation.Basics.Browsing;
using Siemens.Welrator.Tech.Base.DOSelector;
using Siemens.Welrator.Tech.Base.DOSelector.Openness;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    /// <summary>
    /// Implements the behavior of the Telegram Switch content
    /// </summary>
    class DiDqBit : Selectable
    {
        /// <summary>
        /// Parameterless instance whose GetCollection2 builds the real entries from a parent's
        /// RawTelegrams.
        /// </summary>
        public DiDqBit()
        {
            XMLFileUsage = false;
        }

        /// <summary>
        /// Set to true only for entries created under a TmTimer parent; every other path leaves it
        /// false.
        /// </summary>
        internal bool XMLFileUsage { get; private set; }

        private DiDqBit(RawTelegram telegram) : base(telegram)
        {
            XMLFileUsage = false;
        }

        //When the content logic has to be configured in a special manner, the logic-specific subclasses need to be configured
        internal override IBrowsableCollection GetCollection2(IBrowsable parent, IBrowsingFilter filter)
        {
            // The caller's filter is rebuilt around IsAllowedDiDqBit. A null filter, or a rebuilt
            // tree that is not an IBrowsingFilter, leaves newFilter null, and then every telegram
            // is kept.
            var generator = new ExpressionTreeGenerator(IsAllowedDiDqBit);
            var newFilter = (filter == null) ? null : filter.GetExpressionTree(generator) as IBrowsingFilter;

            BrowsableCollection result = new BrowsableCollection();
            // Parents that are not an AddressProvidingObject yield an empty collection, never
            // null.
            var addressProvidingObject = parent as AddressProvidingObject;
            if (addressProvidingObject != null)
            {
                foreach (RawTelegram iter in addressProvidingObject.RawTelegrams)
                {
                    var newObj = new DiDqBit(iter);
                    if ((newFilter != null) && (!newFilter.MatchesFilter(newObj))) // quasi if not allowed
                        newObj = null;
                    if (newObj != null)
                    {
                        // FirstAncestor is inherited only from DriveObject parents; otherwise it
                        // keeps its default.
                        var obj = parent as DriveObject;
                        if (obj != null)
                        {
                            newObj.FirstAncestor = obj.FirstAncestor;
                        }
                        if (parent is TmTimer)
                        {
                            newObj.XMLFileUsage = true;
                        }
                        result.Add(newObj);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Radio value "6" means input and "5" means output. Any other scope string, or a
        /// non-matching value, returns false.
        /// </summary>
        internal bool IsAllowedIOType(string scope)
        {
            if (scope == "BitAddressInput") // Input
            {
                return "6" == Telegram.RadioButtonValue;
            }
            if (scope == "BitAddressOutput") // Output
            {
                return "5" == Telegram.RadioButtonValue;
            }

            return false;
        }

        /// <summary>
        /// This method returns the address and the availability of an address for a specified telegram item.
        /// </summary>
        /// <param name="ioType"><see cref="ChannelIoType"/> Bit Address for diqBitInfo entries is always at the Process Image</param>
        /// <param name="bitAddress">The returned address value (if one exists)</param>
        /// <returns>True, if this telegram item has an address (permitted telegram). False, if this telegram item does not have an address (forbidden telegram)</returns>
        public override bool GetAddress(ChannelIoType ioType, out int bitAddress)
        {
            // For any other ChannelIoType, or a radio value that does not match the direction, the
            // result is false with bitAddress -1.
            bitAddress = -1;
            bool hasAddress = false;

            switch (ioType)
            {
                case ChannelIoType.Input:
                    if ("6" == Telegram.RadioButtonValue)
                    {
                        bitAddress = (int)Telegram.DiDqBitAddress;
                        hasAddress = true;
                    }
                    break;
                case ChannelIoType.Output:
                    if ("5" == Telegram.RadioButtonValue)
                    {
                        bitAddress = (int)Telegram.DiDqBitAddress;
                        hasAddress = true;
                    }
                    break;
            }
            
            return hasAddress;
        }

        /// <summary>
        /// "6" maps to MIPTimer and "5" maps to TimerAndDiDqTransfer. Any other value leaves id at
        /// -1, which passes only if allowedIds contains -1.
        /// </summary>
        private bool IsAllowed(IList<int> allowedIds)
        {
            int id = -1;
            if (Telegram.RadioButtonValue == "6")
            {
                id = (int)TmTimer.Directions.MIPTimer;
            }
            else if (Telegram.RadioButtonValue == "5")
            {
                id = (int)TmTimer.Directions.TimerAndDiDqTransfer;
            }

            return allowedIds.Contains(id);
        }

        //Provides the given IBrowsable with the properties of the content
        private static bool IsAllowedDiDqBit(IBrowsable browsable, IList<int> allowedIds)
        {
            // Browsables of any other type never pass this filter.
            DiDqBit telegram = browsable as DiDqBit;
            if (telegram == null)
            {
                return false;
            }
            if (telegram.IsAllowed(allowedIds) == false) // not even allowed
                return false;

            return true;
        }
    }
}
