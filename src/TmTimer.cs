/*
 * Browsable object for TM timer modules and their DI/DQ channels. GetCollection2 resolves a module
 * from the parent in the same way as the other TM providers, then creates one TmTimer for each
 * linked device item of either timer subtype. Each TmTimer is built by TmTimerFactory with fixed
 * channel-type filters and constant telegram ids, and its children are DiDq bit entries built from
 * it. GetBrowsables works the other way, from an address module up to its parent timer.
 */
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.ObjectFrame;
using Siemens.Welrator.Tech.Base.DOSelector.Openness;
using System;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    /// <summary>
    /// TM Timer module providing its DI/DQ channels
    /// </summary>
    internal class TmTimer : AddressProvidingObject, IOpennessChannelRelevant
    {
        /// <summary>
        /// The DI (MIP timer) and DQ (timer and DI/DQ transfer) channel ids, handed as the DiDq filter value.
        /// </summary>
        internal enum Directions : uint { MIPTimer = 65536, TimerAndDiDqTransfer = 65537 }

        public TmTimer() : base() { }

        public TmTimer(DeviceItem item) : base(item) { }

        internal override IBrowsableCollection GetCollection2(IBrowsable parent, IBrowsingFilter filter)
        {
            BrowsableCollection result = new BrowsableCollection();
            DeviceItem module = null;
            LocalModulesFolder localModulesFolder = parent as LocalModulesFolder;
            HeadModuleDevice head = parent as HeadModuleDevice;
            // Parents other than the recognised head types or a local modules folder return an
            // empty collection.
            if (head != null && head.CoreObject.GetType().ToString() == @"PE.Siemens.Welrator.HwConfiguration.Model.HeadDeviceItemDataImplementation")
            {
                HeadDeviceItem hdi = new HeadDeviceItem(head.CoreObject);
                if (hdi == null)
                { return result; }
                module = new DeviceItem(hdi.Parent);
            }
            else if (parent.GetType().ToString() == @"PE.Siemens.Welrator.HwConfiguration.Model.HeadDeviceItemDataImplementation")
            {
                HeadDeviceItem hdi = new HeadDeviceItem(parent);
                if (hdi == null)
                { return result; }
                module = new DeviceItem(hdi.Parent);
            }
            else if (localModulesFolder != null)
            {
                if (localModulesFolder.FirstAncestor == null)
                {
                    // special case for single modules on this department level:
                    module = localModulesFolder.DeviceItem;
                }
                else
                {
                    HeadDeviceItem hdi = new HeadDeviceItem(localModulesFolder.DeviceItem.CoreObject);
                    if (hdi == null)
                    { return result; }
                    module = new DeviceItem(hdi.Parent);
                }
            }
            else { return result; }

            if (module == null)
            { return result; }
            // Only these two subtypes are matched exactly; other TM modules in the same module are
            // ignored.
            foreach (DeviceItem m in module.LinkedDeviceItems.FindAll(x => x.Subtype == "S71500.TM.Timer" || x.Subtype == "ET200SP.TM.TMTimer"))
            {
                TmTimer timer = this.Create(m);
                result.Add(timer);
            }
            return result;
        }

        internal override IBrowsableCollection Children
        {
            get
            {
                // Children are rebuilt on every read, with this timer passed as the parent.
                return new DiDqBit().GetCollection2(this, null);
            }
        }

        /// <summary>
        /// Handling DiDq bits of TM Timer modules
        /// </summary>
        /// <param name="addressModule">Address module</param>
        /// <returns></returns>
        internal override BrowsableCollection GetBrowsables(DeviceItem addressModule)
        {
            BrowsableCollection result = new BrowsableCollection();
            // The address module's linked parent must be one of the timer subtypes; any other
            // subtype gives an empty collection.
            DeviceItem parentItem = addressModule.LinkedParent; // get parentItem
            if (parentItem.Subtype == "S71500.TM.Timer" || parentItem.Subtype == "ET200SP.TM.TMTimer")
            {
                // The address module is passed on as the submodule, so its XML definitions are
                // read instead of those of the timer's first submodule.
                result.Add(this.Create(parentItem, addressModule));
            }
            return result;
        }

        /// <summary>
        /// Create a TM Timer with its channels
        /// </summary>
        /// <param name="item">DeviceItem</param>
        /// <param name="addressModule">Addressing the module</param>
        /// <returns>TmTimer</returns>
        private TmTimer Create(DeviceItem item, DeviceItem addressModule = null)
        {
            // Input channel types start with IX_DI. or IX_MI and do not end in .X; output types
            // start with QX_DO. or QX_CAM. The id getters ignore their argument and return the
            // enum constants. The null naming setter makes the factory name channels after the
            // controller or the first head.
            return TmTimerFactory.CreateTMTimer(item,
                (string x) => (x.StartsWith(@"IX_DI.") || x.StartsWith(@"IX_MI")) && !x.EndsWith(".X"),
                (string x) => x.StartsWith(@"QX_DO.") || x.StartsWith(@"QX_CAM"),
                (ICoreObject x) => (int)Directions.MIPTimer,
                (ICoreObject x) => (int)Directions.TimerAndDiDqTransfer,
                null,
                addressModule);
        }
    }
}
