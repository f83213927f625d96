/*
 * Offers single-channel TM modules as selectable telegrams. GetCollection2 first resolves a module
 * from the parent, which may be a head module device, a head device item data object recognised by
 * its runtime type name, or a local modules folder; any other parent gets an empty collection. It
 * then inspects every linked TM device item of that module, keeps those that have a submodule and
 * exactly one channel, and wraps each in a raw telegram and a selectable drive entry.
 */
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.ObjectFrame;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    /// <summary>
    /// PROFIsafe Module (TmModuleSp)
    /// </summary>
    internal class TmModuleSp : TmModuleBase
    {
        internal override IBrowsableCollection GetCollection2(IBrowsable parent, IBrowsingFilter filter)
        {
            BrowsableCollection result = new BrowsableCollection();
            this.ShowAllModulesSet(parent as DriveObject);
            DeviceItem module = null;
            LocalModulesFolder localModulesFolder = parent as LocalModulesFolder;
            HeadModuleDevice head = parent as HeadModuleDevice;
            // The runtime type name is compared as a string, so a head module device wrapping any
            // other core object type falls through to the next branches.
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
                // Without a first ancestor the folder's own device item is the module; otherwise
                // the parent of its head device item is used.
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
            // Only TM modules with a single channel are offered
            foreach (DeviceItem m in module.LinkedDeviceItems.FindAll(x => x.IsTm))
            {
                DeviceItem smodule;
                RawTelegram.TelegramIdGetter idGetter;
                RawTelegram.ChannelCountGetter chCntGetter;
                // The channel count is written into the shared _ChannelCount field on each pass,
                // so after the loop it holds the count of the last module inspected.
                this.GetSubmoduleInformation(m, out this._ChannelCount, out smodule, out idGetter, out chCntGetter);
                if (smodule == null || this._ChannelCount != 1)
                { continue; }
                // Channel 0 is used because only one-channel modules get here; the telegram id
                // comes from GetTelegramIdSp, not from the id getter returned above.
                RawTelegram telegram = this.CreateRawTelegram(m, smodule, 0, m.Name, TmModuleBase.GetTelegramIdSp, chCntGetter);
                Selectable tele = TelegramDrive.Create(telegram, null);
                if (tele != null)
                {
                    // Only a head module device parent passes on its first ancestor; folder and
                    // data-object parents leave it unset.
                    if (head != null)
                        tele.FirstAncestor = head.FirstAncestor;
                    result.Add(tele);
                }
            }
            return result;
        }
    }
}
