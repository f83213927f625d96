/*
 * Helper methods for building browsable onboard TM objects from device items. Each takes a
 * predicate that selects items and a creator delegate that builds the browsable object.
 * GetCollectionInternal applies them to the device items linked to a controller parent, and
 * GetBrowsables applies them to a single given module. GetSubmoduleInformation2 reads a channel
 * count from the submodule ident number.
 */
using System;

using Siemens.Automation.Basics;
using Siemens.Automation.Basics.Browsing;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class OnboardTM : TmModuleBase
    {
        protected internal delegate IBrowsable OnboardTMCreater(DeviceItem item);

        protected IBrowsableCollection GetCollectionInternal(IBrowsable parent, IBrowsingFilter filter, Predicate<DeviceItem> IdentifierPredicate, OnboardTMCreater Creater)
        {
            BrowsableCollection collection = new BrowsableCollection();

            DeviceItem device = null;
            S7ControllerTargetData Controller = parent as S7ControllerTargetData;
            if (Controller != null)
            {
                device = Controller.DeviceItem;
            }

            // A parent that is not a controller target gives an empty collection.
            if (device == null)
            {
                return collection;
            }

            foreach (DeviceItem link in device.LinkedDeviceItems.FindAll(IdentifierPredicate))
            {
                // A creator may return null to skip an item, and such results are not added.
                IBrowsable item = Creater(link);
                if (item != null)
                {
                    collection.Add(item);
                }
            }
            return collection;
        }

        protected BrowsableCollection GetBrowsables(DeviceItem addressModule, Predicate<DeviceItem> IdentifierPredicate, OnboardTMCreater Creater)
        {
            BrowsableCollection collection = new BrowsableCollection();

            // A null module, or one the predicate rejects, gives an empty collection.
            if (addressModule == null || !IdentifierPredicate(addressModule))
            {
                return collection;
            }

            IBrowsable info = Creater(addressModule);

            if (info != null)
            {
                collection.Add(info);
            }

            return collection;
        }

        internal void GetSubmoduleInformation2(DeviceItem item, out uint channelCount, out DeviceItem submodule)
        {
            try
            {
                uint subModuleInfo = item.PnSubmoduleIdentNumber_NoLean;
                // Bits 8 to 15 hold the channel count, so an ident of 0x1234 gives 0x12, which is
                // 18.
                channelCount = (subModuleInfo & 0xFF00) >> 8;
                submodule = item;
            }
            catch (ArgumentOutOfRangeException)
            {
                // If reading the attribute fails with either exception, the outputs fall back to a
                // null submodule and a channel count of 0.
                submodule = null;
                channelCount = 0;
            }
            catch (AttributeNotFoundException)
            {
                submodule = null;
                channelCount = 0;
            }
        }
    }
}
