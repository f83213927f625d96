using Siemens.Automation.ObjectFrame;
using Siemens.Welrator.Tech.Base.ESDataAdaption.Interfaces;
using System.Resources;
using System.Windows.Forms;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
   /// <summary>
   /// Filter option for the search filter dialog. All modules will be selected 
   /// provided it does matches the criteria
   /// </summary>
   internal class BlShowAllModules : BlObject
   {
      internal BlShowAllModules(BlContainer blContainer, IDOSelectorDataProvider provider)
         : base("ShowAllModules", blContainer, provider)
      {
      }
      
      internal override System.Type Type
      {
        get { return GetType(); }
      }
        
       /// <summary>
       /// A non-bool argument, including null, leaves the current value unchanged.
       /// </summary>
       internal override void UpdateFromAdapter(object o)
       {
           if (o is bool) this.PropertyValue = (bool) o;
       }

       /// <summary>
       /// Copies the filter flag from the picked Selectable. Anything else leaves the value
       /// unchanged.
       /// </summary>
       internal override void UpdateFromPicker(object o)
       {
           Selectable sl = o as Selectable;

           if (null != sl)
           {
               this.PropertyValue = sl.ShowAllModules;
           }
       }
   }
}
