/*
 * Keeps the container entry "DriveEncoderNr" holding an encoder number. The adapter path stores
 * the incoming value cast to int, and the picker path stores the picked TelegramEncoder's
 * EncoderNr.
 */
using System;
using Siemens.Automation.ObjectFrame;
using Siemens.Welrator.Tech.Base.ESDataAdaption.Interfaces;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
   internal class BlDriveEncoder : BlObject
   {
      internal BlDriveEncoder(BlContainer blContainer, IDOSelectorDataProvider provider) 
         : base("DriveEncoderNr", blContainer, provider)
      {
      }

      internal override Type Type
      {
         get { return GetType(); }
      }
            
      // + + + + + inherited methods + + + + +
      internal static string ConvertToString(object o)
      {
          return "";
      }

      internal override void UpdateFromAdapter(object o)
      {
         BlContainer[this.Name].Value = (int)o;
      }
      
      internal override void UpdateFromPicker(object o)
      {
          // Any picked object that is not a TelegramEncoder, including null, stores -1 and returns
          // before the cast below.
          if (!(o is TelegramEncoder))
          {
              BlContainer[this.Name].Value = -1;
              return;
          }
          
         BlContainer[this.Name].Value = (o as TelegramEncoder).EncoderNr;
      }
      // + + + + + inherited methods + + + + +
   }
}
