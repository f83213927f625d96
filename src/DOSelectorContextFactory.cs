/*
 * Maps a selector type to a new object picker context built on the data provider. Some types also
 * pass a direction value cast to uint and a "DiDqOnly" tag. The torque type first resolves the
 * actor selectable through the master adapter, and any type not listed falls back to the plain
 * DOSelectorContext.
 */
using Siemens.Automation.FrameApplication.ObjectPicker;
using Siemens.Welrator.Tech.Base.ESDataAdaption.Interfaces;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
   /// <summary>
   /// Create a picker context dependend of the given type using IDOSelectorDataProvider functionality.
   /// Because there is only one implementation needed it's not a generic factory.
   /// </summary>
   public static class DOSelectorContextFactory
   {
      public static IObjectPickerContext CreateContext(DOSelectorTypes type, IDOSelectorDataProvider dataProvider)
      {
         IObjectPickerContext context = null;

         switch (type)
         {
            case DOSelectorTypes.TM:
               context = new DOSelectorContext4TM(dataProvider);
               break;
            case DOSelectorTypes.MipTelegram39X:
               context = new DOSelectorContext4MipTlg39x(dataProvider, (uint)Tlg39x.Directions.MIPTimer);
               break;
            case DOSelectorTypes.CamTimerDQ:
               context = new DOSelectorContext4TDiDq(dataProvider, (uint)TmTimer.Directions.TimerAndDiDqTransfer, "DiDqOnly");
               break;
            case DOSelectorTypes.MipTimerDI:
               context = new DOSelectorContext4MipTimerDI(dataProvider, (uint)TmTimer.Directions.MIPTimer);
               break;
            case DOSelectorTypes.AnyMip:
               // Same context class and tag as CamTimerDQ, but with the MIP timer direction.
               context = new DOSelectorContext4TDiDq(dataProvider, (uint)TmTimer.Directions.MIPTimer, "DiDqOnly");
               break;
            case DOSelectorTypes.EncodersFromDrive:
               context = new DOSelectorContext4TM_Drives(dataProvider);
               break;
            case DOSelectorTypes.TorqueData:
               // The provider is cast with as, so one that is not an IDOSelectorDataProvider3
               // reaches GetActorSelectable as null.
               Selectable actor = MasterAdapter.GetActorSelectable(dataProvider as IDOSelectorDataProvider3);
               context = new DOSelectorContextTorque(dataProvider, actor);
               break;
            default:
               context = new DOSelectorContext(dataProvider);
               break;
         }
         
         return context;
      }
   }
}
