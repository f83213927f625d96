/*
 * Offers torque telegram modules below a torque telegram parent. For each head linked to the
 * parent's device item, GetBrowsables walks the head's container modules in position order and
 * keeps only the run between axis separators that contains the root item. It creates one entry per
 * qualifying submodule of the root, or per module with exactly one input and one output address.
 * The show-all option, set from the parent, skips CPU modules and lets two-address submodules
 * through without a telegram id.
 */
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.FrameApplication.ObjectPicker;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.UI.Controls;
using Siemens.Welrator.Tech.Base.DOSelector.Properties;
using System.Collections.Generic;
using System;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    /// <summary>
    /// NormModule for torque telegrams
    /// </summary>
    internal class TorqueNormModule : NormModule
    {
        // Identifier for separating modules
        const string m_HeadModuleTypeString = @"Siemens.Welrator.HwConfiguration.Model.HeadDeviceItemData";
        /// <summary>
        /// Compared with each module's TypeName, while the head type string above is compared with
        /// the full name of each module's core object type so the head module is skipped.
        /// </summary>
        const string AxisSeparator = "Axis separator";

        public TorqueNormModule():base() { }
        internal TorqueNormModule(HeadDeviceItem head, DeviceItem module, List<AddressObject> addresses)
            : base(head, module, addresses, null) { }

        internal override IBrowsableCollection GetCollection2(IBrowsable parent, IBrowsingFilter filter)
        {
            BrowsableCollection result = new BrowsableCollection();
            this.ShowAllModulesSet(parent as DriveObject);
            // Any other parent type yields an empty collection.
            TorqueTelegramParent param = parent as TorqueTelegramParent;
            if (param != null)
            {
                HeadDeviceItem headdevice = null;
                foreach(DeviceItem m in param.DeviceItem.LinkedHeads)
                {
                    headdevice = new HeadDeviceItem(m.CoreObject);
                    // Each linked head adds its own entries to one combined collection.
                    result.Add(GetBrowsables(headdevice, param.Root, null), false);
                }               
            }
            return result;
        }

        /// <summary>
        /// Names the telegram after the address parent, otherwise after the module
        /// </summary>
        /// <param name="module"></param>
        /// <param name="addressParent"></param>
        /// <param name="telegram"></param>
        internal override void SetTelegramName(DeviceItem module, DeviceItem addressParent, ref RawTelegram telegram)
        {
            // The address parent's name wins; the module name is used only when there is no
            // address parent.
            telegram.Name = addressParent != null ? addressParent.Name : module.Name;
            
        }
        private BrowsableCollection GetBrowsables(HeadDeviceItem head, DeviceItem root, DeviceObject parent)
        {
            BrowsableCollection HeadDeviceItems = new BrowsableCollection();

            // Getting Container
            if (head == null)
            { return HeadDeviceItems; }
            DeviceItem Container = head.LinkedContainer;
            if (Container == null)
            { return HeadDeviceItems; }

            // Take all non-TM modules, sorted by position
            List<DeviceItem> Modules = Container.LinkedElements.FindAll(x => !x.IsTm);
            // Ascending position order matters because the separator logic below depends on
            // whether the root has already been passed.
            Modules.Sort((x, y) => x.PositionNumber - y.PositionNumber);

            // Set once the root module has been reached
            bool first = false;

            // A separator after the root ends the walk, and one before it discards everything
            // collected so far. For example, modules A, separator, B (root), C, separator, D yield
            // entries only from B and C.
            foreach (DeviceItem submod in Modules)
            {
                // Skip the head module
                if (submod.CoreObject.GetObjectType().FullName == m_HeadModuleTypeString)
                    continue;

                // Cut off at axis separator
                if ((AxisSeparator == submod.TypeName) && first)
                { break; }
                else if ((AxisSeparator == submod.TypeName) && !first)
                { HeadDeviceItems = new BrowsableCollection(); continue; }

                // Skip the CPU if 'Show all modules' is set.
                if (_ShowAllModules && submod.Subtype == "S71500.CPU")
                {
                    continue;
                }

                if (submod.CoreObject == root.CoreObject)
                { first = true; }

                // Only the submodules of the root module
                List<DeviceItem> Submodules = submod.CoreObject == root.CoreObject ? submod.LinkedElements : new List<DeviceItem>();               
                    
                // Only the root module's submodules are examined; every other module contributes
                // only its own addresses.
                List<AddressObject> adrs = new List<AddressObject>();
                foreach (DeviceItem submodule in Submodules)
                {
                    List<AddressObject> t_adrs = submodule.LinkedAddresses;               
                    if (t_adrs.Count == 2 &&  GetTelegramId(submodule.CoreObject) != -1)
                    {   
                        TorqueNormModule telegram = new TorqueNormModule(head, submod, t_adrs);
                        if (parent != null)
                        { telegram.FirstAncestor = parent.FirstAncestor; }
                        HeadDeviceItems.Add(telegram);
                    }
                    else if(t_adrs.Count == 2 && _ShowAllModules)
                    {
                        // A submodule with exactly two addresses becomes its own entry when it has
                        // a known telegram id (not -1) or when show-all is set; otherwise its
                        // addresses go into the pool.
                        TorqueNormModule normal = new TorqueNormModule(head, submod, t_adrs);
                        if (parent != null)
                        { normal.FirstAncestor = parent.FirstAncestor; }
                        HeadDeviceItems.Add(normal);
                    }
                    else
                    {                   
                        adrs.AddRange(t_adrs);  
                    }            
                }

                // Solve the addressing issue. If only one pair of input and output address is added to the DriveObject.
                adrs.AddRange(submod.LinkedAddresses);
                // The module becomes an entry only when the pool, including its own addresses,
                // holds exactly one output and one input. An example is a module with one input
                // and one output address and no qualifying submodules.
                if (adrs.FindAll(AddressObject.IsOutput).Count == 1 && adrs.FindAll(AddressObject.IsInput).Count == 1)
                {
                    TorqueNormModule normal = new TorqueNormModule(head, submod, adrs);
                    if (parent != null)
                    { normal.FirstAncestor = parent.FirstAncestor; }
                    HeadDeviceItems.Add(normal);
                }
            }
            
            return HeadDeviceItems;
        }

    }
}
