/*
 * Maps hardware browse objects to I/O start addresses, and addresses back to browse objects, for
 * the CPU given at construction. Browsables become core objects through the Openness support
 * service, and the address objects linked to those core objects give the start addresses. Reverse
 * lookups go from a bit address to the owning module through the CPU's address navigation service.
 * Channel queries search the children of the drive objects in ChannelObjects with one of two
 * predicates, one matching by channel number and one by address.
 */
using System;
using System.Collections.Generic;
using Siemens.Automation.Basics;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.ObjectFrame;
using Siemens.Welrator.HwConfiguration.BusinessLogic.Constants;
using Siemens.Welrator.HwConfiguration.Basics.Services.Openness;
using Siemens.Welrator.HwConfiguration.Basics.Utilities.Addresses;
using System.Linq;
using Siemens.Automation.Basics.Extensions;
using IoType = Siemens.Welrator.HwConfiguration.BusinessLogic.Constants.AttributeValues.IoType;

namespace Siemens.Welrator.Tech.Base.DOSelector.Openness
{
    /// <summary>
    /// Helper class resolving EOM objects through the hardware entry point objects.
    /// </summary>
    class OpennessResolver : IAddressResolver, IObjectResolver
    {
      /// <summary>
      /// Stores the CPU used as the root for address navigation and instance lookup, and the
      /// context whose DLC manager supplies the Openness support service.
      /// </summary>
      internal OpennessResolver(ICoreObject cpu, IWorkingContext workingcontext)
        {
            m_target = cpu;
            m_workingContext = workingcontext;
        }

        /// <summary>
        /// Filled from MasterAdapter on first read and then reused for the life of this resolver,
        /// so drive objects added later are not seen by this instance.
        /// </summary>
        internal IList<DriveObject> ChannelObjects
        {
            get
            {
                if (m_ChannelObjects == null)
                {
                    m_ChannelObjects = MasterAdapter.GetChannelRelevantDriveObjectList();
                }
                return m_ChannelObjects;
            }
        }

        /// <summary>
        /// Loaded through the DLC manager on every access rather than cached; the as-cast gives
        /// null if the loaded object does not implement the interface.
        /// </summary>
        internal IHwcnOpennessBrowsableSupport HWCNOpennessSupport
        {
            get
            {
                return m_workingContext.DlcManager.Load("Siemens.Welrator.HwConfiguration.Basics.Services.Openness.HwcnOpennessBrowsableSupport") as IHwcnOpennessBrowsableSupport;
            }
        }

        #region IAddressResolver Members

        /// <summary>
        /// Succeeds only when the module has both an input and an output address. The out value is
        /// the input start address, and it is reset to -1 when the output address is missing.
        /// </summary>
        public bool ResolveAddress(IBrowsable moduleInOutEOM, out int address)
        {
            address = -1;
            ICoreObject coreObject;
            if (!HWCNOpennessSupport.GetOpennessDeviceItemInformation(moduleInOutEOM, out coreObject))
            {
                return false;
            }
            address = GetAddress(coreObject, AddressObject.IsInput);
            if (address < 0) return false;
            if (GetAddress(coreObject, AddressObject.IsOutput) != -1) return true;
            address = -1;
            return false;
        }

        /// <summary>
        /// Each browsable is resolved on its own, and if either fails to resolve the call fails.
        /// After that, one of the two addresses is enough, so a true result can still carry -1 in
        /// the other out value.
        /// </summary>
        public bool ResolveAddresses(IBrowsable moduleInEOM, IBrowsable moduleOutEOM, out int addressIn, out int addressOut)
        {
            addressIn = -1;
            addressOut = -1;
            ICoreObject coreObject;
            if (!HWCNOpennessSupport.GetOpennessDeviceItemInformation(moduleInEOM, out coreObject))
            {
                return false;
            }
            ICoreObject coreObjectOutModule;
            if (!HWCNOpennessSupport.GetOpennessDeviceItemInformation(moduleOutEOM, out coreObjectOutModule))
            {
                return false;
            }
            addressIn = GetAddress(coreObject, AddressObject.IsInput);
            addressOut = GetAddress(coreObjectOutModule, AddressObject.IsOutput);
            return (addressOut != -1 || addressIn != -1);
        }

        /// <summary>
        /// The module's input address only serves as a gate: a module without one fails. Otherwise
        /// the channel's own address is searched among the drive object children, with channelIndex
        /// as the channel number.
        /// </summary>
        public bool ResolveAddress(IBrowsable moduleInEOM, uint channelIndex, out int address)
        {
            address = -1;
            ICoreObject coreObject;
            if (!HWCNOpennessSupport.GetOpennessDeviceItemInformation(moduleInEOM, out coreObject))
            {
                return false;
            }
            int localaddr = GetAddress(coreObject, AddressObject.IsInput);
            if (-1 == localaddr) return false;
            DeviceItem di = new DeviceItem(coreObject);
            return ResolveChannelAddress(di, (int)channelIndex, ChannelIoType.Input, out address);
        }

