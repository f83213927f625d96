/*
 * Turns an address-providing object's loose single outputs and inputs into telegram modules.
 * GetProposedBrowsables creates one OutputModule for each single output, and each of these holds
 * one telegram per single input. GetCollection2 keeps the modules that pass the optional filter.
 * Nothing is proposed unless the parent has at least one single input and one single output.
 */
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.ObjectFrame;
using System.Collections.Generic;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
	internal class OutputModule : AddressProvidingObject
	{
		#region Constructors

		public OutputModule()
		{
		}

		/// <summary>
		/// Each telegram pairs this output with one input on channel 0 and is named after the
		/// input's item. The head naming object is the first one present among the output item's
		/// linked target, controller, first linked head and linked parent; it stays null if none of
		/// them exists.
		/// </summary>
		private OutputModule(AddressProvidingObject device, AddressObject output)
			: base(new DeviceItem(output.Parent))
		{
			foreach (AddressObject input in device.SingleInputObjects)
			{
				RawTelegram telegram = new RawTelegram();
				telegram.Input = input;
				telegram.Output = output;
				telegram.Channel = 0;
				telegram.Name = new DeviceItem(input.CoreObject).Name;
				DeviceItem curDevMod = new DeviceItem(output.CoreObject);
				telegram.NamingDeviceItem = curDevMod;
				if (curDevMod.LinkedTarget != null)
				{
					telegram.HeadNamingCoreObject = curDevMod.LinkedTarget.CoreObject;
				}
				else if (curDevMod.LinkedController != null)
				{
					telegram.HeadNamingCoreObject = curDevMod.LinkedController.CoreObject;
				}
				else if (curDevMod.LinkedHeads.Count > 0)
				{
					telegram.HeadNamingCoreObject = curDevMod.LinkedHeads[0].CoreObject;
				}
				else if (curDevMod.LinkedParent != null)
				{
					telegram.HeadNamingCoreObject = curDevMod.LinkedParent.CoreObject;
				}
				telegram.RadioButtonValue = "0";
				RawTelegrams.Add(telegram);
			}
		}

		#endregion Constructors

		#region Methods

		internal override IBrowsableCollection GetCollection2(IBrowsable parent, IBrowsingFilter filter)
		{
			BrowsableCollection res = new BrowsableCollection();
			AddressProvidingObject device = parent as AddressProvidingObject;
			if (device != null)
			{
				foreach (OutputModule module in GetProposedBrowsables(device))
				{
					if (filter == null || filter.MatchesFilter(module))
					{
						res.Add(module);
					}
				}
			}
			return res;
		}

		internal static IList<DriveObject> GetProposedBrowsables(AddressProvidingObject parent)
		{
			List<DriveObject> res = new List<DriveObject>();
			if (parent != null && parent.SingleInputObjects.Count > 0 && parent.SingleOutputObjects.Count > 0)
			{
				// Example: two outputs and three inputs give two modules with three telegrams
				// each, and each module inherits the parent's FirstAncestor.
				foreach (AddressObject output in parent.SingleOutputObjects)
				{
					OutputModule module = new OutputModule(parent, output);
					module.FirstAncestor = parent.FirstAncestor;
					res.Add(module);
				}
			}
			return res;
		}

		internal override IBrowsableCollection Children => new InOutDrive().GetCollection2(this, null);

		#endregion Methods
	}
}
