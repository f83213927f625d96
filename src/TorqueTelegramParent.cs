/*
 * Drive object that wraps a selectable entry so that its torque telegrams can be browsed. The base
 * is built from the device item of the entry's telegram id object, and Root exposes the entry's
 * root naming device item, which TorqueNormModule uses to find the root module.
 */
using System.Windows.Forms;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.Basics.Browsing;
using Siemens.Welrator.Tech.Base.DOSelector.Properties;
using Siemens.Automation.UI.Controls;
using Siemens.Automation.FrameApplication.ObjectPicker;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class TorqueTelegramParent : DriveObject
    {
        public TorqueTelegramParent() : base() { }
        public TorqueTelegramParent(Selectable actor) : base(new DeviceItem(actor.Telegram.IdCoreObject))
        {
            this.Drive = actor;
        }

        private Selectable Drive { get; set; }
        internal DeviceItem Root
        {
            get
            {
                if (this.Drive == null)
                { return null; }
                return this.Drive.TorqueRootNamingDeviceItem;
            }
        }

        protected override string GetName()
        {
            // Prefer the telegram name, otherwise the name of the root item
            string name = this.Drive?.Telegram?.Name;
            // Falls back to the root item's name when the telegram name is null or empty, and to
            // null when neither is available.
            if (!string.IsNullOrEmpty(name))
                return name;
            else if (this.Root != null)
                return this.Root?.Name;
            else
                return null;
        }
    }
}