        /// <summary>
        /// The channel number and owning device item come from the Openness channel information,
        /// while the caller's ioType selects input or output.
        /// </summary>
        public bool ResolveChannelAddress(IBrowsable channel, ChannelIoType ioType, out int address)
        {
            address = -1;
            ICoreObject coreObject;
            ChannelType type;
            Siemens.Welrator.HwConfiguration.Basics.Services.Openness.ChannelIoType hwcnIoType;
            int channelNumber;
            bool bResult = HWCNOpennessSupport.GetOpennessChannelInformation(channel, out coreObject, out type, out hwcnIoType, out channelNumber);
            if (!bResult) return bResult;
            DeviceItem di = new DeviceItem(coreObject);
            return ResolveChannelAddress(di, channelNumber, ioType, out address);
        }

        /// <summary>
        /// Finds the module that owns the bit address among the input addressees, and returns it
        /// only if it also has an output address; any failure gives null.
        /// </summary>
        public IBrowsable InputOutputModule(int address)
        {
            if (address < 0) return null;
            ICoreObject coreObject = FindModuleFromBitAddress((uint)address, IoType.Input);
            if (null == coreObject)
            {
                return null;
            }
            if (GetAddress(coreObject, AddressObject.IsOutput) != -1)
                return HWCNOpennessSupport.GetOpennessDeviceItemBrowsable(coreObject);
            return null;
        }

        public IBrowsable InputModule(int address)
        {
            if (address < 0) return null;
            ICoreObject coreObject = FindModuleFromBitAddress((uint)address, IoType.Input);
            return coreObject == null ? null : HWCNOpennessSupport.GetOpennessDeviceItemBrowsable(coreObject);
        }

        /// <summary>
        /// Resolves the module and the channel whose input start address equals address;
        /// channelIndex stays -1 on failure.
        /// </summary>
        public IBrowsable InputModule(int address, out int channelIndex)
        {
            channelIndex = -1;
            ICoreObject coreObject;
            if (address < 0 || !ResolveChannelNumber(true, address, out coreObject, out channelIndex))
            {
                return null;
            }
            return HWCNOpennessSupport.GetOpennessDeviceItemBrowsable(coreObject);
        }

        public IBrowsable OutputModule(int address)
        {
            if (address < 0) return null;
            ICoreObject coreObject = FindModuleFromBitAddress((uint)address, IoType.Output);
            if (null == coreObject)
            {
                return null;
            }
            return HWCNOpennessSupport.GetOpennessDeviceItemBrowsable(coreObject);
        }

        /// <summary>
        /// Finds the module and channel number the same way InputModule does, with bInput choosing
        /// the direction, and returns the channel browsable as a technology channel of complex io
        /// type.
        /// </summary>
        public IBrowsable Channel(bool bInput, int address)
        {
            if (address < 0) return null;
            int channelNumber = -1;
            ICoreObject coreObject;
            if (!ResolveChannelNumber(bInput, address, out coreObject, out channelNumber)) return null;
            return HWCNOpennessSupport.GetOpennessChannelBrowsable(coreObject, ChannelType.Technology, Siemens.Welrator.HwConfiguration.Basics.Services.Openness.ChannelIoType.Complex, channelNumber);
        }
        #endregion

        /// <summary>
        /// Returns the start address of the first linked address object accepted by func, or -1
        /// when none matches or the module has no address list.
        /// </summary>
        private int GetAddress(ICoreObject module, Func<AddressObject, bool> func)
        {
            int retVal = -1;
            List<AddressObject> addresses = GetLinkedAddresses(module);
            if (addresses == null) return retVal;
            foreach (AddressObject address in addresses)
            {
                if (func(address))
                {
                    retVal = address.StartAddress;
                    break;
                }
            }
            return retVal;
        }

        private List<AddressObject> GetLinkedAddresses(ICoreObject module)
        {
            DeviceItem di = new DeviceItem(module);
            return di.LinkedAddresses;
        }

        /// <summary>
        /// Each container's start address is multiplied by 8 to compare it with the bit address,
        /// while its length is added unscaled. For example, a container at start 10 covers bit 85
        /// when 80 &lt;= 85 &lt; 80 + length, which means a length greater than 5. The first
        /// addressee with a matching container wins. With no match, FirstOrDefault yields a default
        /// pair, and the null key check catches it.
        /// </summary>
        private ICoreObject FindModuleFromBitAddress(uint address, IoType ioType)
        {
            var addressees = AddressServiceUtility.GetAddressServiceProvider(m_target).GetNavigationService().GetAddressees(m_target, ioType, null);
            var owner = addressees.FirstOrDefault(pair => pair.Value.FirstOrDefault(container =>
                container.GetStartAddress(null) * 8 <= address &&
                container.GetStartAddress(null) * 8 + container.GetLength(null) > address) != null);
            if (ObjectId.Null == owner.Key || owner.Value == null)
            {
                return null;
            }
            return m_target.Context.LookupInstance(owner.Key);
        }

