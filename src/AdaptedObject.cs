/*
 * Exposes one named property of the shared master adapter as an adapted object, and every member
 * looks up that adapter by the stored name on each call rather than caching it. Text goes out
 * through the adapter's type converter and comes back in as a raw property value. The core object
 * is unwrapped from the BlAddress or BlAxis value the adapter holds, and a UI facade can be bound
 * straight to that adapter. The owning collection creates one instance per property name and
 * passes itself in.
 */
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.UI.Controls;
using Siemens.Automation.Basics.DataBinding;
using System.ComponentModel;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class AdaptedObject : IAdaptedObject
    {
        private string m_Name;
        private AdaptedObjects m_Owner;

        public AdaptedObject(string name, AdaptedObjects owner)
        {
            this.m_Name = name;
            this.m_Owner = owner;
        }

        public string StringValue
        {
            get
            {
                // Converts through the adapter's own TypeConverter, with a context that carries
                // the adapter, so the converter can see which adapter it is serving.
                IPropertyAdapter pa = m_Owner.MasterAdapter[m_Name];
                ITypeDescriptorContext context = new PETypeDescriptorContext(null, pa);
                return pa.TypeConverter.ConvertToString(context, pa.PropertyValue);
            }
            set
            {
                // The string is stored as it is; no conversion is done here.
                m_Owner.MasterAdapter[m_Name].PropertyValue = value;
            }
        }

        public ICoreObject CoreObject
        {
            get
            {
                IPropertyAdapter pa = m_Owner.MasterAdapter[m_Name];
                // Only the Input, Output and Axis entries carry a core object; any other name, a
                // null value or a value of another type yields null.
                switch (m_Name)
                {
                    case "Input":
                    case "Output":
                        if (pa.PropertyValue == null)
                        {
                            return null;
                        }
                        else
                        {
                            BlAddress blAddress = pa.PropertyValue as BlAddress;
                            if (blAddress == null)
                            {
                                return null;
                            }
                            return blAddress.CoreObject;
                        }
                    case "Axis":
                        if (pa.PropertyValue == null)
                        {
                            return null;
                        }
                        else
                        {
                            BlAxis blAxis = pa.PropertyValue as BlAxis;
                            if (blAxis == null)
                            {
                                return null;
                            }
                            return blAxis.CoreObject;
                        }
                    default: return null;
                }
            }
        }

        public void ConnectToFacade(IControlFacade facade)
        {
            facade.Adapter = m_Owner.MasterAdapter[m_Name];
        }
    }
}
