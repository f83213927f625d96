/*
 * Adapts hardware device items to the generic browser as browsable nodes whose named properties
 * are computed when read. A static table maps each relation name to a prototype node. GetChildren
 * looks the relation up and lets that prototype's GetCollection2 build the child nodes for the
 * given parent, returning an empty collection for unknown relations. Nodes built from a DeviceItem
 * register property getters in their constructor, and the indexer hands these out by name, so
 * values such as name, type name or connection are recomputed on each read. FirstAncestor links a
 * node to its controller root, whose callbacks supply the type-name and connection values.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using Siemens.Automation.Basics;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.CommonServices;
using Siemens.Automation.ObjectFrame;

#endregion

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    public class DriveObject : IBrowsable, IPropertyContainer, IServiceProvider
    {
        /// <summary>
        /// Maps property names to adapters. It is filled only by the DeviceItem constructor, so
        /// prototype instances expose no properties.
        /// </summary>
        Dictionary<string, DriveObjectProperty> m_Properties = new Dictionary<string, DriveObjectProperty>();
        /// <summary>
        /// Holds one prototype per relation name, created once by the static constructor. The
        /// prototypes use parameterless constructors and serve only as factories through
        /// GetCollection2. A duplicate key would make the static constructor throw, leaving the
        /// type unusable.
        /// </summary>
        private static Dictionary<string, DriveObject> s_Enrollees;

        static DriveObject()
        {
            s_Enrollees = new Dictionary<string, DriveObject>();
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.ISlaves", new TelegramDrive());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.InOutDrives", new InOutDrive());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.OutOnlyIDevices", new OutputModule());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.DiDqBits", new DiDqBit());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.Slave.TMs", new TmModule());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.Slave.TmTimers", new TmTimer());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.Slave.TMSps", new TmModuleSp());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.Slave.OnboardHSCs", new OnboardHSC());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.PLC.Builtins", new BuiltinsFolder());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.PLC.Folder", new LocalModulesFolder());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.Mastersystems", new MastersystemData());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.Headmodules", new HeadModuleDevice());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.StartDriveDpHeadModules", new StartDriveDpDevice());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.ISlaveHeadModules", new ISlaveDevice());
            s_Enrollees.Add("Siemens.Welrator.HwConfiguration.Model.MastersystemData.HeadModules", new IODevice());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.StartDrivePnHeadModules", new StartDrivePnDevice());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.Slave.Im174Telegrams", new Im174Device());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.Slave.Tlg39xs", new Tlg39x());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.Module.WithOutput", new NormModule());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.TelegramEncoder", new TelegramEncoder());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.Slave.OnboardPTOs", new OnboardPTO());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.Slave.TMPTOs", new TmPTOModule());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.TorqueNormModule", new TorqueNormModule());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.StartDriveDeviceTorquePN", new StartDriveDeviceTorquePN());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.StartDriveDeviceTorqueDP", new StartDriveDeviceTorqueDP());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.Slave.OnboardTimerDIDQs", new OnboardTimerDIDQ());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.SDRTlg39x", new SDRTlg39x());
            s_Enrollees.Add("Siemens.Welrator.Tech.Base.DOSelector.Browsing.TmGaNDrive", new TmGaNDrive());
        }

        /// <summary>
        /// The PROFINET API numbers of the StartDrive and TM submodules; their ident numbers carry the telegram id.
        /// </summary>
        internal enum ProfinetComponentApi : uint { StartDrive = 0x3A00, Tm = 0x3D00 }

        internal delegate IBrowsableCollection GetCollectionDelegate(IBrowsable parent, IBrowsingFilter filter);
        internal delegate IList<DriveObject> ProposedBrowsablesDelegate(AddressProvidingObject parent);

        /// <summary>
        /// The wrapped browsable; it is null on prototypes, for which IsLink reports true.
        /// </summary>
        private IBrowsable m_Base;
        private DriveObjectTypeInfo m_TypeInfo;
        private DeviceItem m_DeviceItem;

        /// <summary>
        ///     Is hold the "ShowAllModules" value from the Forms. The settings make it possible to collect all modules from the hardware configuration
        /// </summary>
        protected bool m_bShowAllModules;
        /// <summary>
        /// Returns the value last stored by ShowAllModulesSet without reading the context again.
        /// </summary>
        protected bool _ShowAllModules { get { return (m_bShowAllModules); } }

        /// <summary>
        /// Used by the prototypes in the relation table. It leaves m_Base, m_DeviceItem and
        /// m_TypeInfo null, so members that read them need a node built from a DeviceItem.
        /// </summary>
        protected DriveObject() { }

        /// <summary>
        /// m_TypeInfo must exist before TypeName is set, because the setter writes into it. The
        /// setter stores the runtime class name, for example
        /// "Siemens.Welrator.Tech.Base.DOSelector.InOutDrive".
        /// </summary>
        internal DriveObject(DeviceItem item)
        {
            m_Base = item.Browsable;
            m_DeviceItem = new DeviceItem(m_Base);
            m_TypeInfo = new DriveObjectTypeInfo(m_Base.GetBrowsableType());
            TypeName = GetType().ToString();

            // Five properties here plus eight from AddMoreBrowsingAttributes make thirteen.
            // Dictionary.Add throws on a repeated name, so new keys must stay unique. The getters
            // bind to virtual methods, so a subclass override such as LocalModulesFolder.GetName
            // is what runs.
            m_Properties.Add("Icon", new DriveObjectProperty(this, "Icon", GetIcon));
            m_Properties.Add("Siemens.Welrator.Tech.Base.DOSelector.DriveObject.MsSubtype", new DriveObjectProperty(this, "Siemens.Welrator.Tech.Base.DOSelector.DriveObject.MsSubtype", RetrieveSubtype));
            m_Properties.Add("Siemens.Automation.ObjectFrame.ICoreAttributes.Name", new DriveObjectProperty(this, "Siemens.Automation.ObjectFrame.ICoreAttributes.Name", GetName));
            m_Properties.Add("Siemens.Welrator.Tech.Base.DOSelector.DriveObject.ConnectedToName", new DriveObjectProperty(this, "Siemens.Welrator.Tech.Base.DOSelector.DriveObject.ConnectedToName", GetConnectedToName));
            m_Properties.Add("Siemens.Welrator.Tech.Base.DOSelector.DriveObject.TypeName", new DriveObjectProperty(this, "Siemens.Welrator.Tech.Base.DOSelector.DriveObject.TypeName", GetTypeName));
            AddMoreBrowsingAttributes();
        }

        /// <summary>
        /// Returns the core object of this drive object.
        /// </summary>
        public virtual ICoreObject CoreObject {
            get { return m_DeviceItem.CoreObject; }
        }

        private string TypeName
        {
            set
            {
                m_TypeInfo.TypeName = value;
            }
        }

        internal DeviceItem DeviceItem
        {
            get { return m_DeviceItem; }
        }

        /// <summary>
        /// The controller root this node belongs to. When it is null, GetTypeName falls back to the
        /// device type name and GetConnectedToName returns "UNKNOWN".
        /// </summary>
        internal S7ControllerTargetData FirstAncestor { get; set; }

        internal virtual IBrowsableCollection Children
        {
            get { return new BrowsableCollection(); }
        }

        // Return the related children for the given relation.
        protected virtual IBrowsableCollection GetRelatedObjects(string relationName)
        {
            // Default for relation queries made through the public GetRelatedObjects: it returns
            // null, meaning no related objects.
            return null;
        }

        /// <summary>
        /// Default builds no children; the prototypes in the relation table override it to create
        /// nodes for a given parent.
        /// </summary>
        internal virtual IBrowsableCollection GetCollection2(IBrowsable parent, IBrowsingFilter filter)
        {
            return new BrowsableCollection();
        }

        internal static IBrowsableCollection GetChildren(string relation, IBrowsable parent, IBrowsingFilter filter)
        {
            IBrowsableCollection collection = new BrowsableCollection();
            try
            {
                // An unknown relation throws KeyNotFoundException from the lookup and yields the
                // empty collection. A KeyNotFoundException raised inside GetCollection2 is
                // swallowed in the same way.
                collection = s_Enrollees[relation].GetCollection2(parent, filter);
            }
            catch (KeyNotFoundException) { }
            return collection;
        }

        internal virtual BrowsableCollection GetBrowsables(DeviceItem module)
        {
            // Only subclasses that override this can be asked for the browsables of a module.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Without a telegram-name callback on the controller root, the plain device type name is
        /// shown. With one, non-Selectable nodes show an empty string, and Selectable nodes let the
        /// callback build the name from the input address, output address, telegram id and device
        /// type name. The id passed is -1 when the telegram has no id getter or no id object.
        /// </summary>
        protected virtual string GetTypeName()
        {
            if (FirstAncestor == null || FirstAncestor.GetTelegramNameCallback == null)
            {
                return m_DeviceItem.TypeName;
            }

            Selectable owner = this as Selectable;
            if (owner == null)
                return string.Empty;

            return FirstAncestor.GetTelegramNameCallback(owner.InputAddress, owner.OutputAddress, owner.Telegram.IdGetter == null || owner.Telegram.IdCoreObject == null ? -1 : owner.Telegram.IdGetter(owner.Telegram.IdCoreObject), m_DeviceItem.TypeName);
        }

        /// <summary>
        /// Write-only from outside. RetrieveSubtype reads it for the MsSubtype property, which
        /// stays null until it is set.
        /// </summary>
        public string MsSubtype { private get; set; }

        protected virtual string RetrieveSubtype()
        {
            return MsSubtype;
        }

        protected virtual ImageResource GetIcon()
        {
            return m_TypeInfo.GetIcon();
        }

        /// <summary>
        /// Copies CheckedState from the picker context reached through the parent's controller
        /// root. If the parent, the root or the context is missing, the stored value (initially
        /// false) is returned unchanged.
        /// </summary>
        protected bool ShowAllModulesSet(DriveObject parent)
        {
            if (parent != null && parent.FirstAncestor != null && parent.FirstAncestor.GetDOSelectorContext != null)
            {
                m_bShowAllModules = parent.FirstAncestor.GetDOSelectorContext.CheckedState;
            }
            return (m_bShowAllModules);
        }

        /// <summary>
        /// Returns "UNKNOWN" when there is no controller root or the root has no telegram-name
        /// callback. Otherwise non-Selectable nodes give an empty string, and Selectable nodes get
        /// the to-name callback's answer for their input and output addresses.
        /// </summary>
        protected string GetConnectedToName()
        {
            if (FirstAncestor == null || FirstAncestor.GetTelegramNameCallback == null)
            {
                return "UNKNOWN";
            }

            Selectable owner = this as Selectable;
            if (owner == null)
                return string.Empty;

            return FirstAncestor.GetToNameCallback(owner.InputAddress, owner.OutputAddress);
        }

        public IBrowsableCollection GetBrowsedChildren(IDOSelectorDataProvider provider, string scope, System.Collections.Specialized.StringDictionary dict = null)
        {
            // Loads a generic browser from the working context on every call, so
            // provider.WorkingContext must be set.
            IGenericBrowser browser = provider.WorkingContext.DlcManager.Load("Siemens.Automation.CommonServices.GenericBrowser") as IGenericBrowser;
            browser.InitBrowser("Siemens.Welrator.Tech.Base.DOSelector.DriveTelegram");
            // Resetting first stops a scope left from an earlier use of the browser from narrowing
            // this query; an empty scope string browses with no scope at all.
            browser.ResetViewScope();
            if ("" != scope)
            {
                browser.DefineViewScope(scope);
            }
            // With dict, named filter values such as those built by
            // DOSelectorContext.NamedFilterValues are passed to the browser together with this
            // node.
            IBrowsableCollection browsedChilds = dict == null ? browser.GetChildren(this,
                                                                BrowsableCollectionBehavior.None) :
                                                                browser.GetChildren(this, dict,
                                                                BrowsableCollectionBehavior.None);
           IDlc dlc = browser as IDlc;
           // The browser is unloaded only when it reports that it can detach; otherwise it stays
           // loaded in the manager.
           if (dlc != null && dlc.CanUnload == PreDetachResults.CanDetach)
           {
               provider.WorkingContext.DlcManager.Unload(dlc);
           }
            return browsedChilds;
        }

        public IBrowsableCollection GetBrowsedChildren(IDOSelectorDataProvider provider, string[] scope, System.Collections.Specialized.StringDictionary dict = null)
        {
            IGenericBrowser browser = provider.WorkingContext.DlcManager.Load("Siemens.Automation.CommonServices.GenericBrowser") as IGenericBrowser;
            browser.InitBrowser("Siemens.Welrator.Tech.Base.DOSelector.DriveTelegram");
            browser.ResetViewScope();
            // A null or empty scope array leaves the browser unscoped; otherwise all given scopes
            // are defined at once, like the arrays built by SetObjectPickerScopes.
            if (scope != null && scope.Count() != 0)
            {
                browser.DefineViewScope(scope);
            }
            IBrowsableCollection browsedChilds = dict == null ? browser.GetChildren(this,
                                                                BrowsableCollectionBehavior.None) :
                                                                browser.GetChildren(this, dict,
                                                                BrowsableCollectionBehavior.None);
            IDlc dlc = browser as IDlc;
            if (dlc != null && dlc.CanUnload == PreDetachResults.CanDetach)
            {
                provider.WorkingContext.DlcManager.Unload(dlc);
            }
            return browsedChilds;
        }

        public IBrowsableTypeInfo GetBrowsableType()
        {
            return m_TypeInfo;
        }

        /// <summary>
        /// Only the first relation name is used; the filter, sorter, preload attributes and
        /// behavior are ignored. A null or empty array, or a null or empty first name, throws
        /// NotSupportedException.
        /// </summary>
        public IBrowsableCollection GetRelatedObjects(string[] relationNames, IBrowsingFilter filter, IBrowsingSorter sorter, string[] preloadAttributes, BrowsableCollectionBehavior collectionBehavior)
        {
            if (relationNames == null)
            {
                throw new NotSupportedException();
            }
            if (relationNames.Length < 1 || string.IsNullOrEmpty(relationNames[0]))
            {
                throw new NotSupportedException();
            }
            var relationName = relationNames[0];

            return GetRelatedObjects(relationName);
        }

        // Returns whether the referenced object is deleted.
        public bool IsDeleted
        {
            get { return m_Base.IsDeleted; }
        }

        // Return whether this browsing object is a link to another object.
        public bool IsLink
        {
            // A node without a wrapped browsable, such as a prototype, counts as a link.
            get { return m_Base == null || m_Base.IsLink; }
        }

        // Returns whether multiple relation queries are supported.
        public bool SupportsMultiRelationQuery
        {
            get { return m_Base.SupportsMultiRelationQuery; }
        }

        public event EventHandler ObjectChanged;

        public IList<string> Properties
        {
            get
            {
                // Returns a new list on every read, so callers cannot change the registered set
                // through it.
                return m_Properties.Keys.ToList();
            }
        }

        public IPropertyAdapter this[string name]
        {
            get
            {
                // An unknown name gives null instead of throwing.
                IPropertyAdapter propAdapter = null;
                if (Properties.Contains(name))
                {
                    propAdapter = m_Properties[name];
                }
                return propAdapter;
            }
        }

        public object GetService(Type serviceType)
        {
            // Only IPropertyContainer resolves, to this node; every other service type gives null.
            object service = null;
            if (typeof(IPropertyContainer) == serviceType)
            {
                service = this;
            }
            return service;
        }

        /// <summary>This method actualizes all the properties a DriveObject offers per default</summary>
        private void AddMoreBrowsingAttributes()
        {
            // Registers eight more properties under a shared prefix. The "...DriveObject.Name"
            // entry uses the same GetName getter as the ICoreAttributes name property.
            string CP_DriveObjectPrefix = "Siemens.Welrator.Tech.Base.DOSelector.DriveObject.";
            // Adding subtype to the attributes
            m_Properties.Add(CP_DriveObjectPrefix + "Subtype", new DriveObjectProperty(this, CP_DriveObjectPrefix + "Subtype", GetSubtype));
            // Adding positionnumber.
            m_Properties.Add(CP_DriveObjectPrefix + "PositionNumber", new DriveObjectProperty(this, CP_DriveObjectPrefix + "PositionNumber", GetPositionNumber));
            // Adding targetsDriveProperty.
            m_Properties.Add(CP_DriveObjectPrefix + "TargetsDriveProperty", new DriveObjectProperty(this, CP_DriveObjectPrefix + "TargetsDriveProperty", GetTargetsDriveProperty));
            // Adding targetsMC_DriveConfiguration.
            m_Properties.Add(CP_DriveObjectPrefix + "TargetsMC_DriveConfiguration", new DriveObjectProperty(this, CP_DriveObjectPrefix + "TargetsMC_DriveConfiguration", GetTargetsMC_DriveConfiguration));
            // Adding drive name.
            m_Properties.Add(CP_DriveObjectPrefix + "Name", new DriveObjectProperty(this, CP_DriveObjectPrefix + "Name", GetName));
            // Adding device order number.
            m_Properties.Add(CP_DriveObjectPrefix + "OrderNumber", new DriveObjectProperty(this, CP_DriveObjectPrefix + "OrderNumber", GetOrderNumber));
            // Adding SinumerikInternalDrive.
            m_Properties.Add(CP_DriveObjectPrefix + "SinumerikInternalDrive", new DriveObjectProperty(this, CP_DriveObjectPrefix + "SinumerikInternalDrive", GetTargetsSinumerikInternalDrive));
            // Adding IsWelratorDC.
            m_Properties.Add(CP_DriveObjectPrefix + "IsWelratorDC", new DriveObjectProperty(this, CP_DriveObjectPrefix + "IsWelratorDC", () =>
                {
                    // Yields "1" for device items whose configuration type name starts with the
                    // given S71500 CPU path and "0" for all others.
                    return m_DeviceItem.ConfigObjectTypeName.StartsWith("S71500\\CPU\\CPU_DT") ? "1" : "0";
                }));
        }

        /// <summary>Returning the subtype of a CoreObject  </summary>
        /// <returns>The subtype as String, If the string is empty, no subtype is available</returns>
        private string GetSubtype()
        {
            return (m_DeviceItem.Subtype);
        }

        /// <summary>Returning the positionnumber as string</summary>
        protected string GetPositionNumber()
        {
            return m_DeviceItem.PositionNumber.ToString();          
        }

        /// <summary>Returning the targetsDriveProperty as string</summary>
        private string GetTargetsDriveProperty()
        {
            string driveProperty = "";
            try
            {
                // Any exception while reading the linked target's drive property leaves the result
                // as an empty string.
                driveProperty = m_DeviceItem.LinkedTarget.DriveProperty.ToString();
            }
            // This exceptions are catching implementation errors.
            // Catching NotImplementedException is not possible because it is created within an anonymous method.
            catch (System.Exception)
            { }

            return driveProperty;
        }

        /// <summary>Returning the targetsMC_DriveConfiguration as string</summary>
        private string GetTargetsMC_DriveConfiguration()
        {
            string driveProperty = "";
            try
            {
                // Gives "1" when the target uses the transfer area and an empty string otherwise,
                // never "0", unlike IsWelratorDC.
                if (m_DeviceItem.LinkedTarget.MC_DriveConfiguration_UsesTransferArea)
                {
                    driveProperty = "1";
                }
            }
            // This exceptions are catching implementation errors.
            // Catching NotImplementedException is not possible because it is created within an anonymous method.
            catch (System.Exception)
            { }

            return driveProperty;
        }

        /// <summary>Returning the SinumerikInternalDrive flag as string</summary>
        private string GetTargetsSinumerikInternalDrive()
        {
            string driveProperty = "";
            try
            {
                // Follows the same pattern: "1" when the flag is set, and empty when it is clear
                // or cannot be read.
                if (m_DeviceItem.LinkedTarget.MC_DriveConfiguration_SinumerikInternalDrive)
                {
                    driveProperty = "1";
                }
            }
            // This exceptions are catching implementation errors.
            // Catching NotImplementedException is not possible because it is created within an anonymous method.
            catch (System.Exception)
            { }

            return driveProperty;
        }

        /// <summary>Returns the name of a drive object</summary>
        protected virtual string GetName()
        {
            // Overridable so that folders can show a fixed name; both name properties call it.
            return m_DeviceItem.Name;
        }

        /// <summary>Returns the order number of a drive object</summary>
        protected virtual string GetOrderNumber()
        {
            return m_DeviceItem.OrderNumber;
        }
    }
}
