/*
 * Exposes one value of a DriveObject as a read-only, non-browsable string property adapter for
 * data binding. The value is not stored: each read of PropertyValue calls the delegate supplied by
 * the owner, so it reflects the owner's state at that moment. Writes through PropertyValue or
 * SetValueWithoutCommand are discarded, and the adapter supplies no type converter or editor of
 * its own.
 */
using System;
using System.ComponentModel;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.Basics.Browsing;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    public class DriveObjectProperty : IPropertyAdapter, IServiceProvider
    {
        #region Fields

        private object m_PropertyOwner;

        private string m_PropertyName;

        /// <summary>
        /// Invoked on every PropertyValue read; nothing is cached between reads.
        /// </summary>
        private GetValueFromOwner m_GetDelegate;

        private Type m_PropertyType;

        #endregion Fields

        #region Methods

        #region internal Construktoren

        internal DriveObjectProperty(DriveObject owner, string name, GetValueFromOwner getDelegate)
        {
            // The declared type is fixed to string whatever the delegate actually returns.
            this.m_PropertyType = typeof(string);
            this.m_PropertyOwner = owner;
            this.m_PropertyName = name;
            this.m_GetDelegate = getDelegate;
        }
        #endregion internal Construktoren

        #endregion Methods

        #region Properties

        public bool Browsable
        {
            get { return false; }
        }

        public bool Enable
        {
            get	{ return true; }
        }

        public event EventHandler<PropertyAdapterUpdateEventArgs> PropertyChanged;

        public string PropertyName
        {
            get	{
                return this.m_PropertyName;
            }
        }

        public object PropertyOwner
        {
            get { return this.m_PropertyOwner; }
        }

        public Type PropertyType
        {
            get	{ return this.m_PropertyType;}
        }

        public object PropertyValue
        {
            get	{ return m_GetDelegate();}
            // Assignments are discarded, consistent with ReadOnly returning true.
            set	{}
        }

        public bool ReadOnly
        {
            get { return true; }
        }

        public void SetValueWithoutCommand(object value)
        {}

        public TypeConverter TypeConverter
        {
            get { return null;}
        }

        public object TypeEditor
        {
            get { return null; }
        }

        /// <summary>
        /// returns a service requested.(ie: 'IPropertyContainer')
        /// Required for UITypeEditors
        /// </summary>
        /// <param name="serviceType"></param>
        /// <returns>Service</returns>
        public object GetService(Type serviceType)
        {
            object service = null;

            // The adapter answers only IPropertyContainer requests, returning itself; any other
            // service type yields null.
            if (serviceType == typeof(IPropertyContainer))
                service = this;

            return service;
        }

        #endregion Properties

        #region Types

        /// <summary>
        /// Supplied by the owning DriveObject to produce the current value on demand.
        /// </summary>
        internal delegate object GetValueFromOwner();

        #endregion Types
    }
}
