/*
 * A norm module whose filter accepts only device items flagged IsTmGaNDrive; both constructors
 * simply defer to the base class.
 */
using Siemens.Automation;
using Siemens.Automation.Basics;
using Siemens.Automation.Basics.Browsing;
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
