// Stand-in for the engineering system's framework (property adapters and containers), not the real product.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace Siemens.Automation.Basics.DataBinding
{
    public interface IPropertyAdapter
    {
        bool Browsable { get; }
        bool Enable { get; }
        event EventHandler<PropertyAdapterUpdateEventArgs> PropertyChanged;
        string PropertyName { get; }
        object PropertyOwner { get; }
        Type PropertyType { get; }
        object PropertyValue { get; set; }
        bool ReadOnly { get; }
        void SetValueWithoutCommand(object value);
        TypeConverter TypeConverter { get; }
        object TypeEditor { get; }
    }

    public interface IPropertyContainer
    {
        IList<string> Properties { get; }
        IPropertyAdapter this[string name] { get; }
        event EventHandler ObjectChanged;
    }

    public enum PropertyChangedReason
    {
        Unknown,
        ValueChanged,
    }

    public interface IErrorInfo
    {
        string Message { get; }
    }

    public class PropertyAdapterUpdateEventArgs : EventArgs
    {
        public PropertyAdapterUpdateEventArgs() { }

        public PropertyAdapterUpdateEventArgs(bool updateControlState, bool updateControlStateExclusive)
            : this(null, PropertyChangedReason.Unknown, updateControlState, updateControlStateExclusive) { }

        public PropertyAdapterUpdateEventArgs(PropertyChangedReason changedReason, bool updateControlState, bool updateControlStateExclusive)
            : this(null, changedReason, updateControlState, updateControlStateExclusive) { }

        public PropertyAdapterUpdateEventArgs(IErrorInfo errorInfo, bool updateControlStateExclusive)
            : this(errorInfo, PropertyChangedReason.Unknown, false, updateControlStateExclusive) { }

        public PropertyAdapterUpdateEventArgs(IErrorInfo errorInfo, PropertyChangedReason changedReason, bool updateControlState, bool updateControlStateExclusive)
        {
            ErrorInfo = errorInfo;
            ChangedReason = changedReason;
            UpdateControlState = updateControlState;
            UpdateControlStateExclusive = updateControlStateExclusive;
        }

        public IErrorInfo ErrorInfo { get; }
        public PropertyChangedReason ChangedReason { get; }
        public bool UpdateControlState { get; }
        public bool UpdateControlStateExclusive { get; }
    }

    public interface IPromptTextServiceProvider
    {
        object GetPromptText(ITypeDescriptorContext typeDescriptorContext, CultureInfo cultureInfo);
        bool IsPromptText(ITypeDescriptorContext typeDescriptorContext);
    }

    public interface IPETypeDescriptorContext : ITypeDescriptorContext
    {
        IPropertyAdapter PropertyAdapter { get; }
    }

    /// <summary>
    /// The type descriptor context that hands a property adapter to type converters and editors.
    /// </summary>
    public class PETypeDescriptorContext : IPETypeDescriptorContext
    {
        public PETypeDescriptorContext(object instance, IPropertyAdapter propertyAdapter)
        {
            Instance = instance;
            PropertyAdapter = propertyAdapter;
        }

        public IPropertyAdapter PropertyAdapter { get; }

        public IContainer Container { get { return null; } }

        public object Instance { get; }

        public PropertyDescriptor PropertyDescriptor { get { return null; } }

        public void OnComponentChanged() { }

        public bool OnComponentChanging() { return true; }

        public object GetService(Type serviceType)
        {
            return (PropertyAdapter as IServiceProvider)?.GetService(serviceType);
        }
    }
}
