/*
 * Defines the abstract base for the picker's business-logic objects. Each object carries a name, a
 * value, type converter and editor slots, a read-only flag and the Selectable whose telegram
 * supplies the channel data. Objects reach shared state through their BlContainer and its
 * MasterAdapter, and subclasses override the empty hooks for drop-down, picker updates and
 * core-object change or delete events. Two helpers serve the address and axis pickers: RootModules
 * gathers browsable modules under a restricting scope, and FindModuleFromBitAddress maps a bit
 * address to the device item whose address range contains it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Convert = System.Convert;
using Siemens.Automation.Basics;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.CommonServices;
using Siemens.Automation.FrameApplication;
using Siemens.Automation.FrameApplication.ObjectPicker;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.ObjectFrame.Events;
using Siemens.Automation.UI.Controls;
using Siemens.Welrator.HwConfiguration.Basics.Utilities.Addresses;
using Siemens.Welrator.HwConfiguration.BusinessLogic.Constants;
using AttributeValues = Siemens.Welrator.HwConfiguration.BusinessLogic.Constants.AttributeValues;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    /////////////////////////////////////////////////
    //  Business Logic Objects
    /////////////////////////////////////////////////
    public abstract class BlObject
    {
        // Setters shall not be used, because BlContainer shall do the complete handling
        // including handling of "wasModified" 
        public const String GenericBrowserView = "Siemens.Welrator.Tech.Base.DOSelector.DriveTelegram"; //tune on TecAddressCtrl.AddressPickerAdapter.GetGenericView(browseContext, addressIoType)
        /// <summary>
        /// Set once in the constructor. PropertyValue, InternalUse, IsTorquePicker and
        /// UpdateFromAdapter all go through this container.
        /// </summary>
        private BlContainer m_BlContainer;
        private String m_Name = "";
        private Object m_Value;
        private TypeConverter m_TypeConverter;
        private Object m_TypeEditor;
        private IPromptTextServiceProvider m_PromptProvider;
        /// <summary>
        /// Objects start read-only until a subclass or caller clears the flag.
        /// </summary>
        private bool m_ReadOnly = true;
        /// <summary>
        /// Source of Telegram and therefore of the channel properties; while it is null those
        /// properties return their fallback values.
        /// </summary>
        private Selectable m_Selectable;
        /// <summary>
        /// Compared as a string with the RadioButtons property value in IsTorquePicker.
        /// </summary>
        private const String TorquePicker = "8";

        protected IDOSelectorDataProvider Provider { get; private set; }

        /// <summary>
        /// A null provider throws NotSupportedException, so every constructed object has a
        /// provider. Each object starts with its own new BlTypeConverter and no type editor.
        /// </summary>
        protected BlObject(String name, BlContainer blContainer, IDOSelectorDataProvider provider)
        {
            if (provider == null)
            {
                throw new NotSupportedException();
            }
            m_Name = name;
            this.Provider = provider;
            m_BlContainer = blContainer;
            m_TypeConverter = new BlTypeConverter();
            m_TypeEditor = null;
        }

        internal String Name { get { return m_Name; } }

        /// <summary>
        /// Returns the runtime subclass, for example BlAxis, which is what the typeof checks in
        /// BlTypeConverter compare against.
        /// </summary>
        internal virtual Type Type { get { return GetType(); } }
        internal TypeConverter TypeConverter
        {
            get
            {
                return m_TypeConverter;
            }

            set
            {
                m_TypeConverter = value;
            }
        }

        internal Object Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        internal Object TypeEditor
        {
            get
            {
                return m_TypeEditor;
            }

            set
            {
                m_TypeEditor = value;
            }
        }

        internal IPromptTextServiceProvider PromptProvider
        {
            get
            {
                return m_PromptProvider;
            }

            set
            {
                m_PromptProvider = value;
            }
        }

        internal bool ReadOnly
        {
            get
            {
                return m_ReadOnly;
            }

            set
            {
                m_ReadOnly = value;
            }
        }

        internal BlContainer BlContainer
        {
            get { return m_BlContainer; }
        }

        /// <summary>
        /// Looks this object up again in its container by Name. It therefore reads and writes the
        /// same field as Value only when the object is registered under its own name, and a name
        /// that is not registered throws KeyNotFoundException.
        /// </summary>
        internal object PropertyValue
        {
            get
            {
                return BlContainer[Name].Value;
            }
            set
            {
                BlContainer[Name].Value = value;
            }
        }

        internal Selectable Selectable
        {
            get
            {
                return m_Selectable;
            }
            set
            {
                m_Selectable = value;
            }
        }

        // main logic attributes taken from Selectable
        internal RawTelegram Telegram
        {
            get
            {
                if (Selectable != null)
                {
                    return Selectable.Telegram;
                }
                return null;
            }
        }

        /// <summary>
        /// Without a telegram this reports one channel, consistent with the Channel fallback of 0.
        /// </summary>
        internal uint ChannelCount
        {
            get
            {
                if (Telegram != null)
                {
                    return Telegram.ChannelCount;
                }
                return 1;
            }
        }

        public uint Channel
        {
            get
            {
                if (Telegram != null)
                {
                    return Telegram.Channel;
                }
                return 0;
            }
        }

        /// <summary>
        /// Falls back to the text "0", so the displayed text agrees with Channel when there is no
        /// telegram.
        /// </summary>
        internal String ChannelDisplayString
        {
            get
            {
                if (Telegram != null)
                {
                    return Telegram.ChannelDisplayString;
                }
                return 0.ToString();
            }
        }

        /// <summary>
        /// Read from the MasterAdapter on every access; while it is true, the subscription helpers
        /// below do nothing.
        /// </summary>
        protected internal Boolean InternalUse
        {
            get
            {
                return m_BlContainer.MasterAdapter.InternalUse;
            }
        }


        internal virtual void OnDropDown()
        {
            // by default do nothing
        }

        /// <summary>
        /// The base behaviour only asks the MasterAdapter to raise its update event, so an override
        /// that does not call this version raises no update event.
        /// </summary>
        internal virtual void UpdateFromAdapter(Object o)
        {
            m_BlContainer.MasterAdapter.RaiseUpdateEvent();
        }

        internal virtual void UpdateFromPicker(Object o)
        {
            // by default do nothing
        }


        protected internal virtual void OnDelete(Object sender, CoreObjectEventArgs e)
        {
            // by default do nothing
        }

        protected internal virtual void OnChange(Object sender, CoreObjectEventArgs e)
        {
            // by default do nothing
        }

        // internal methods to subscribe and unsubscribe deletion or changes
        protected internal void SubscribeChanged(ICoreObject coreObject)
        {
            // Skipped for a null object and during internal use. Each call attaches OnChange once
            // more, so subscribe and unsubscribe calls must stay paired or the handler runs
            // several times per change.
            if (coreObject != null && InternalUse ==false)
            {
                (coreObject as ICoreObjectEvents).ObjectChangedEvent += OnChange;
            }
        }
        protected internal void UnsubscribeChanged(ICoreObject coreObject)
        {
            if (coreObject != null && InternalUse == false)
            {
                (coreObject as ICoreObjectEvents).ObjectChangedEvent -= OnChange;
            }
        }
        /// <summary>
        /// Uses the same null and InternalUse guard as the change helpers. If InternalUse differs
        /// between the subscribe and the unsubscribe, the unsubscribe is skipped and the handler
        /// stays attached.
        /// </summary>
        protected internal void SubscribeDeleted(ICoreObject coreObject)
        {
            if (coreObject != null && InternalUse == false)
            {
                (coreObject as ICoreObjectEvents).ObjectDeletedEvent += OnDelete;
            }
        }
        protected internal void UnsubscribeDeleted(ICoreObject coreObject)
        {
            if (coreObject != null && InternalUse == false)
            {
                (coreObject as ICoreObjectEvents).ObjectDeletedEvent -= OnDelete;
            }
        }

        /// <summary>
        /// True when the master adapter's RadioButtons value equals TorquePicker as a string; a
        /// null or non-string value gives false.
        /// </summary>
        protected internal Boolean IsTorquePicker()
        {
            return (BlContainer.MasterAdapter["RadioButtons"].PropertyValue as String) == TorquePicker;
        }

        // for axes and addresses compute compatible modules, requires an restriction scope
        protected BrowsableCollection RootModules(String restrictingScope)
        {
            // Browsing starts at the provider's root, wrapped as a controller target.
            S7ControllerTargetData rootSource = new S7ControllerTargetData(Provider.Root, null, null, null);
            BrowsableCollection roots = new BrowsableCollection();
            //iterate over root level
            IBrowsableCollection rootChildren = rootSource.GetBrowsedChildren(Provider, "AllModules", null);
            // These are the root children seen under the restricting scope; they are used only for
            // the local-module and built-in folders in the last loop.
            IBrowsableCollection restrictedChildren = rootSource.GetBrowsedChildren(Provider, restrictingScope, null);
            //iterate over first level children
            foreach (DriveObject rootChild in rootChildren)
            {
                // The first level is browsed under AllModules. Each child's own children under
                // AllModules or BSearch are collected here, and it is their children that end up
                // in the result.
                BrowsableCollection grandChildren = new BrowsableCollection();
                grandChildren.Add(rootChild.GetBrowsedChildren(Provider, new String[] { "AllModules", "BSearch" }, null), false);
                //iterate over second level children, e.g. subfolders of AllModules or BSearch
                foreach (DriveObject grandChild in grandChildren)
                {
                    //get all children of AllModules
                    IBrowsableCollection grandGrandChildren = grandChild.GetBrowsedChildren(Provider, new String[] { "AllModules", "BSearch" }, null);
                    roots.Add(grandGrandChildren, false);
                    //get all children of restrictingScope
                    IBrowsableCollection restrictedGrandGrandChildren = grandChild.GetBrowsedChildren(Provider, new String[] { restrictingScope, "BSearch" }, null);
                    // Each grandchild contributes children twice, once under AllModules and once
                    // under the restricting scope, and both sets are added to the result.
                    roots.Add(restrictedGrandGrandChildren, false);
                }
            }

            // add the children of LocalModules and Builtins within the restricting scope
            foreach (DriveObject restricted in restrictedChildren)
            {
                // Only LocalModulesFolder and BuiltinsFolder entries at root level contribute, and
                // only with their children inside the restricting scope.
                if (restricted is LocalModulesFolder || restricted is BuiltinsFolder)
                {
                    IBrowsableCollection restrictedChildrenScope = restricted.GetBrowsedChildren(Provider, new String[] { restrictingScope, "BSearch" }, null);
                    roots.Add(restrictedChildrenScope, false);
                }
            }
            return roots;
        }


        internal DeviceItem FindModuleFromBitAddress(uint address)
        {
            // return the DeviceItem which uses this address in its extent
            AttributeValues.IoType ioType = AttributeValues.IoType.None;
            // Only Input, Output and their BitAddress counterparts map to an IoType; any other
            // object returns null at once.
            if (Name == "Input" || Name == "BitAddressInput")
            {
                ioType = AttributeValues.IoType.Input;
            }
            else if (Name == "Output" || Name == "BitAddressOutput")
            {
                ioType = AttributeValues.IoType.Output;
            }
            else
            {
                return null;
            }

            KeyValuePair<ObjectId, IEnumerable<IPropertyContainer>> owner;
            // With caching on, the addressees of all IoTypes are fetched once into the dictionary
            // on MasterAdapter and reused by later calls, so the IoType is filtered per address.
            // Without caching, each call queries the service for the one IoType.
            if (MasterAdapter.CacheState)
            {
                if (MasterAdapter.m_AddresseeDict == null)
                {
                    MasterAdapter.m_AddresseeDict =
                        AddressServiceUtility.GetAddressServiceProvider(Provider.WorkingContext).GetNavigationService()
                            .GetAddressees(Provider.Root, AttributeValues.IoType.All, null);
                }
                // Start addresses are multiplied by 8 and then compared together with the length,
                // so both the address and GetLength are treated as bits. For example, a start of
                // 10 and a length of 16 cover bits 80 to 95, so address 85 matches and 96 does
                // not.
                owner = MasterAdapter.m_AddresseeDict.FirstOrDefault(
                    a =>
                        a.Value.FirstOrDefault(
                            b =>
                                (b.GetStartAddress() * 8 <= address) &&
                                (b.GetStartAddress() * 8 + b.GetLength() > address) &&
                                (b.GetIoType() == ioType)) != null);
            }
            else
            {
                owner =
                        AddressServiceUtility.GetAddressServiceProvider(Provider.WorkingContext)
                            .GetNavigationService()
                            .GetAddressees(Provider.Root, ioType, null)
                            .FirstOrDefault(
                                a =>
                                    a.Value.FirstOrDefault(
                                        b =>
                                            (b.GetStartAddress() * 8 <= address) &&
                                            (b.GetStartAddress() * 8 + b.GetLength() > address)) != null);
            }
            // When nothing matches, FirstOrDefault on key-value pairs yields a default pair with a
            // null Value, and this check turns that case into null.
            if (ObjectId.Null == owner.Key || owner.Value == null)
            {
                return null;
            }
            // The owner's ObjectId is resolved in the root's context and wrapped as a DeviceItem.
            return
                new DeviceItem(Provider.Root.Context.LookupInstance(owner.Key));
        }
    }
}
