/*
 * Holds the telegram id of the picked selectable and follows changes to the core object that
 * carries it. Picking moves the change subscription from the old id object to the new one, then
 * reads the id through the telegram's getter. Change events from that object refresh the stored id
 * and are passed on to the matching slave adapter of the master adapter. Events from any other
 * sender only push an empty update to the "Axis" entry.
 */
#region Using

using System;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.ObjectFrame.Events;
using Siemens.Automation.UI.Controls;
using Siemens.Automation.FrameApplication.ObjectPicker;

#endregion

namespace Siemens.Welrator.Tech.Base.DOSelector
{
   internal class BlTelegramId : BlObject
   {
      internal BlTelegramId(BlContainer blContainer, IDOSelectorDataProvider provider) 
         : base("TelegramId", blContainer, provider)
      {
      }
      
      internal override Type Type
      {
         get { return GetType(); }
      }

      private ICoreObject IdCoreObject
      {
         get { return Telegram != null ? Telegram.IdCoreObject : null; }
      }

      private RawTelegram.TelegramIdGetter IdGetter
      {
         get { return Telegram != null ? Telegram.IdGetter : null; }
      }

      internal static string ConvertToString(object o)
      {
         return o != null ? o.ToString() : "";
      }

      internal override void UpdateFromPicker(object o)
      {
         UnsubscribeChanged(IdCoreObject);
         Selectable = o as Selectable;
          SubscribeChanged(IdCoreObject);
          // Without an id getter the property becomes -1 instead of an id.
          this.PropertyValue = (IdGetter == null ? -1 : IdGetter.Invoke(IdCoreObject));
      }
      
      protected internal override void OnChange(object sender, CoreObjectEventArgs e)
      {
         ICoreObject coreObject = sender as ICoreObject;
            // This function is evolved from the original "axis" implementation 
            // If there is anything mem related inside the CDE we are not able to overwrite a extended property only
            // so we write everything to overwrite the mem entry
            if (coreObject != IdCoreObject)
            {
                BlContainer["Axis"].UpdateFromAdapter("");
                return;
            }

            if (IdGetter != null)
            {
                // The fresh id is compared with the stored one first, so PropertyValue is
                // reassigned only when the id differs.
                if (IdGetter.Invoke(coreObject) != (int)PropertyValue) this.PropertyValue = IdGetter.Invoke(coreObject);
            }
            else BlContainer["Axis"].UpdateFromAdapter("");
                        
         SlaveAdapter sa = BlContainer.MasterAdapter[this.Name] as SlaveAdapter;
         ExtendedPropertyAdapterUpdateEventArgs args = new ExtendedPropertyAdapterUpdateEventArgs();
         args.CoreObjectEventArgs = e;
         sa.RaiseUpdateEvent(this, args);
      }      
   }

}
