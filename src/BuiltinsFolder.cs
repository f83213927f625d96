using Siemens.Automation.Basics;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.ObjectFrame;
using Siemens.Welrator.Tech.Base.DOSelector.Properties;
using Siemens.Welrator.HwConfiguration.Model;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    /// <summary>
    /// Root object for selection list of local built-in hardware functions of the drive devices.
    /// Is is placed in the ObjectPicker dialog as the first upper list. 
    /// Contains drive subordinate DOs (informally also called "operating device").
    /// </summary>
	internal class BuiltinsFolder: DriveObject
    {
        /// <summary>
		   /// The standard default constructor
		   /// </summary>
		public BuiltinsFolder()
		{
		
		}


		/// <summary>
		/// Builds the class with an IDevice item to tell on which device we have this builtins
		/// </summary>
		/// <param name="device"></param>
		internal BuiltinsFolder(DeviceItem device)
		: base(device)
		{
		}

		/// <summary>
		/// This function is the virtual function for the real object to deliver the name of the drive object.
		/// If we have a always a non localized name we should return this non localized name.
		/// Fortunately we don't need this information in the proy during construction of the folders, but we should 
		/// provide this information for generic filter mechanism
		/// </summary>
		/// <returns></returns>
		protected override string GetName()
		{
			// Fixed, non-localized name, so generic filters see the same value on every device.
			return "Builtins";
		}


		// + + + + + class internal methods + + + + +
		/// <summary>
		/// Gets children of this node.
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="filter"></param>
    /// <returns></returns>
  		internal override IBrowsableCollection GetCollection2(IBrowsable parent, IBrowsingFilter filter)
			{
					BrowsableCollection children = new BrowsableCollection();

		   // special widget for SAm-device; we suppress the filter addins
            S7ControllerTargetData parent_sam = parent as S7ControllerTargetData;
            // Reading OperatingModeGeneral only probes for the attribute. If the read throws
            // AttributeNotFoundException, the folder returns no children. A null parent_sam skips
            // the probe, because every step yields null.
            try
            {
                DeviceItem devitem = parent_sam?.DeviceItem;
                var opmode = devitem?.OperatingModeGeneral;
            }
            catch (AttributeNotFoundException)
            {
            
            return children;
            }

            if (parent_sam != null)
            {
                // An S7 controller parent yields one folder on its own core object, sharing the
                // parent's FirstAncestor. Any other parent is cast to ICoreObject and wrapped
                // directly.
                BuiltinsFolder BuiltinsItem = new BuiltinsFolder(new DeviceItem(parent_sam.CoreObject));
                if (parent_sam != null) BuiltinsItem.FirstAncestor = parent_sam.FirstAncestor;
                children.Add(BuiltinsItem);
            }
            else 	// all other devices
            children.Add(new BuiltinsFolder(new DeviceItem(parent as ICoreObject)));
			return children;
			}
    }
}
