/*
 * Device entry of the container: it mirrors the device of whatever Selectable is picked, writing
 * it to its own container value. It also offers a static text form of a core object.
 */
using System;
using Siemens.Automation.ObjectFrame;
using Siemens.Welrator.HwConfiguration.BusinessLogic.Constants.AttributeValues;
using Siemens.Automation.Basics.DataBinding;
using Siemens.Welrator.HwConfiguration.Basics.Utilities.Addresses;
using Siemens.Automation.Basics;
using Siemens.Welrator.Tech.Base.DOSelector.Properties;
using System.Collections.Specialized;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class BlDevice : BlObject
    {
        internal BlDevice(BlContainer blContainer, IDOSelectorDataProvider provider) : base("Device", blContainer, provider)
        {
            StringDictionary filterParameters = new StringDictionary();
            string filterparameters = "";
            string separator = "";
            foreach (int id in provider.AllowedTelegramIds)
            {
                filterparameters = filterparameters + separator + id;
                separator = ",";
            }
            filterParameters.Add("Siemens.Welrator.Tech.Base.DOSelector.DriveTelegram.TelegramFilter", filterparameters);
        }

        internal override Type Type
        {
            get { return this.GetType(); }
        }

        internal static string ConvertToString(object o)
        {
            ICoreObject co = o as ICoreObject;
            if (co != null)
            {
                string name = (co.GetAttributeSet(typeof(ICoreAttributes)) as ICoreAttributes).Name;
                string hwcnName = new HwcnObject(co).TypeName;

                // Example: name Drive_1 with type name X gives Drive_1 [X]; anything that is not
                // an ICoreObject, including null, gives an empty string.
                return name + " [" + hwcnName + "]";
            }
            return "";
        }

        internal override void UpdateFromPicker(object o)
        {
            Selectable selectable = o as Selectable;
            // A missing or non-Selectable input sets the value to null.
            BlContainer[this.Name].Value = (selectable == null) ? null : selectable.Device;
        }
    }
}
