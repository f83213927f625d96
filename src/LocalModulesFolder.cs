/*
 * Supplies a single "Local modules" folder node, registered under the PLC.Folder relation in
 * DriveObject's table. GetCollection2 wraps the parent's core object in a new folder and returns
 * it in a one-element collection. The collection is empty when the filter rejects the folder.
 */
using Siemens.Welrator.HwConfiguration.Model;
using Siemens.Automation.Basics;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.Basics.Browsing;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    /// <summary>
    /// hierarchy folder representing local modules, e.g. folder existing
    /// between link to the CPU and the drives connected to this controller.
    /// </summary>
    internal class LocalModulesFolder : DriveObject
    {
        public LocalModulesFolder()
        {}

        internal LocalModulesFolder(DeviceItem device) 
            : base(device)
        { }

        protected override string  GetName()
        {
 	        // Fixed, untranslated text, which feeds both name properties registered by
 	        // DriveObject.
 	        return "Local modules";
        }

        internal override IBrowsableCollection GetCollection2(
                IBrowsable parent,
                IBrowsingFilter filter)
        {
            BrowsableCollection c = new BrowsableCollection();

            // Under a controller root, the folder takes over the root's FirstAncestor, so its
            // type-name and connection properties use the controller's callbacks.
            S7ControllerTargetData s7controllerTargetData = parent as S7ControllerTargetData;

            if (s7controllerTargetData != null)
            {
                LocalModulesFolder res = new LocalModulesFolder(new DeviceItem(
                    s7controllerTargetData.CoreObject));
                if (s7controllerTargetData != null)
                {
                    res.FirstAncestor = s7controllerTargetData.FirstAncestor;
                }
                if (filter == null)
                {
                    c.Add(res);
                }
                else
                {
                    if (filter.MatchesFilter(res))
                    {
                        c.Add(res);
                    }
                }
            }
            else
            {
                // Any other parent is treated as a core object. No FirstAncestor is set, so the
                // type-name and connection properties use their fallbacks.
                LocalModulesFolder res = new LocalModulesFolder(new DeviceItem
                    (parent as ICoreObject));
                if (filter == null || filter.MatchesFilter(res))
                {
                    c.Add(res);
                }
            }

            return c;
        }
    }
}
