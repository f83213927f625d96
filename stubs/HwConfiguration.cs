// Stand-in for the engineering system's hardware configuration services (attribute access, addresses,
// Openness mapping), not the real product. Everything is read from the in-memory core objects.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Siemens.Automation.Basics;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.ObjectFrame;
using Siemens.Welrator.HwConfiguration.BusinessLogic.Constants.AttributeValues;

namespace Siemens.Welrator.HwConfiguration.BusinessLogic.Constants.AttributeValues
{
    public enum IoType
    {
        None = 0,
        Input = 1,
        Output = 2,
        All = 3,
        IoTypeInput = Input,
        IoTypeOutput = Output,
    }
}

namespace Siemens.Welrator.HwConfiguration.Basics.Basics
{
    public class AttributeNotFoundException : Exception { }

    public interface IArrayAccess<T>
    {
        int Length { get; }
        int MaxIndex { get; }
        bool TryGetValue(int index, out T value);
    }

    public class ArrayAccess<T> : IArrayAccess<T>
    {
        private readonly T[] m_Values;

        public ArrayAccess(params T[] values) { m_Values = values; }

        public int Length { get { return m_Values.Length; } }

        public int MaxIndex { get { return m_Values.Length - 1; } }

        public bool TryGetValue(int index, out T value)
        {
            bool inRange = index >= 0 && index < m_Values.Length;
            value = inRange ? m_Values[index] : default(T);
            return inRange;
        }
    }

    public class AttributeAccessCode
    {
        public bool IsOkay { get; internal set; }
    }

    public interface IAttributeAccess
    {
        object GetGenericAttribute(string name, AttributeAccessCode code, object context);
        IArrayAccess<T> GetArrayAttribute<T>(string name, AttributeAccessCode code, object context);
    }

    public interface IConfigBase { }

    public interface IConfigObject : IConfigBase
    {
        IAttributeAccess AttributeAccess { get; }
    }

    public interface IHwcnBasicsFacade
    {
        IConfigBase GetConfigObject(ICoreObject coreObject);
    }

    public enum CoreAttributeAccessCode
    {
        Okay,
        NotFound,
    }

    public interface ICoreAttributeAccess
    {
        CoreAttributeAccessCode GetAttribute<T>(ICoreObject coreObject, string name, object context, out T value, T defaultValue, bool noThrow);
    }

    /// <summary>
    /// The facade that hands out the attribute access of a configured object.
    /// </summary>
    public class HwcnBasicsFacade : DlcBase, IHwcnBasicsFacade
    {
        public IConfigBase GetConfigObject(ICoreObject coreObject)
        {
            return new ConfigObject((CoreObject)coreObject);
        }

        private class ConfigObject : IConfigObject, IAttributeAccess
        {
            private readonly CoreObject m_Object;

            internal ConfigObject(CoreObject coreObject) { m_Object = coreObject; }

            public IAttributeAccess AttributeAccess { get { return this; } }

            public object GetGenericAttribute(string name, AttributeAccessCode code, object context)
            {
                object value;
                code.IsOkay = m_Object.TryGetAttribute(name, out value);
                return value;
            }

            public IArrayAccess<T> GetArrayAttribute<T>(string name, AttributeAccessCode code, object context)
            {
                IArrayAccess<T> value = GetGenericAttribute(name, code, context) as IArrayAccess<T>;
                code.IsOkay &= value != null;
                return value;
            }
        }
    }

    /// <summary>
    /// The lean attribute access, reading the same attributes as the facade.
    /// </summary>
    public class CoreAttributeAccess : DlcBase, ICoreAttributeAccess
    {
        public CoreAttributeAccessCode GetAttribute<T>(ICoreObject coreObject, string name, object context, out T value, T defaultValue, bool noThrow)
        {
            object found;
            if (((CoreObject)coreObject).TryGetAttribute(name, out found) && found is T)
            {
                value = (T)found;
                return CoreAttributeAccessCode.Okay;
            }
            if (!noThrow)
            {
                throw new AttributeNotFoundException();
            }
            value = defaultValue;
            return CoreAttributeAccessCode.NotFound;
        }
    }
}

namespace Siemens.Welrator.HwConfiguration.Basics.Utilities.Addresses
{
    public interface IAddressDataAccessService
    {
        IEnumerable<IPropertyContainer> GetAddresses(ICoreObject addressee);
    }

    public interface IAddressNavigationService
    {
        IDictionary<ObjectId, IEnumerable<IPropertyContainer>> GetAddressees(ICoreObject controller, IoType ioType, Func<ICoreObject, bool> addresseeFilter);
    }

