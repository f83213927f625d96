using System;
using System.ComponentModel;
using Siemens.Automation.Basics.DataBinding;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    /// <summary>
    /// A dummy type converter to hide the value editor drop-down
    /// </summary>
    internal class DummyTypeConverter : TypeConverter
    {
        public DummyTypeConverter()
        {

        }

        /// <summary>
        /// For property-editor contexts the answer depends only on the adapter kind: true for slave
        /// adapters and false for all others. The source type is ignored.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            PETypeDescriptorContext peContext = context as PETypeDescriptorContext;
            if (peContext != null)
            {
                // We can only convert if 1. it is a proper PA and 2. if it's a slave PA
                return peContext.PropertyAdapter is SlaveAdapter;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Slave adapters get the value back unchanged. Every other case falls back to
        /// TypeConverter, which only handles InstanceDescriptor and otherwise throws
        /// NotSupportedException.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            PETypeDescriptorContext peContext = context as PETypeDescriptorContext;
            if (peContext != null)
            {
                // We can only convert if 1. it is a proper PA and 2. if it's a slave PA
                if (peContext.PropertyAdapter is SlaveAdapter)
                {
                    return value; // Just return the same value
                }
            }

            return base.ConvertFrom(context, culture, value);
        }

    }
}
