/*
 * Sets the "IsUploadProxy" property to true when a device item's subtype text contains
 * "UploadProxy". The adapter path wraps a raw ICoreObject in a DeviceItem, while the picker path
 * reads the naming device item of the selectable. Any other input leaves the property unchanged.
 */
using Siemens.Automation.ObjectFrame;
using Siemens.Welrator.Tech.Base.ESDataAdaption.Interfaces;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
   /// <summary>
   /// Used to describe whether the current DO is an upload proxy.
   /// </summary>
   internal class BlIsUploadProxy : BlObject
   {
      internal BlIsUploadProxy(BlContainer blContainer, IDOSelectorDataProvider provider)
         : base("IsUploadProxy", blContainer, provider)
      {
      }
      
      internal override System.Type Type
      {
        get { return GetType(); }
      }
        
       internal override void UpdateFromAdapter(object o) 
       {
            // Null and non-core-object inputs keep the previous value rather than resetting it to
            // false.
            if (o == null) return;
            if (o is ICoreObject)
            {
                DeviceItem DevItem = new DeviceItem(o as ICoreObject);
                this.PropertyValue = DevItem.Subtype.Contains("UploadProxy");
            }
        }

       internal override void UpdateFromPicker(object o)
       {
           Selectable sl = o as Selectable;
           if (null != sl)
           {
               this.PropertyValue = (sl.NamingDeviceItem.Subtype.Contains("UploadProxy"));
           }
       }
   }
}
