// Stand-in for the engineering system's framework (object frame and hardware model), not the real product:
// one in-memory core object per hardware item, with attributes, named links and change events.
using System;
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Basics;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.ObjectFrame.Events;

namespace Siemens.Automation.ObjectFrame
{
    public struct ObjectId : IEquatable<ObjectId>
    {
        public static readonly ObjectId Null = new ObjectId(0);
        private readonly long m_Value;

        public ObjectId(long value) { m_Value = value; }

        public bool Equals(ObjectId other) { return m_Value == other.m_Value; }
        public override bool Equals(object obj) { return obj is ObjectId && Equals((ObjectId)obj); }
        public override int GetHashCode() { return m_Value.GetHashCode(); }
        public static bool operator ==(ObjectId a, ObjectId b) { return a.Equals(b); }
        public static bool operator !=(ObjectId a, ObjectId b) { return !a.Equals(b); }
        public override string ToString() { return m_Value.ToString(); }
    }

    [Flags]
    public enum GetLinkedObjectsFlags
    {
        // The in-memory model keeps only forward links and registers none, so both ask for the same links.
        ForwardTargets = 1,
        UnregisteredLinksOnly = 2,
    }

    public interface ICoreAttributes
    {
        string Name { get; }
        string Subtype { get; }
        ICoreObject Parent { get; }
    }

    public interface ICoreContext : IDlc
    {
        ICoreObject LookupInstance(ObjectId id);
    }

    public interface ICoreObject : IBrowsable
    {
        ICoreContext Context { get; }
        object GetAttributeSet(Type attributeSetType);
        Type GetObjectType();
        bool IsTypeOf(Type modelType);
        ICoreObject GetParent();
        IEnumerable<ICoreObject> GetLinkedObjects(string relation, GetLinkedObjectsFlags flags);
        ICoreObject GetLinkedObject(string relation, GetLinkedObjectsFlags flags);
    }

    public interface ICoreObjectEvents
    {
        event EventHandler<CoreObjectEventArgs> ObjectChangedEvent;
        event EventHandler<CoreObjectEventArgs> ObjectDeletedEvent;
        event EventHandler<CoreObjectEventArgs> LinkCreatedEvent;
    }

    /// <summary>
    /// The in-memory core object of one hardware item.
    /// </summary>
    public class CoreObject : ICoreObject, ICoreObjectEvents, ICoreAttributes
    {
        public const string ParentRelation = "Siemens.Automation.DomainModel.BaseDeviceItemData.Parent";

        private readonly CoreContext m_Context;
        private readonly Type m_ModelType;
        private readonly Dictionary<string, object> m_Attributes = new Dictionary<string, object>();
        private readonly Dictionary<string, List<ICoreObject>> m_Links = new Dictionary<string, List<ICoreObject>>();
        private string m_Name;

        internal CoreObject(CoreContext context, ObjectId id, Type modelType, string name, string subtype)
        {
            m_Context = context;
            Id = id;
            m_ModelType = modelType;
            m_Name = name;
            Subtype = subtype ?? string.Empty;
        }

