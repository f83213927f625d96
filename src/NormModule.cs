/*
 * Builds browsable address-providing modules from a head device item's linked modules and their
 * submodules. GetCollection2 turns the browsing parent into a head, and the private GetBrowsables
 * walks the head container's filtered elements, sorted by position and split into sections. Each
 * element or module whose addresses form an input/output pair becomes a NormModule holding
 * RawTelegram entries. Leftover addresses are pooled across the whole head and turned into
 * fallback modules. The module-level GetBrowsables overload collects results per linked head or
 * controller and adds OutputModule proposals after each one.
 */
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.ObjectFrame;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
	internal class NormModule : AddressProvidingObject
	{
		#region Fields

		/// <summary>
		/// Full type name of a head module's data object; elements whose core object has exactly
		/// this type are skipped when telegrams are built.
		/// </summary>
		private const string m_HeadModuleTypeString = "Siemens.Welrator.HwConfiguration.Model.HeadDeviceItemData";
		/// <summary>
		/// TypeName of the elements that split the sorted element list into sections; the
		/// separators themselves end up in no section.
		/// </summary>
		const string AxisSeparator = "Axis separator";
        /// <summary>
        /// Telegram id that marks the element whose core object is passed on as the torque object
        /// of the created telegrams.
        /// </summary>
        const int TEL750 = 750;
       
        #endregion Fields

        #region Properties

        /// <summary>
        /// Drops elements flagged IsTm or IsTmGaNDrive from the head container's elements;
        /// subclasses can override it to select different elements.
        /// </summary>
        protected virtual Predicate<DeviceItem> Filter { get; } = x => !x.IsTm && !x.IsTmGaNDrive;

		#endregion Properties

		#region Constructors

		public NormModule()
		{
		}

		internal NormModule(DeviceItem item)
			: base(item)
		{
		}

		/// <summary>
		/// Builds one telegram from the first input and the first output in addresses. The output's
		/// parent becomes the id object, so the id is read later through GetTelegramId. addresses
		/// is expected to contain an output, because its Parent is read directly.
		/// </summary>
		internal NormModule(HeadDeviceItem head, DeviceItem module, List<AddressObject> addresses, ICoreObject torque = null)
			: this(module)
		{
			RawTelegram telegram = new RawTelegram();
			telegram.Input = addresses.Find(AddressObject.IsInput);
			telegram.Output = addresses.Find(AddressObject.IsOutput);
			ICoreObject addressParent = telegram.Output.Parent;
			if (addressParent != null)
			{
                // IdGetter is set only when the parent exists; TelegramDrive.IsValid returns false
                // for a telegram without an IdGetter.
                telegram.IdGetter = GetTelegramId;
				telegram.IdCoreObject = addressParent;
			}
			// Passed to SetTelegramName so that an override can name the telegram from the address
			// parent's item.
			DeviceItem telegramModule = new DeviceItem(addressParent);
			SetTelegramName(module, telegramModule, ref telegram);
			telegram.NamingDeviceItem = module;
			telegram.HeadNamingCoreObject = head.CoreObject;
			telegram.TorqueCoreObject = torque;
			RawTelegrams.Add(telegram);
		}

        #endregion Constructors

        #region Methods

        internal override IBrowsableCollection GetCollection2(IBrowsable parent, IBrowsingFilter filter)
        {
            // Runs before the head is resolved, so it comes before every read of _ShowAllModules
            // in GetBrowsables; a parent that is not a DriveObject is passed as null.
            ShowAllModulesSet(parent as DriveObject);
            var lfldr = parent as LocalModulesFolder;
            // A local modules folder serves as its own head and is passed no device parent, so the
            // modules it creates get no FirstAncestor here.
            if (lfldr != null)
            {
                HeadDeviceItem headModule = new HeadDeviceItem(lfldr.CoreObject);
                return GetBrowsables(headModule, null, null);
            }
            var device = parent as DeviceObject;
            // A DeviceObject parent gives its core object as the head and later gives its
            // FirstAncestor to each created module; any other parent is wrapped as the head
            // directly.
            HeadDeviceItem head = device == null ? new HeadDeviceItem(parent) : new HeadDeviceItem(device.CoreObject);
            return GetBrowsables(head, null, device);
        }

        /// <summary>
        /// Adds one telegram to alternativeAddresses for each pair of an output and an input in
        /// addresses. All of them are named after the alternative item and tied to the head. For
        /// example, 2 outputs and 3 inputs give 6 telegrams. It is called only with exactly one of
        /// each, which gives one telegram.
        /// </summary>
        private static void HandleNonTelegram(HeadDeviceItem destCoreObject, DeviceItem alternativeCoreObject, NormModule alternativeAddresses, List<AddressObject> addresses)
		{
			foreach (var output in addresses.FindAll(AddressObject.IsOutput))
			{
				foreach (var input in addresses.FindAll(AddressObject.IsInput))
				{
					RawTelegram telegram = new RawTelegram();
					telegram.Input = input;
					telegram.Output = output;
					telegram.Name = alternativeCoreObject.Name;
					telegram.NamingDeviceItem = alternativeCoreObject;
					telegram.HeadNamingCoreObject = destCoreObject.CoreObject;
					alternativeAddresses.RawTelegrams.Add(telegram);
				}
			}
		}

		/// <summary>
		/// Returns -1 when addressParent is null. Otherwise it returns the item's DriveTelegram
		/// value. When that value is -1 and the item's PnAPI is one of the two ProfinetComponentApi
		/// values checked, it uses the low 16 bits of the submodule ident number instead, unless
		/// those bits are 0xFFFF. For example, ident number 0x000102EE gives 0x02EE, which is 750.
		/// </summary>
		internal static int GetTelegramId(ICoreObject addressParent)
		{
			if (addressParent == null)
				return -1;
			int id = -1;
			DeviceItem me = new DeviceItem(addressParent);
			id = me.DriveTelegram;
			if (id == -1)
			{
				if (me.PnAPI == (uint)ProfinetComponentApi.StartDrive || me.PnAPI == (uint)ProfinetComponentApi.Tm)
				{
					uint subId = me.PnSubmoduleIdentNumber & 0xFFFF;
					if (subId < 0xFFFF)
					{
						id = (int)subId;
					}
				}
			}
			return id;
		}

		internal override IBrowsableCollection Children => new InOutDrive().GetCollection2(this, null);

        /// <summary>
        /// Default naming: the telegram takes the module's name, and the module also becomes the
        /// torque root naming item.
        /// </summary>
        internal virtual void SetTelegramName(DeviceItem module, DeviceItem addressParent, ref RawTelegram telegram)
        {
            telegram.Name = module.Name;
			telegram.TorqueRootNamingDeviceItem = module;
		}

		/// <summary>
		/// Returns an empty collection when the module's linked parent IsTm. Otherwise it builds
		/// browsables for each linked head whose Subtype is not "IM174.IM.PB". If the module has no
		/// linked heads at all, it builds them for the linked controller instead, unless that
		/// controller's Subtype is "S71200.CPU".
		/// </summary>
		internal override BrowsableCollection GetBrowsables(DeviceItem module)
		{
			BrowsableCollection res = new BrowsableCollection();
			BrowsableCollection heads = new BrowsableCollection();
			if (!module.LinkedParent.IsTm)
			{
				HeadDeviceItem head = null;
				var linkedHeads = module.LinkedHeads;
				foreach (var linkedHead in linkedHeads)
				{
					if (linkedHead.Subtype != "IM174.IM.PB")
					{
						head = new HeadDeviceItem(linkedHead.CoreObject);
						heads.Add(GetBrowsables(head, module, null), false);
					}
				}
				// This checks the raw count, so heads skipped by the subtype test still count, and
				// the controller is then not used.
				if (linkedHeads.Count == 0)
				{
					var controller = module.LinkedController;
					if (controller != null && controller.Subtype != "S71200.CPU")
					{
						head = new HeadDeviceItem(controller.CoreObject);
						heads.Add(GetBrowsables(head, module, null), false);
					}
				}

				// Each collected item is followed by the OutputModule proposals built from it;
				// proposals appear only when the item has both single inputs and single outputs.
				foreach (IBrowsable headItem in heads)
				{
					res.Add(headItem);
					res.Add(new OutputModule().GetCollection2(headItem, null), false);
				}
			}

			return res;
		}

		/// <summary>
		/// Returns an empty collection when head is null or has no linked container. When parent is
		/// given, it supplies FirstAncestor to each created module.
		/// </summary>
		private BrowsableCollection GetBrowsables(HeadDeviceItem head, DeviceItem addressSubmodule, DeviceObject parent)
        {
            BrowsableCollection browsables = new BrowsableCollection();

            if (null == head)
            {
                return browsables;
            }

            var headCont = head.LinkedContainer;
            if (headCont == null)
            {
                return browsables;
            }

            var headLinkedElements = headCont.LinkedElements.FindAll(Filter);
            headLinkedElements.Sort((x, y) => x.PositionNumber - y.PositionNumber);

            var collectedAddresses = new List<AddressObject>();

            // index starts at -1 and is pre-incremented, so each search and each GetRange starts
            // just after the previous separator. Example: [A, S, B] with S a separator gives the
            // sections [A] and then [B]. A newStart of -1 takes the rest of the list and ends the
            // loop.
            int index = -1;
            do
            {
                var newStart = headLinkedElements.FindIndex(++index, x => AxisSeparator == x.TypeName);
                var subsection = headLinkedElements.GetRange(index, (newStart == -1) ? headLinkedElements.Count - index : newStart - index);
                index = newStart;

                // This torque source is used only by the module-level pair telegram below;
                // submodule telegrams use the module's own linked element with that id.
                var submodule = subsection.FirstOrDefault(x => TEL750 == GetTelegramId(x.CoreObject));

                foreach (var module in subsection)
                { 
                    if (module.CoreObject.GetObjectType().FullName == m_HeadModuleTypeString)
                    {
                        continue;
                    }
                    // CPU modules with the subtype "S71500.CPU" are skipped only while all modules
                    // are shown.
                    if (_ShowAllModules && module.Subtype == "S71500.CPU")
                    {
                        continue;
                    }
                    var linkedElems = module.LinkedElements;
                    var torqueElement = linkedElems.FirstOrDefault(x => TEL750 == GetTelegramId(x.CoreObject));
                    var normAddresses = new List<AddressObject>();
                    foreach (var element in linkedElems)
                    {
                        var actSubAddresses = element.LinkedAddresses;
                        var actSubTelId = GetTelegramId(element.CoreObject);
                        // A linked element with exactly two addresses and a known telegram id gets
                        // its own NormModule named after the module. With two addresses and no id,
                        // it gets one only while all modules are shown, named after the element
                        // and without torque. All other addresses are pooled.
                        if (actSubAddresses.Count == 2 && actSubTelId != -1)
                        {
                            NormModule normModule = new NormModule(head, module, actSubAddresses, torqueElement != null ? torqueElement.CoreObject : null);
                            if (parent != null)
                                normModule.FirstAncestor = parent.FirstAncestor;

                            browsables.Add(normModule);
                        }
                        else if (actSubAddresses.Count == 2 && _ShowAllModules)
                        {
                            NormModule normModule = new NormModule(head, element, actSubAddresses, null);
                            if (parent != null)
                                normModule.FirstAncestor = parent.FirstAncestor;

                            browsables.Add(normModule);
                        }
                        else
                        {
                            normAddresses.AddRange(actSubAddresses);
                        }
                    }
                    // The module's own addresses join the pool. Exactly one output and one input
                    // make a module-level NormModule; any other mix goes to collectedAddresses,
                    // which is shared by all sections.
                    normAddresses.AddRange(module.LinkedAddresses);

                    if (normAddresses.FindAll(AddressObject.IsOutput).Count == 1
                     && normAddresses.FindAll(AddressObject.IsInput).Count == 1)
                    {
                        NormModule normModule = new NormModule(head, module, normAddresses, submodule != null ? submodule.CoreObject : null);
                        if (parent != null)
                            normModule.FirstAncestor = parent.FirstAncestor;

                        browsables.Add(normModule);
                    }
                    else
                    {
                        collectedAddresses.AddRange(normAddresses);
                    }
                }
            }
        while (index != -1);

            // Leftovers across the whole head are handled in one of three ways. Exactly one output
            // and one input become one fallback module. Any other mix becomes one module per
            // output carrying every pooled input. With no inputs at all, nothing is added.
            if (collectedAddresses.FindAll(AddressObject.IsOutput).Count == 1
             && collectedAddresses.FindAll(AddressObject.IsInput).Count == 1)
            {
                // Climbs from the input's parent while the next parent's type is DeviceItemData.
                // Example: input under submodule, submodule under module, and module under a
                // non-item parent stops at the module.
                ICoreObject alternativeCoreObject = collectedAddresses.Find(AddressObject.IsInput).Parent;
                var parentType = alternativeCoreObject.GetParent().GetObjectType().FullName;
                while (parentType == "Siemens.Welrator.HwConfiguration.Model.DeviceItemData")
                {
                    alternativeCoreObject = alternativeCoreObject.GetParent();
                    parentType = alternativeCoreObject.GetParent().GetObjectType().FullName;
                }
                DeviceItem alternative = new DeviceItem(alternativeCoreObject);

                NormModule alternativeAddresses = new NormModule(alternative);
                if (parent != null)
                    alternativeAddresses.FirstAncestor = parent.FirstAncestor;

                HandleNonTelegram(head, alternative, alternativeAddresses, collectedAddresses);

                // With one input and one output, HandleNonTelegram always adds exactly one
                // telegram, so this module is added.
                if (alternativeAddresses.RawTelegrams.Count > 0 || alternativeAddresses.SingleOutputObjects.Count > 0)
                    browsables.Add(alternativeAddresses);
            }
            else
            {
                var outpAdds = collectedAddresses.FindAll(AddressObject.IsOutput);
                var inpAdds = collectedAddresses.FindAll(AddressObject.IsInput);
                if (inpAdds.Count > 0)
                {
                    // Example: two outputs and three inputs give two modules that each hold one
                    // output and the same three inputs; OutputModule later pairs these into
                    // telegrams.
                    foreach (var o in outpAdds)
                    {
                        var dev = new DeviceItem(o.Parent);
                        NormModule module = new NormModule(dev);
                        if (parent != null)
                            module.FirstAncestor = parent.FirstAncestor;

                        module.SingleOutputObjects.Add(o);
                        module.SingleInputObjects.AddRange(inpAdds);
                        browsables.Add(module);
                    }
                }
            }

            return browsables;
        }

        #endregion Methods
    }
}
