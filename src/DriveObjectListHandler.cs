using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Basics.Browsing;
using Siemens.Welrator.Tech.Base.DOSelector.Openness;
using Siemens.Welrator.Tech.Base.DOSelector.Properties;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
   /// <summary>
   /// Manage the different model lists
   /// </summary>
   internal class DriveObjectListHandler
   {
      // DO's that contains addresses only coding relevant bits
      private static DriveObject[] m_BitAddressDriveObjects = new DriveObject[]{
        new SDRTlg39xPN()     ,
        new SDRTlg39xDP()     ,
        new OnboardTimerDIDQ(),
        new TmTimer()         ,
        new Tlg39x()
      };

      // DO's that contains addresses
      private static DriveObject[] m_DriveObjects = { 
        new StartDriveDpDevice()    ,
        new StartDrivePnDevice()    ,
        new OnboardPTO()            ,
        new TmModule()              ,
        new OnboardHSC()            ,
        new TmGaNDrive()            ,
        new NormModule(),     // new module for device universal addresses
        new Im174Device()    // new module for device universal im174 addresses
	   };

	/// <summary>
	/// returns handle to search list.
	/// </summary>
	/// <returns></returns>
	internal IList<DriveObject> GetSearchListForAddress()
	{
      // Returns the shared static array itself. As an IList it is fixed-size, so Add and Remove
      // throw, and replacing an element changes the list for every caller.
      return DriveObjectListHandler.m_DriveObjects;
	}

	/// <summary>
	/// returns handle to the telegram/bit search list.
	/// </summary>
	/// <returns></returns>
	internal IList<DriveObject> GetSearchListForBitAddress()
	{
      // Same shared fixed-size array rule as GetSearchListForAddress.
      return DriveObjectListHandler.m_BitAddressDriveObjects;
	}

	/// <summary>
	/// Gives the list of the DriveObjects that are channel relevant. 
	/// </summary>
	/// <returns></returns>
	internal IList<DriveObject> GetChannelRelevantDriveObjectList()
	{
      // Result order is address objects first, then bit-address objects, each in declaration
      // order.
      List<DriveObject> channelRelevantDOs = new List<DriveObject>();

        channelRelevantDOs.AddRange(GetChannelRelevantList(DriveObjectListHandler.m_DriveObjects));
        channelRelevantDOs.AddRange(GetChannelRelevantList(DriveObjectListHandler.m_BitAddressDriveObjects));

		return channelRelevantDOs;
	}

    private IEnumerable<DriveObject> GetChannelRelevantList(IList<DriveObject> l)
    {
        // Only the prototypes that implement IOpennessChannelRelevant are kept. The query is
        // deferred, but AddRange enumerates it at once.
        return l.Where(obj => obj is IOpennessChannelRelevant);
    }

   }
}