        public ObjectId Id { get; }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; RaiseChanged(); }
        }

        public string Subtype { get; }

        public ICoreObject Parent
        {
            get { return GetLinkedObject(ParentRelation, GetLinkedObjectsFlags.ForwardTargets); }
        }

        public ICoreContext Context { get { return m_Context; } }

        public bool IsDeleted { get; private set; }

        public bool IsLink { get { return false; } }

        public bool SupportsMultiRelationQuery { get { return false; } }

        public event EventHandler<CoreObjectEventArgs> ObjectChangedEvent;
        public event EventHandler<CoreObjectEventArgs> ObjectDeletedEvent;
        public event EventHandler<CoreObjectEventArgs> LinkCreatedEvent;

        public object GetAttributeSet(Type attributeSetType)
        {
            return attributeSetType.IsInstanceOfType(this) ? this : null;
        }

        public Type GetObjectType() { return m_ModelType; }

        public bool IsTypeOf(Type modelType) { return modelType.IsAssignableFrom(m_ModelType); }

        public ICoreObject GetParent() { return Parent; }

        public void SetAttribute(string name, object value)
        {
            m_Attributes[name] = value;
            RaiseChanged();
        }

        internal bool TryGetAttribute(string name, out object value)
        {
            return m_Attributes.TryGetValue(name, out value);
        }

        /// <summary>
        /// Links this object to the target under the relation; the object gets LinkCreated for the added target.
        /// </summary>
        public void Link(string relation, ICoreObject target)
        {
            List<ICoreObject> targets;
            if (!m_Links.TryGetValue(relation, out targets))
            {
                m_Links[relation] = targets = new List<ICoreObject>();
            }
            targets.Add(target);
            LinkCreatedEvent?.Invoke(this, new LinkCreatedEventArgs(this, target));
        }

        public IEnumerable<ICoreObject> GetLinkedObjects(string relation, GetLinkedObjectsFlags flags)
        {
            List<ICoreObject> targets;
            return m_Links.TryGetValue(relation, out targets) ? targets.Where(x => !x.IsDeleted).ToList() : new List<ICoreObject>();
        }

        public ICoreObject GetLinkedObject(string relation, GetLinkedObjectsFlags flags)
        {
            return GetLinkedObjects(relation, flags).FirstOrDefault();
        }

        public void Delete()
        {
            IsDeleted = true;
            ObjectDeletedEvent?.Invoke(this, new CoreObjectEventArgs(this));
        }

        public IBrowsableTypeInfo GetBrowsableType() { return new CoreTypeInfo(m_ModelType); }

        public IBrowsableCollection GetRelatedObjects(string[] relationNames, IBrowsingFilter filter, IBrowsingSorter sorter, string[] preloadAttributes, BrowsableCollectionBehavior collectionBehavior)
        {
            List<ICoreObject> targets;
            if (!m_Links.TryGetValue(relationNames[0], out targets))
            {
                return null;
            }
            BrowsableCollection result = new BrowsableCollection();
            foreach (ICoreObject target in targets)
            {
                if (filter == null || filter.MatchesFilter(target)) result.Add(target);
            }
            return result;
        }

        public override string ToString() { return m_Name; }

        private void RaiseChanged()
        {
            ObjectChangedEvent?.Invoke(this, new CoreObjectEventArgs(this));
        }

        private class CoreTypeInfo : IBrowsableTypeInfo
        {
            private readonly Type m_Type;

            internal CoreTypeInfo(Type type) { m_Type = type; }

            public string TypeName { get { return m_Type.FullName; } }
            public IBrowsableTypeInfo[] GetBaseTypes() { return m_Type.GetInterfaces().Select(x => (IBrowsableTypeInfo)new CoreTypeInfo(x)).ToArray(); }
            public ImageResource GetIcon() { return new ImageResource(m_Type.Name); }
            public MultiLanguageString GetLocalizedAttributeName(string attributeName) { return new MultiLanguageString(attributeName); }
            public MultiLanguageString GetLocalizedTypeName(bool plural) { return new MultiLanguageString(m_Type.Name); }
            public string GetNameOfNameAttribute() { return "Siemens.Automation.ObjectFrame.ICoreAttributes.Name"; }
        }
    }

    /// <summary>
    /// The object context (a DLC of the working context) that creates and finds the core objects.
    /// </summary>
    public class CoreContext : DlcBase, ICoreContext
    {
        public const string DlcName = "Siemens.Automation.ObjectFrame.CoreContext";

        private readonly Dictionary<ObjectId, CoreObject> m_Objects = new Dictionary<ObjectId, CoreObject>();

        /// <summary>
        /// Creates an object of the model type; a head module is an instance of the model's head module class.
        /// </summary>
        public CoreObject CreateObject(Type modelType, string name, string subtype)
        {
            ObjectId id = new ObjectId(m_Objects.Count + 1);
            CoreObject result = typeof(Siemens.Welrator.HwConfiguration.Model.HeadDeviceItemData) == modelType
                ? new PE.Siemens.Welrator.HwConfiguration.Model.HeadDeviceItemDataImplementation(this, id, name, subtype)
                : new CoreObject(this, id, modelType, name, subtype);
            m_Objects.Add(id, result);
            return result;
        }

        public ICoreObject LookupInstance(ObjectId id)
        {
            CoreObject result;
            return m_Objects.TryGetValue(id, out result) ? result : null;
        }
    }
}

namespace Siemens.Automation.ObjectFrame.Events
{
    public class CoreObjectEventArgs : EventArgs
    {
        public CoreObjectEventArgs(ICoreObject coreObject) { CoreObject = coreObject; }

        public ICoreObject CoreObject { get; }
    }

    public class LinkCreatedEventArgs : CoreObjectEventArgs
    {
        public LinkCreatedEventArgs(ICoreObject coreObject, ICoreObject addedObject) : base(coreObject)
        {
            AddedObject = addedObject;
        }

        public ICoreObject AddedObject { get; }
    }
}

namespace Siemens.Automation.DomainModel
{
    public class CoreBlob
    {
        public CoreBlob(byte[] data) { Data = data; }

        public byte[] Data { get; }
    }
}

namespace Siemens.Welrator.HwConfiguration.Model
{
    // Model types of the hardware configuration, named by the core objects' GetObjectType().
    public interface DeviceItemData { }

    public interface HeadDeviceItemData : DeviceItemData { }

    public interface S7ControllerTargetData : DeviceItemData { }
}

namespace PE.Siemens.Welrator.HwConfiguration.Model
{
    using global::Siemens.Automation.ObjectFrame;

    /// <summary>
    /// The runtime class of head modules.
    /// </summary>
    public class HeadDeviceItemDataImplementation : CoreObject
    {
        internal HeadDeviceItemDataImplementation(CoreContext context, ObjectId id, string name, string subtype)
            : base(context, id, typeof(global::Siemens.Welrator.HwConfiguration.Model.HeadDeviceItemData), name, subtype)
        {
        }
    }
}
