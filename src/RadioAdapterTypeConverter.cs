/*
 * Lets values for a RadioAdapter pass through conversion unchanged: with a PETypeDescriptorContext
 * for a RadioAdapter, any source type is accepted and the value is returned as is. A PE context
 * for another adapter makes CanConvertFrom return false, and ConvertFrom then falls back to the
 * base class. Other contexts use the base TypeConverter.
 */
using System.ComponentModel;
using System;
using System.Globalization;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Automation.ObjectFrame;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
	internal class RadioAdapterTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			PETypeDescriptorContext peContext = context as PETypeDescriptorContext;
			if (peContext != null)
			{
				return peContext.PropertyAdapter is RadioAdapter;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			PETypeDescriptorContext peContext = context as PETypeDescriptorContext;
			if ((peContext != null) && (peContext.PropertyAdapter is RadioAdapter))
			{
				return value;
			}
			return base.ConvertFrom(context, culture, value);
		}
	}
}
