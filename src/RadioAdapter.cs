/*
 * Exposes a string property whose value is the key of a ConnectionState. Setting a value with a
 * different key moves to a new state and reconfigures the master adapter's "Axis" entry with the
 * type editor and converter that the new state picks from this adapter. Both type editors are
 * built once in the constructor from the data provider, one with the standard context and one with
 * the TM context. After reconfiguring, the setter raises an update on the Axis slave adapter and
 * then its own PropertyChanged.
 */
using System.ComponentModel;
using System;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.ObjectFrame;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class RadioAdapter : IPropertyAdapter, IServiceProvider
	{
		#region Fields
        private string m_Name;
		private MasterAdapter m_PropertyOwner;
		private RadioAdapterTypeConverter m_TypeConverter = new RadioAdapterTypeConverter();
		protected TypeConverter m_DummyTypeConverter;
		protected TypeConverter m_BlTypeConverter;
		protected object m_ProfidriveTypeEditor;
		protected object m_TmTypeEditor;
        private ConnectionState m_State;
        #endregion Fields

        #region Constructors
		internal RadioAdapter(string name, MasterAdapter masterAdapter, IDOSelectorDataProvider provider)
		{
			m_Name = name;
			m_PropertyOwner = masterAdapter;
			// Starts in the state reached by key 0, so the initial value reads as that state's
			// key.
			ConnectionState.NextState(0, ref m_State);
            m_ProfidriveTypeEditor = new DOSelectorUITypeEditor(new DOSelectorContext(provider), provider.WorkingContext);
			m_TmTypeEditor = new DOSelectorUITypeEditor(new DOSelectorContext4TM(provider), provider.WorkingContext);
			m_DummyTypeConverter = new DummyTypeConverter();
			m_BlTypeConverter = new BlTypeConverter();
		}
        #endregion Constructors

        #region Properties
		internal TypeConverter BlTypeConverter => m_BlTypeConverter;
		internal TypeConverter DummyTypeConverter => m_DummyTypeConverter;
		internal object TmTypeEditor => m_TmTypeEditor;
		internal object ProfiDriveTypeEditor => m_ProfidriveTypeEditor;
		public bool Browsable => true;
		public bool Enable => true;
		public event EventHandler<PropertyAdapterUpdateEventArgs> PropertyChanged;

		public string PropertyName => m_Name;

		public object PropertyOwner => m_PropertyOwner;

		public Type PropertyType => typeof(string);

		public virtual object PropertyValue
		{
			get
			{
				return ConnectionState.GetKey(m_State).ToString();
			}
			set
			{
				var oldState = m_State;
				// The incoming value is converted to an int key; if the state stays the same,
				// nothing is reconfigured or raised.
				ConnectionState.NextState(Convert.ToInt32(value), ref m_State);
				if (m_State == oldState)
                {
					return;
                }
				var drive = m_PropertyOwner.BlContainer["Axis"];
				drive.TypeEditor = m_State.GetTypeEditor(this);
				drive.TypeConverter = m_State.GetTypeConverter(this);

				(m_PropertyOwner["Axis"] as SlaveAdapter).RaiseUpdateEvent(this, new PropertyAdapterUpdateEventArgs(true, true));

				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyAdapterUpdateEventArgs());
			}
		}

		public bool ReadOnly => false;

		public TypeConverter TypeConverter => m_TypeConverter;

        public object TypeEditor => null;
        #endregion Properties

        #region Methods
		public void SetValueWithoutCommand(object value)
		{
		}

		/// <summary>
		/// Returns null for every service type, whereas SlaveAdapter supplies a prompt provider.
		/// </summary>
		public object GetService(Type serviceType)
		{
			return null;
		}
        #endregion Methods
    }
}
