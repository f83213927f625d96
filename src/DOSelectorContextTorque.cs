/*
 * Picker context for torque telegrams that reuses the drive context but replaces its root. The
 * constructor removes the first root, which for DOSelectorContext is the controller node. It then
 * adds a TorqueTelegramParent for the given selectable, but only when the selectable exists and
 * its telegram has an id object; otherwise the root collection stays empty.
 */
using Siemens.Automation.Basics;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.FrameApplication;
using Siemens.Automation.FrameApplication.ObjectPicker;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.UI.Controls;
using Siemens.Welrator.HwConfiguration.Model;
using Siemens.Welrator.Tech.Base.DOSelector.Properties;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "The Base class commented out the IDisposables in the past and we must keep SC unchanged")]
    internal class DOSelectorContextTorque : DOSelectorContext
    {
        public DOSelectorContextTorque(IDOSelectorDataProvider provider, Selectable torqueParent)
            : base(provider)
        {
            var c = RootObjectCollection as BrowsableCollection;
            if (c.Count > 0) c.RemoveAt(0);
            if (torqueParent != null && torqueParent.Telegram.IdCoreObject != null)
                c.Add(new TorqueTelegramParent(torqueParent));
        }
    }
}
