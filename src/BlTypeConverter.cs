/*
 * Converts business-logic objects to and from the text shown in a property grid, choosing the
 * conversion by the property type that the IPETypeDescriptorContext's property adapter reports.
 * Text can be parsed only into axis, address and bit-address properties, while device and telegram
 * id values can also be shown as text. Parsing an axis is handed to the container's Axis object
 * together with the telegram ids the data provider allows.
 */
using System;
using System.ComponentModel;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Welrator.HwConfiguration.BusinessLogic.Constants;
using TypeConverter = System.ComponentModel.TypeConverter;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    // override the StandardValuesSupported method of your type converter and 
    // return the list of standard values, which you want to use 
    // for the property being browse.

    // see http://support.microsoft.com/kb/313643/en-us

    class BlTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // A context that is not an IPETypeDescriptorContext leaves peContext null; the
            // resulting NullReferenceException is caught and reported as false.
            IPETypeDescriptorContext peContext = context as IPETypeDescriptorContext;
            try
            {
                return sourceType == typeof(String) &&
                    (peContext.PropertyAdapter.PropertyType == typeof(BlAxis) ||
                    peContext.PropertyAdapter.PropertyType == typeof(BlAddress) ||
                    peContext.PropertyAdapter.PropertyType == typeof(BlBitAddress));
            }
            catch (NullReferenceException)
            {
                return false;
            }
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Accepts the same property types as CanConvertFrom plus BlDevice, and checks for a
            // null context explicitly instead of catching the exception.
            IPETypeDescriptorContext peContext = context as IPETypeDescriptorContext;
            return
                (destinationType == typeof(String) && peContext != null &&
                (peContext.PropertyAdapter.PropertyType == typeof(BlAxis) ||
                peContext.PropertyAdapter.PropertyType == typeof(BlDevice) ||
                peContext.PropertyAdapter.PropertyType == typeof(BlAddress) ||
                peContext.PropertyAdapter.PropertyType == typeof(BlBitAddress)));
        }

        public override object ConvertTo(ITypeDescriptorContext context,
                System.Globalization.CultureInfo culture, object value,
                Type destinationType)
        {
            Type t = (context as IPETypeDescriptorContext).PropertyAdapter.PropertyType;
            // An int 0 is shown as empty text for every property type, before the type is
            // examined; a null value converted to a string also gives empty text.
            if (value is int && (int)value == 0)
            {
                return "";
            }
            if (t == null)
            {
                return null;
            }
            if (destinationType == typeof(String))
            {
                if (value == null)
                {
                    return "";
                }
                // Axis, address and bit-address values format themselves through AsString, while
                // device and telegram id values go through static helpers on their classes.
                if (t == typeof(BlAxis))
                {
                    return (value as BlAxis).AsString;
                }
                if (t == typeof(BlDevice))
                {
                    return BlDevice.ConvertToString(value);
                }
                if (t == typeof(BlTelegramId))
                {
                    return BlTelegramId.ConvertToString(value);
                }
                if (t == typeof(BlAddress))
                {
                    return (value as BlAddress).AsString;
                }
                if (t == typeof(BlBitAddress))
                {
                    return (value as BlBitAddress).AsString;
                }
            }
            // Reached for non-string destinations and for property types not listed above.
            return "<type not found>";
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            IPETypeDescriptorContext peContext = context as IPETypeDescriptorContext;

            // Axis text is parsed by the container's registered Axis object, using the allowed
            // telegram ids read from the MasterAdapter's data provider.
            if (peContext.PropertyAdapter.PropertyType == typeof(BlAxis))
            {

                Int32[] workingIds = (peContext.PropertyAdapter.PropertyOwner as BlContainer).MasterAdapter.DataProvider.AllowedTelegramIds;

                return ((peContext.PropertyAdapter.PropertyOwner as BlContainer)["Axis"] as BlAxis).ConvertFromString(value, workingIds);
            }
            else if (peContext.PropertyAdapter.PropertyType == typeof(BlAddress))
            {
                // Address and bit-address text is returned unchanged as the new value.
                return value;
            }
            else if (peContext.PropertyAdapter.PropertyType == typeof(BlBitAddress))
            {
                return value;
            }
            // Any other property type converts to null.
            return null;
        }
    }
}
