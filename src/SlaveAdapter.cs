/*
 * Exposes one named entry of the master adapter's BlContainer as a property adapter. Type, value,
 * read-only flag, converter, editor and prompt provider are read from that entry on each access,
 * and writes go through the entry's UpdateFromAdapter. The constructor subscribes to the master's
 * PropertyChanged. RaiseUpdateEvent forwards that event, or any direct call, with this adapter as
 * sender.
 */
using System.ComponentModel;
using System;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.Basics;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
	internal class SlaveAdapter : IPropertyAdapter, IServiceProvider
	{
		#region Fields
        private string m_Name;
        private BlContainer m_PropertyOwner;
        #endregion Fields

        #region Constructors
        private SlaveAdapter() { }

		internal SlaveAdapter(string name, MasterAdapter masterAdapter)
		{
			m_Name = name;
			m_PropertyOwner = masterAdapter.BlContainer;
			masterAdapter.PropertyChanged += new EventHandler<PropertyAdapterUpdateEventArgs>(RaiseUpdateEvent);
		}

		internal void RaiseUpdateEvent(object sender, PropertyAdapterUpdateEventArgs e)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, e);
		}
        #endregion Constructors

        #region Properties
		public bool Browsable => true;
		public bool Enable => true;
		public event EventHandler<PropertyAdapterUpdateEventArgs> PropertyChanged;
		public string PropertyName => m_Name;

		public object PropertyOwner => m_PropertyOwner;
        
		public Type PropertyType => m_PropertyOwner[PropertyName].Type;

		public virtual object PropertyValue
		{
			get
			{
				return m_PropertyOwner[PropertyName].Value;
			}
			set
			{
				m_PropertyOwner[PropertyName].UpdateFromAdapter(value);
			}
		}

		public bool ReadOnly
		{
			get
			{
				return m_PropertyOwner[PropertyName].ReadOnly;
			}
		}
		/// <summary>
		/// Indexing the container again on each read means changes made to the entry show up on the
		/// next access, such as RadioAdapter swapping the Axis editor and converter.
		/// </summary>
		public TypeConverter TypeConverter => m_PropertyOwner[PropertyName].TypeConverter;

		public object TypeEditor => m_PropertyOwner[PropertyName].TypeEditor;
        #endregion Properties

        #region Methods
		public void SetValueWithoutCommand(object value)
		{
		}

		public object GetService(Type serviceType)
		{
			// Serves only prompt text, from the entry's provider; any other service request gets
			// null.
			if (serviceType == typeof(IPromptTextServiceProvider))
			{
				return m_PropertyOwner[PropertyName].PromptProvider;
			}
			return null;
		}
        #endregion Methods
    }
}
