using System;
using System.ComponentModel;
using Siemens.Automation.FrameApplication.ObjectPicker;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.ObjectFrame.Events;
using Siemens.Welrator.HwConfiguration.Model;
using Siemens.Automation.Basics;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
	/// <summary>
	/// This class reflects the DO which is typically assigned to "Torque via PROFiDrive telegram" in the RADIO connection.
	/// During RADIO editor context set up, this object is always required for TM converter, but is overwritten when a
	/// valid torque object is available ("Automatic actual value alignment").
	/// </summary>
	public class BlTorqueObject : BlObject
	{
		/// <summary>
		/// Telegram id a linked object must report to be accepted as torque object.
		/// </summary>
		private const int TEL750 = 750;

		internal BlTorqueObject(BlContainer blContainer, IDOSelectorDataProvider provider) : 
			base("TorqueObject", blContainer, provider)
		{
		}

		internal override Type Type
		{
            get { return GetType(); }
		}

		/// <summary>
		/// Gets selectable.TorqueCoreObject
		/// </summary>
		public ICoreObject CoreObject
		{
			get { return Selectable != null ? Selectable.TorqueCoreObject : null; }
		}

		/// <summary>
		/// Gets a relevant naming object for the selected DO.
		/// In case of UploadProxy, ExternalSetpoint etc, the naming object is different from the actual DO CoreObject
		/// </summary>
		private ICoreObject HeadNamingCoreObject
		{
			get { return Telegram != null ? Telegram.HeadNamingCoreObject : null; }
		}

		/// <summary>
		/// Little helper to perform asynchrone calls for the event-subscribe-button.
		/// </summary>
		private ISynchronizeInvoke Synchronizer
		{
			get
			{
				// Loaded again on every access; a null result turns into the
				// NullReferenceException handled in OnLinkCreated.
				return
					Provider.WorkingContext.DlcManager.Load("Siemens.Automation.Basics.Synchronizer.ThreadSynchronizer", true) as ISynchronizeInvoke;
			}
		}

		private RawTelegram.TelegramIdGetter IdGetter
		{
			get { return Telegram != null ? Telegram.IdGetter : null; }
		}

		protected internal void SubscribeLinkCreated(ICoreObject coreObject)
		{
			// Unsubscribing checks the same conditions, so InternalUse and the torque picker mode
			// must not change in between or the handler stays attached.
			if (coreObject != null && !InternalUse && !IsTorquePicker())
			{
				(coreObject as ICoreObjectEvents).LinkCreatedEvent += OnLinkCreated;
			}
		}

		protected internal void UnsubscribeLinkCreated(ICoreObject coreObject)
		{
			if (coreObject != null && !InternalUse && !IsTorquePicker())
			{
				(coreObject as ICoreObjectEvents).LinkCreatedEvent -= OnLinkCreated;
			}
		}

		/// <summary>
		/// Check to see if eh change in the addressing will create a change in the TorqueObject candidate.
		/// If yes, set the new value directly (cannot wait for main dialog to do update as this function is async).
		/// But MasterAdapter in general does over-write this value anyway when alignment==off. This message trapping is just to
		/// ensure the immediate assignment (when currently being in alignment==on)
		/// </summary>
		/// <param name="obj"></param>
		public void ValidateCoreObject(ICoreObject obj)
		{
			if (IdGetter == null)
				return;
			// The cheap id check runs first because IsValidTorqueObject builds a whole
			// MasterAdapter.
			if ((TEL750 == IdGetter.Invoke(obj)) && IsValidTorqueObject(obj))
			{
				Selectable.TorqueCoreObject = obj;
				// Stores this object itself as the value, as UpdateFromPicker does when a torque
				// object exists.
				PropertyValue = this;
			}
		}

		/// <summary>
		/// Handler for device LinkCreated event. 
		/// Checks for TelID==750 and CoreObject type match
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected internal void OnLinkCreated(object sender, CoreObjectEventArgs e)
		{
			LinkCreatedEventArgs linkCreatedEventArgs = e as LinkCreatedEventArgs;
			if (linkCreatedEventArgs == null)
				return;
			if (Selectable == null)
				return;
			if (IsTorquePicker())
				return;
			if (HeadNamingCoreObject != null)
			{
				// Without RT adaption support the object is checked at once; otherwise the check
				// is queued on the synchronizer.
				if (!new DeviceItem(HeadNamingCoreObject).MC_DriveConfiguration_SupportsRTAdaption)
				{
					ValidateCoreObject(linkCreatedEventArgs.AddedObject);
					return;
				}
				try
				{
					Synchronizer.BeginInvoke(new Action<ICoreObject>(ValidateCoreObject),
						new object[] { linkCreatedEventArgs.AddedObject });
				}
				catch (NullReferenceException)
				{
					// This call happens during the editor's closing 
					// although we should have disconnected ourselves ...
					UnsubscribeLinkCreated(HeadNamingCoreObject);
				}
			}

		}

		/// <summary>
		/// Checks whether the added object is the torque object found for the current addresses.
		/// </summary>
		/// <param name="addedObject"></param>
		/// <returns></returns>
		private bool IsValidTorqueObject(ICoreObject addedObject)
		{
			BlAddress addrIn = BlContainer["Input"] as BlAddress;
			BlAddress addrOut = BlContainer["Output"] as BlAddress;

			// A separate adapter with InternalUse set replays the current addresses without
			// attaching any event handlers.
			MasterAdapter mc = new MasterAdapter(Provider);
			mc.InternalUse = true;
			// -1 means no start address; such values are not copied.
			if (addrIn.StartAddress > -1)
				mc["Input"].PropertyValue = addrIn.StartAddress.ToString();
			BlAxis axis = mc.BlContainer["Axis"] as BlAxis;
			// The output address is applied only when the input address did not resolve an axis.
			if ((axis.CoreObject == null) && (addrOut.StartAddress > -1))
			{
				mc["Output"].PropertyValue = addrOut.StartAddress.ToString();
			}

			BlTorqueObject b = mc["TorqueObject"].PropertyValue as BlTorqueObject;

			// Valid only if the helper adapter arrives at the very same core object.
			return (b != null && b.CoreObject == addedObject);
		}

		internal override void UpdateFromPicker(object o)
		{
			// Must run before Selectable is replaced, because HeadNamingCoreObject is read from
			// the current Selectable.
			if (HeadNamingCoreObject != null)
			{
				// Remove old event "LinkCreatedEvent"
				UnsubscribeLinkCreated(HeadNamingCoreObject);
			}

			Selectable = o as Selectable;
			PropertyValue = CoreObject != null ? this : null;

			// TM objects, and heads that are S7ControllerTargetData, get no LinkCreated
			// subscription.
			if ((Selectable != null) && ((int)EnumDOType.DO_TM != Selectable.DOType))
				if (HeadNamingCoreObject != null)
				{
					if (HeadNamingCoreObject.IsTypeOf(typeof (Siemens.Welrator.HwConfiguration.Model.S7ControllerTargetData)))
					{
						return;
					}
					SubscribeLinkCreated(HeadNamingCoreObject);
				}
		}

		public int OutputAddress
		{
			get { return GetAddress(AddressObject.IsOutput); }
		}

		public int InputAddress
		{
			get { return GetAddress(AddressObject.IsInput); }
		}

		/// <summary>
		/// Returns -1 when there is no torque object or no linked address matches.
		/// </summary>
		private int GetAddress(Predicate<AddressObject> pred)
		{
			if (CoreObject == null)
				return -1;
			DeviceItem di = new DeviceItem(CoreObject);
			AddressObject ao = di.LinkedAddresses.Find(pred);
			if (ao == null)
				return -1;
			return ao.StartAddress;
		}

	}

}
