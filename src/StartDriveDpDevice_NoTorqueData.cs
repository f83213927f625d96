/*
 * Device object built over a container item with the base flag false, then initialized through
 * Init.
 */
namespace Siemens.Welrator.Tech.Base.DOSelector
{
	internal class StartDriveDpDevice_NoTorqueData : DeviceObject
	{			
		#region Ctors / Dtor

		internal StartDriveDpDevice_NoTorqueData(DeviceItem container) : base(container, false)
		{
			Init();
		}

		#endregion
	}
}
