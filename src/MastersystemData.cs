/*
 * Represents each master system under a controller target as a browsable drive object that carries
 * the controller's first ancestor. GetCollection2 goes from the target's device item up through
 * its container and that container's parent to list the linked master systems.
 */
#region Using Directives


using Siemens.Automation.Basics;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.ObjectFrame;

#endregion

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class MastersystemData : DriveObject
    {
        public MastersystemData() { }

        public MastersystemData(DeviceItem item, S7ControllerTargetData firstAncestor)
            : base(item)
        {
            FirstAncestor = firstAncestor;
        }

        protected override string GetName()
        {
            // Appends the position number in parentheses, so base name X at position 2 gives "X
            // (2)".
            return base.GetName() + " (" + GetPositionNumber() + ")";
        }

        internal override IBrowsableCollection GetCollection2(IBrowsable parent, IBrowsingFilter filter)
        {
            BrowsableCollection collection = new BrowsableCollection();

            S7ControllerTargetData target = parent as S7ControllerTargetData;
            // Any parent that is not a controller target gives an empty collection.
            if (target == null)
            {
                return collection;
            }

            foreach (DeviceItem link in target.DeviceItem.LinkedContainer.LinkedParent.LinkedMastersystems)
            {
                collection.Add(new MastersystemData(new DeviceItem(link.CoreObject), target.FirstAncestor));
            }
            return collection;
        }
    }
}