    public interface IAddressServiceProvider
    {
        IAddressDataAccessService GetDataAccessService();
        IAddressNavigationService GetNavigationService();
    }

    public static class AddressServiceUtility
    {
        public static IAddressServiceProvider GetAddressServiceProvider(ICoreObject coreObject)
        {
            return GetAddressServiceProvider(coreObject.Context.WorkingContext);
        }

        public static IAddressServiceProvider GetAddressServiceProvider(IWorkingContext workingContext)
        {
            return workingContext.DlcManager.Load(AddressService.DlcName) as IAddressServiceProvider;
        }
    }

    public static class AddressDataExtension
    {
        public static bool GetIsRegistered(IPropertyContainer address)
        {
            return (bool)address["IsRegistered"].PropertyValue;
        }

        public static int GetStartAddress(this IPropertyContainer address, int? defaultValue = null)
        {
            return (address["StartAddress"]?.PropertyValue as int?) ?? defaultValue ?? -1;
        }

        public static int GetLength(this IPropertyContainer address, int? defaultValue = null)
        {
            return (address["Length"]?.PropertyValue as int?) ?? defaultValue ?? 0;
        }

        public static IoType GetIoType(this IPropertyContainer address, IoType? defaultValue = null)
        {
            return (address["IoType"]?.PropertyValue as IoType?) ?? defaultValue ?? IoType.None;
        }
    }

    /// <summary>
    /// One address: I/O type, start address in bytes, length in bits, registered or not, in the process image
    /// of one controller.
    /// </summary>
    public class Address : IPropertyContainer
    {
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        internal Address(ICoreObject addressee, ICoreObject controller, IoType ioType, int startAddress, int length, bool registered)
        {
            Addressee = addressee;
            Controller = controller;
            m_Values["IoType"] = ioType;
            m_Values["StartAddress"] = startAddress;
            m_Values["Length"] = length;
            m_Values["IsRegistered"] = registered;
        }

        public ICoreObject Addressee { get; }

        public ICoreObject Controller { get; }

        public IList<string> Properties { get { return m_Values.Keys.ToList(); } }

        public IPropertyAdapter this[string name]
        {
            get { return m_Values.ContainsKey(name) ? new Attribute(this, name) : null; }
        }

        public event EventHandler ObjectChanged;

        /// <summary>
        /// Changes one value of the address, as an address edit of the host does.
        /// </summary>
        public void SetValue(string name, object value)
        {
            m_Values[name] = value;
            ObjectChanged?.Invoke(this, EventArgs.Empty);
        }

        private class Attribute : IPropertyAdapter
        {
            private readonly Address m_Owner;

            internal Attribute(Address owner, string name)
            {
                m_Owner = owner;
                PropertyName = name;
            }

            public bool Browsable { get { return true; } }
            public bool Enable { get { return true; } }
            public event EventHandler<PropertyAdapterUpdateEventArgs> PropertyChanged;
            public string PropertyName { get; }
            public object PropertyOwner { get { return m_Owner; } }
            public Type PropertyType { get { return PropertyValue.GetType(); } }
            public object PropertyValue
            {
                get { return m_Owner.m_Values[PropertyName]; }
                set { m_Owner.SetValue(PropertyName, value); }
            }
            public bool ReadOnly { get { return false; } }
            public void SetValueWithoutCommand(object value) { m_Owner.m_Values[PropertyName] = value; }
            public TypeConverter TypeConverter { get { return null; } }
            public object TypeEditor { get { return null; } }
        }
    }

    /// <summary>
    /// The address services over the addresses that the host registers.
    /// </summary>
    public class AddressService : DlcBase, IAddressServiceProvider, IAddressDataAccessService, IAddressNavigationService
    {
        public const string DlcName = "Siemens.Welrator.HwConfiguration.Basics.Utilities.Addresses.AddressService";

        private readonly List<Address> m_Addresses = new List<Address>();

        public Address Add(ICoreObject addressee, ICoreObject controller, IoType ioType, int startAddress, int lengthInBits, bool registered = true)
        {
            Address address = new Address(addressee, controller, ioType, startAddress, lengthInBits, registered);
            m_Addresses.Add(address);
            return address;
        }

        public IAddressDataAccessService GetDataAccessService() { return this; }

        public IAddressNavigationService GetNavigationService() { return this; }

        public IEnumerable<IPropertyContainer> GetAddresses(ICoreObject addressee)
        {
            return m_Addresses.Where(x => x.Addressee == addressee).ToList();
        }

