using Siemens.Automation.Basics;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.ObjectFrame;
using Siemens.Welrator.Tech.Base.DOSelector.Openness;
using Siemens.Welrator.Tech.Base.DOSelector.Properties;
using Siemens.Welrator.Tech.Base.ESDataAdaption.Interfaces;


namespace Siemens.Welrator.Tech.Base.DOSelector
{
    /// <summary>
    /// Root object for selection list for drive subordinate telegrams. 
    /// Is is placed in the ObjectPicker dialog as the second upper list. 
    /// Contains encoders which are assigned to the selected drive.
    /// </summary>
    internal class DriveTelegramEncoderFolder: DriveObject
		{
		   /// <summary>
		   /// The standard default constructor
		   /// </summary>
		   public DriveTelegramEncoderFolder()
      {
      }

      /// <summary>
      /// actor must be non-null, because its CoreObject is read to build the base device item.
      /// </summary>
      internal DriveTelegramEncoderFolder(IDOSelectorDataProvider3 provider, Selectable actor)
      : base(new DeviceItem(actor.CoreObject))
         {
           Provider = provider;
           Actor = actor;
         }

      /// <summary>
      /// The name is not displayed.
      /// </summary>
      /// <returns></returns>
      protected override string GetName()
      {
         // Returns the localized "ActorInterface" resource text.
         return new MultiLanguageString("ActorInterface", typeof(Resources)).ToString();
      }

      internal IDOSelectorDataProvider3 Provider { get; set; }

      internal Selectable Actor { get; set; }

      /// <summary>
      /// The folder has no type name and no icon.
      /// </summary>
      protected override string GetTypeName()
      {
         return null;
      }

      protected override Siemens.Automation.Basics.ImageResource GetIcon()
      {
         return null;
      }

	  }
}
