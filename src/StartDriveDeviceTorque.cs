using System;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    /// <summary>
    /// The torque telegram device of a StartDrive drive: the addresses are taken below the root item only.
    /// </summary>
    internal partial class StartDriveDeviceTorque
    {
        /// <summary>
        /// Creates the device of the given drive item whose addresses are taken below the root item.
        /// </summary>
        protected virtual DeviceObject Create(DeviceItem item, DeviceItem root)
        {
            // Derived types must override this, because the base version always throws
            // NotImplementedException.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Collects the addresses of the drive item that belong to the root item.
        /// </summary>
        protected virtual void GetAddressObjects(DeviceItem item, DeviceItem root)
        {
            // Likewise, calling this without an override always throws.
            throw new NotImplementedException();
        }
    }
}