        /// <summary>
        /// Returns the browsables of the first drive object in ChannelObjects that yields any for
        /// this module; later drive objects are not asked.
        /// </summary>
        private BrowsableCollection GetBrowsablesFromModule(DeviceItem addressModule, uint bitaddress = 0xFFFFFFFF)
        {
            BrowsableCollection collection = new BrowsableCollection();
            foreach (DriveObject obj in ChannelObjects)
            {
                collection.Add(obj.GetBrowsables(addressModule), false);
                if (collection.Count > 0) return collection;
            }
            return collection;
        }

        /// <summary>
        /// ChannelIoType.None counts as input. The address passed on is -1, and ChannelPredicate
        /// does not use it because it matches by channel number.
        /// </summary>
        private bool ResolveChannelAddress(DeviceItem addressModule, int channelNumber, ChannelIoType ioType, out int address)
        {
            address = -1;
            bool bInput = (ioType == ChannelIoType.Input || ioType == ChannelIoType.None);
            IOpennessChannelHelper helper = RetrieveInformation(addressModule, bInput, address, channelNumber, ChannelPredicate, out address);
            return (helper != null);
        }
 
        /// <summary>
        /// Finds the module owning the bit address, then the channel whose start address for the
        /// chosen direction equals address, and reads its channel number from that helper.
        /// </summary>
        private bool ResolveChannelNumber(bool bInput, int address, out ICoreObject moduleIn, out int channelNumber)
        {
            channelNumber = -1;
            moduleIn = FindModuleFromBitAddress((uint)address, bInput ? IoType.Input : IoType.Output);
            if (null == moduleIn) { return false; }
            DeviceItem addressModule = new DeviceItem(moduleIn);
            int localaddress = -1;
            IOpennessChannelHelper helper = RetrieveInformation(addressModule, bInput, address, -1, AddressPredicate, out localaddress);
            if (null != helper)
            {
                channelNumber = helper.GetChannelNumber();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Matches by address: the helper's start address for the direction must equal address
        /// exactly, and channelNumber plays no part.
        /// </summary>
        private bool AddressPredicate(IBrowsable x, bool bInput, int address, int channelNumber, out int locAddress)
        {
            locAddress = -1;
            IOpennessChannelHelper helper = x as IOpennessChannelHelper;

            if (helper == null) return false;
            if (!helper.GetAddress(bInput ? ChannelIoType.Input : ChannelIoType.Output, out locAddress))
                return false;
            return locAddress == address;
        }

        /// <summary>
        /// Matches by channel number, then also needs the helper to report an address for the
        /// direction; the address argument plays no part.
        /// </summary>
        private bool ChannelPredicate(IBrowsable x, bool bInput, int address, int channelNumber, out int locAddress)
        {
            locAddress = -1;
            IOpennessChannelHelper helper = x as IOpennessChannelHelper;
            if (helper == null) return false;
            if (helper.GetChannelNumber() == channelNumber)
                return helper.GetAddress(bInput ? ChannelIoType.Input : ChannelIoType.Output, out locAddress);
            return false;
        }

        /// <summary>
        /// Runs pred over the children of each drive object returned for the module. The lambda
        /// writes addr on every predicate call, so it is copied out together with the found result
        /// before the next drive object is tried.
        /// </summary>
        private IOpennessChannelHelper RetrieveInformation(DeviceItem addressModule, bool bInput, int address, int channelNumber, BrowsablePredicate pred, out int locAddress)
        {
            locAddress = -1;
            BrowsableCollection channels = GetBrowsablesFromModule(addressModule, (uint)address);
            foreach (IBrowsable drive in channels)
            {
                IBrowsableCollection items = (drive as DriveObject).Children;
                int addr = -1;
                IBrowsable result = BasicsExtensions.FoundOrNull<IBrowsable>(items, x => pred(x, bInput, address, channelNumber, out addr));
                if (result != null)
                {
                    locAddress = addr;
                    return result as IOpennessChannelHelper;
                }
            }
            return null;
        }

        /// <summary>
        /// Shared signature of AddressPredicate and ChannelPredicate, so RetrieveInformation can
        /// run either one.
        /// </summary>
        private delegate bool BrowsablePredicate(IBrowsable x, bool bInput, int address, int channelNumber, out int locAddress);

        private ICoreObject m_target;
        private IWorkingContext m_workingContext;
        private IList<DriveObject> m_ChannelObjects = null;


    }
}