        public IDictionary<ObjectId, IEnumerable<IPropertyContainer>> GetAddressees(ICoreObject controller, IoType ioType, Func<ICoreObject, bool> addresseeFilter)
        {
            return m_Addresses
                .Where(x => x.Controller == controller && (ioType == IoType.All || x.GetIoType() == ioType))
                .Where(x => addresseeFilter == null || addresseeFilter(x.Addressee))
                .GroupBy(x => ((CoreObject)x.Addressee).Id)
                .ToDictionary(g => g.Key, g => (IEnumerable<IPropertyContainer>)g.ToList());
        }
    }
}

namespace Siemens.Welrator.HwConfiguration.Basics.Services.Openness
{
    public enum ChannelType
    {
        None,
        Analog,
        Digital,
        Technology,
    }

    public enum ChannelIoType
    {
        None,
        Input,
        Output,
        Complex,
    }

    public interface IHwcnOpennessBrowsableSupport
    {
        bool GetOpennessDeviceItemInformation(IBrowsable deviceItem, out ICoreObject coreObject);
        bool GetOpennessChannelInformation(IBrowsable channel, out ICoreObject coreObject, out ChannelType type, out ChannelIoType ioType, out int channelNumber);
        IBrowsable GetOpennessDeviceItemBrowsable(ICoreObject coreObject);
        IBrowsable GetOpennessChannelBrowsable(ICoreObject coreObject, ChannelType type, ChannelIoType ioType, int channelNumber);
    }

    /// <summary>
    /// An Openness object: a device item, or a channel of one.
    /// </summary>
    public class OpennessObject : IBrowsable
    {
        internal OpennessObject(ICoreObject deviceItem, ChannelType type, ChannelIoType ioType, int channelNumber)
        {
            DeviceItem = deviceItem;
            Type = type;
            IoType = ioType;
            ChannelNumber = channelNumber;
        }

        public ICoreObject DeviceItem { get; }
        public ChannelType Type { get; }
        public ChannelIoType IoType { get; }
        public int ChannelNumber { get; }
        public bool IsChannel { get { return ChannelNumber >= 0; } }

        public IBrowsableTypeInfo GetBrowsableType() { return DeviceItem.GetBrowsableType(); }
        public IBrowsableCollection GetRelatedObjects(string[] relationNames, IBrowsingFilter filter, IBrowsingSorter sorter, string[] preloadAttributes, BrowsableCollectionBehavior collectionBehavior) { return null; }
        public bool IsDeleted { get { return DeviceItem.IsDeleted; } }
        public bool IsLink { get { return false; } }
        public bool SupportsMultiRelationQuery { get { return false; } }

        public override string ToString()
        {
            return IsChannel ? DeviceItem + " channel " + ChannelNumber : DeviceItem.ToString();
        }
    }

    /// <summary>
    /// Maps Openness device items and channels to the core objects and back.
    /// </summary>
    public class HwcnOpennessBrowsableSupport : DlcBase, IHwcnOpennessBrowsableSupport
    {
        private readonly Dictionary<ICoreObject, OpennessObject> m_DeviceItems = new Dictionary<ICoreObject, OpennessObject>();

        public bool GetOpennessDeviceItemInformation(IBrowsable deviceItem, out ICoreObject coreObject)
        {
            OpennessObject item = deviceItem as OpennessObject;
            coreObject = item != null && !item.IsChannel ? item.DeviceItem : null;
            return coreObject != null;
        }

        public bool GetOpennessChannelInformation(IBrowsable channel, out ICoreObject coreObject, out ChannelType type, out ChannelIoType ioType, out int channelNumber)
        {
            OpennessObject item = channel as OpennessObject;
            bool isChannel = item != null && item.IsChannel;
            coreObject = isChannel ? item.DeviceItem : null;
            type = isChannel ? item.Type : ChannelType.None;
            ioType = isChannel ? item.IoType : ChannelIoType.None;
            channelNumber = isChannel ? item.ChannelNumber : -1;
            return isChannel;
        }

        public IBrowsable GetOpennessDeviceItemBrowsable(ICoreObject coreObject)
        {
            OpennessObject item;
            if (!m_DeviceItems.TryGetValue(coreObject, out item))
            {
                m_DeviceItems[coreObject] = item = new OpennessObject(coreObject, ChannelType.None, ChannelIoType.None, -1);
            }
            return item;
        }

        public IBrowsable GetOpennessChannelBrowsable(ICoreObject coreObject, ChannelType type, ChannelIoType ioType, int channelNumber)
        {
            return new OpennessObject(coreObject, type, ioType, channelNumber);
        }
    }
}
