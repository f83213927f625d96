using Siemens.Automation;
using Siemens.Automation.Basics;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.Basics.Descriptions;
using Siemens.Automation.ObjectFrame.Commands;
using Siemens.Welrator.Hwcn;
using Siemens.Welrator.Hwcn.Model;
using System;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class TmGaNDrive : NormModule
    {
        protected override Predicate<DeviceItem> Filter { get; } = x => x.IsTmGaNDrive;

        internal TmGaNDrive() { }
        public TmGaNDrive(DeviceItem item) : base(item) { }
    }
}
