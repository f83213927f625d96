using System;
using System.Collections.Generic;
using System.ComponentModel;
using Siemens.Automation.Basics;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.FrameApplication.ObjectPicker;
using Siemens.Automation.ObjectFrame;
using Siemens.Welrator.HwConfiguration.Model;
using Siemens.Welrator.Tech.Base.DOSelector.Openness;
using Siemens.Automation.UI.Controls;
using System.Diagnostics;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    /// <summary>
    /// Uses an ObjectPickerPropertyAdapter for the editing UI, but reads and writes values through
    /// the master's BlContainer.
    /// </summary>
    class SlaveAdapter2 : IPropertyAdapter
    {
        private BlContainer m_PropertyOwner;
        private IPropertyAdapter m_OP;

        internal SlaveAdapter2(
            string propertyName, 
            IObjectPickerContext objectPickerContext,
            MasterAdapter masterAdapter)
        {
            m_OP = new ObjectPickerPropertyAdapter(
                propertyName,
                objectPickerContext,
                null);

            // Forwards changes from the picker adapter.
            m_OP.PropertyChanged += new EventHandler<PropertyAdapterUpdateEventArgs>(OnOPPropertyChanged);

            System.Windows.Forms.IWin32Window test = m_OP.TypeEditor as System.Windows.Forms.IWin32Window;
            // Checked in debug builds only: the picker's type editor must be a window.
            System.Diagnostics.Debug.Assert(test != null);

            // The container is captured once. If the master's PropertyValue later swaps its
            // container, this adapter keeps the old one.
            m_PropertyOwner = masterAdapter.BlContainer;
            // Re-raises the master's changes with this adapter as sender.
            masterAdapter.PropertyChanged += new EventHandler<PropertyAdapterUpdateEventArgs>(RaiseUpdateEvent);
        }

        /// <summary>
        /// Raises the PropertyChanged event from the Container.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Siemens.Automation.Basics.DataBinding.PropertyAdapterUpdateEventArgs"/> instance containing the event data.</param>
        private void RaiseUpdateEvent(object sender, PropertyAdapterUpdateEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Keeps the picker adapter as sender, unlike RaiseUpdateEvent, which substitutes this
        /// adapter.
        /// </summary>
        private void OnOPPropertyChanged(object sender, PropertyAdapterUpdateEventArgs e)
        {
            PropertyChanged(sender, e);
        }


        public bool Browsable
        {
            get { return m_OP.Browsable; }
        }

        public bool Enable
        {
            get { return m_OP.Enable; }
        }

        #region IPropertyAdapter Members

        public event EventHandler<PropertyAdapterUpdateEventArgs> PropertyChanged;

        public string PropertyName
        {
            get { return m_OP.PropertyName; }
        }

        public object PropertyOwner
        {
            get { return m_PropertyOwner; }
        }

        public Type PropertyType
        {
            // Type and value come from the container entry named PropertyName, so that entry must
            // exist.
            get { return m_PropertyOwner[PropertyName].Type; }
        }

        public object PropertyValue
        {
            get { return m_PropertyOwner[PropertyName].Value; }
            set { m_PropertyOwner[PropertyName].UpdateFromAdapter(value); }
        }

        public bool ReadOnly
        {
            get { return m_OP.ReadOnly; }
        }

        public void SetValueWithoutCommand(object value)
        {
            m_OP.SetValueWithoutCommand(value);
        }

        public TypeConverter TypeConverter
        {
            // A new converter is created on every read.
            get { return new BlTypeConverter(); }
        }

        public object TypeEditor
        {
            get { return m_OP.TypeEditor; }
        }

        public object GetService(Type serviceType)
        {
            return ((IServiceProvider)m_OP).GetService(serviceType);
        }

        #endregion
    }




    /// <summary>
    /// The MasterAdapter class provides IPropertyAdapter and IPropertyContainer.
    /// All SlaveAdapters are available through this class.
    /// </summary>
    public class MasterAdapter : IPropertyAdapter, IPropertyContainer, IDisposable
    {
        /// <summary>
        /// m_BlContainer is the container.
        /// Provides IPropertyAdapter for every Container Key
        /// </summary>
        private BlContainer m_BlContainer;

        /// <summary>
        /// m_AdapterList is a List Collection of IPropertyAdapter.
        /// Allows it to iterate through all the Adapters.
        /// </summary>
        private IList<IPropertyAdapter> m_AdapterList;

        /// <summary>
        ///  Provides Properties that are preset and won't change on update.
        /// </summary>
        private IDOSelectorDataProvider m_Provider;

        #region State

        /// <summary>
        /// Static, so the cache setting is shared by all MasterAdapter instances.
        /// </summary>
        private static bool m_CacheState;

        /// <summary>
        /// A Dictionary containing all the Addressee holding addresses of telegrams.
        /// </summary>
        internal static IDictionary<ObjectId, IEnumerable<IPropertyContainer>> m_AddresseeDict;
        #endregion

        /// <summary>
        /// The Constructor for MasterAdapter
        /// </summary>
        /// <param name="provider"> Contains some Basic Properties to be pre-set</param>
        /// <see cref="IDOSelectorDataProvider"/>
        public MasterAdapter(IDOSelectorDataProvider provider)
        {
            // The container must exist first, because the slave list is built from its keys.
            m_BlContainer = new BlContainer(this,provider);
            m_AdapterList = new List<IPropertyAdapter>();
            m_Provider = provider;

            // Iterating through the Adapter List adding a Slave for each.
            foreach (string key in m_BlContainer.BlObjectDictionary.Keys)
            {
                // One slave per container key. The RadioAdapter is added last under
                // "RadioButtons".
                m_AdapterList.Add(new SlaveAdapter(key, this));
            }

            m_AdapterList.Add(new RadioAdapter("RadioButtons", this, provider));
        }

        /// <summary>
        /// Gets the BL container.
        /// Providing internal access to the Container this MasterAdapter holds.
        /// </summary>
        /// <value>The bl container.</value>
        internal BlContainer BlContainer
        {
            get { return m_BlContainer; }
        }

        /// <summary>
        /// Gets the data provider.
        /// Provides the internal access to the Data Provider, therefore to the relevant parameters.
        /// </summary>
        /// <value>The data provider.</value>
        internal IDOSelectorDataProvider DataProvider
        {
            get { return m_Provider; }
        }

        internal bool InternalUse
        {
            get; 
            set;
        }


        /// <summary>
        /// Gets or sets a value indicating whether [cache state] is being used.
        /// Determines whether to cache(true) drive Addressee's or fetch them every time (false).
        /// Setting false is a solution for some bad behaviour in relation to ObjectPicker.
        /// </summary>
        /// <value><c>true</c> if [cache state]; otherwise, <c>false</c>.</value>
        public static bool CacheState
        {
            get { return m_CacheState; }
            // Setting either value discards the cache, so toggling forces addressees to be fetched
            // again.
            set { m_AddresseeDict = null; m_CacheState = value; }
        }


        /// <summary>
        /// Raises the PropertyChanged event from the Container.
        /// </summary>
        internal void RaiseUpdateEvent()
        {
            // PropertyChanged is raised before ObjectChanged. Listeners of both see them in that
            // order.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyAdapterUpdateEventArgs());
            }

            // Fire ObjectChanged Event
            // This is required to properly fulfill the external drive object picker context change requirement
            // RaisePropertyChange is not sufficient in that case.
            if (ObjectChanged != null)
            {
                ObjectChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// System.IDisposable.Dispose implementation
        /// </summary>
        public void Dispose()
        {
            // Resets only the container. Adapters and event subscriptions stay as they are.
            m_BlContainer.ResetContainer();
        }


        #region IPropertyAdapter Member

       
        /// <summary>
        /// Replaced by Adapter [0] properties
        /// </summary>
        /// <value></value>
        /// <see cref="Siemens.Automation.Basics.DataBinding.IPropertyAdapter.Browsable" />
        public bool Browsable
        {
            get { return true; }
        }

        /// <summary>
        /// Replaced by Adapter [0] properties
        /// </summary>
        /// <value></value>
        /// <see cref="Siemens.Automation.Basics.DataBinding.IPropertyAdapter.Enable" />
        public bool Enable
        {
            get { return true; }
        }

        public event EventHandler<PropertyAdapterUpdateEventArgs> PropertyChanged;

        /// <summary>
        /// Gets the name of the property, which is always empty.
        /// </summary>
        /// <value>The name of the property.</value>
        public string PropertyName
        {
            get { return ""; }
        }

        /// <summary>
        /// Replaced by Adapter [0] properties
        /// </summary>
        /// <value>The property owner.</value>
        /// <see cref="Siemens.Automation.Basics.DataBinding.IPropertyAdapter.PropertyOwner" />
        public object PropertyOwner
        {
            get { return null; }
        }

        /// <summary>
        /// Replaced by Adapter [0] properties
        /// </summary>
        /// <value>The type of the property.</value>
        /// <see cref="Siemens.Automation.Basics.DataBinding.IPropertyAdapter.PropertyType" />
        public Type PropertyType
        {
            get { return typeof(string); }
        }
        
        /// <summary>
        /// Replaced by Adapter [0] properties
        /// </summary>
        /// <see cref="Siemens.Automation.Basics.DataBinding.IPropertyAdapter.PropertyValue" />
        public object PropertyValue
        {
            // The value is the container itself, not a single property.
            get { return m_BlContainer; }
            set
            {
                // A value that is not a BlContainer stores null.
                m_BlContainer = value as BlContainer;
                PropertyChanged(this, new PropertyAdapterUpdateEventArgs());
                // Fire ObjectChanged Event
                // This is required to properly fulfill the external drive object picker context change requirement
                // RaisePropertyChange is not sufficient in that case.
                if (ObjectChanged != null)
                {
                    ObjectChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Replaced by Adapter [0] properties
        /// </summary>
        /// <value></value>
        /// <see cref="Siemens.Automation.Basics.DataBinding.IPropertyAdapter.ReadOnly" />
        public bool ReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Replaced by Adapter [0] properties
        /// </summary>
        /// <param name="value"></param>
        /// <see cref="Siemens.Automation.Basics.DataBinding.IPropertyAdapter.SetValueWithoutCommand"/>
        public void SetValueWithoutCommand(object value)
        {
        }

        /// <summary>
        /// Replaced by Adapter [0] properties
        /// </summary>
        /// <value></value>
        /// <see cref="Siemens.Automation.Basics.DataBinding.IPropertyAdapter.TypeConverter" />
        public System.ComponentModel.TypeConverter TypeConverter
        {
            get { return null; }
        }

        /// <summary>
        /// Replaced by Adapter [0] properties
        /// </summary>
        /// <value></value>
        /// <see cref="Siemens.Automation.Basics.DataBinding.IPropertyAdapter.TypeEditor" />
        public object TypeEditor
        {
            get { return null; }
        }

        public event EventHandler ObjectChanged;


        #endregion

        #region IPropertyContainer Members

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <value>The properties.</value>
        public IList<string> Properties
        {
            get 
            {
                IList<string> properties = new List<string>();
                // Rebuilt from the container keys on each read. It does not include
                // "RadioButtons".
                foreach(string key in m_BlContainer.BlObjectDictionary.Keys)
                {
                    properties.Add(key);
                }
                return properties; 
            }
        }

        /// <summary>
        /// Gets the <see cref="Siemens.Automation.Basics.DataBinding.IPropertyAdapter"/> with the specified name.
        /// </summary>
        /// <value></value>
        public IPropertyAdapter this[string name]
        {
            get 
            {
                IPropertyAdapter reqAdapter = null;
                // Linear search, and the first adapter with a matching name wins. An unknown name
                // returns null.
                foreach (IPropertyAdapter adapter in m_AdapterList)
                {
                    if (name == adapter.PropertyName)
                    {
                        reqAdapter = adapter;
                        break;
                    }
                }

                return reqAdapter;
            }
        }

        #endregion

        #region IServiceProvider Member

        public object GetService(Type serviceType)
        {
            return null;
        }

        #endregion


        #region Private functions
        private void RaiseUpdateEventFromOPPAdapter(object sender, PropertyAdapterUpdateEventArgs e)
        {
            IPropertyAdapter adapter = sender as IPropertyAdapter;
            ICoreObject coreObject = adapter.PropertyValue as ICoreObject;
            m_BlContainer[adapter.PropertyName].UpdateFromAdapter(coreObject);
        }
        #endregion

        /// <summary>
        /// A callback function that calls updates of autoselected values.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Siemens.Automation.UI.Controls.DropDownDialogEventArgs"/> instance containing the event data.</param>
        public void OnDropDown(object sender, DropDownDialogEventArgs e)
        {
            // Always targets the "Axis" entry, so the container must contain one.
            this.m_BlContainer["Axis"].OnDropDown();
        }

        /// <summary>
        /// Get the Addressresolver
        /// The resolver takis account for shared controller states
        /// </summary>
        public static IAddressResolver GetAddressResolver(ICoreObject cpu, IWorkingContext workingcontext)
        {
            // Throws ArgumentException for a null CPU or a core object that is not a controller
            // target.
            if(cpu == null || cpu.IsTypeOf(typeof(Siemens.Welrator.HwConfiguration.Model.S7ControllerTargetData)) == false)
            {
                throw new ArgumentException();
            }

            // A new resolver is created on every call.
            return new OpennessResolver(cpu, workingcontext);
        }


        /// <summary>
        /// Gets the list of channel relevant drive objects.
        /// </summary>
        /// <returns></returns>
        internal static IList<DriveObject> GetChannelRelevantDriveObjectList()
        {
            DriveObjectListHandler driveList = new DriveObjectListHandler();
            return driveList.GetChannelRelevantDriveObjectList();
        }

        /// <summary>
        /// Builds a temporary adapter and writes the encoder addresses so the Axis entry can
        /// resolve a selectable. Returns null for a missing provider, missing data, no Axis
        /// adapter, or a value that is not a BlAxis.
        /// </summary>
        internal static Selectable GetActorSelectable(IDOSelectorDataProvider3 provider)
        {
            if (provider == null) return null;

            var data = provider.GetEncoderData();

            if (data == null) return null;

            var adapter = new MasterAdapter(provider);
            adapter.InternalUse = true;

            // A negative address means unset. For example, input 256 with output -1 writes only
            // "Input" = "256".
            if (data.InputAddress > -1) adapter["Input"].PropertyValue = Convert.ToString(data.InputAddress);
            if (data.OutputAddress > -1) adapter["Output"].PropertyValue = Convert.ToString(data.OutputAddress);

            // The indexer returns null when no adapter is named "Axis".
            var ax = adapter["Axis"];
            if (ax == null) return null;

            var blAx = ax.PropertyValue as BlAxis;
            if (blAx != null) return blAx.Selectable;

            return null;
        }
    }
}
