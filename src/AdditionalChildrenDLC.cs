using System;
using System.Collections.Generic;
using System.Linq;

using Siemens.Automation.Basics;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.CommonServices;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    /// <summary>
    /// Extension serves as both a DLC and a browsing extension. Children are resolved through
    /// DriveObject.GetChildren for a single relation name only.
    /// </summary>
    public class Extension : IDlc, IGenericBrowserBrowsingExtension
    {
        #region IDlc Members

        /// <summary>
        /// A null context throws. Any other context is stored and reported as attached, so this
        /// never returns false.
        /// </summary>
        public Boolean Attach(IWorkingContext workingContext)
        {
            if (workingContext == null)
            {
                throw new ArgumentNullException("workingContext"); 
            }

            m_WorkingContext = workingContext;

            return true;
        }

        public PreDetachResults CanUnload
        {
            get { return PreDetachResults.CanDetach; }
        }

        public string ClassName
        {
            get { return this.GetType().Name; }
        }
        /// <summary>
        /// Each clone is a new instance attached to the given context, so a null context throws
        /// from Attach.
        /// </summary>
        public IDlc Clone(IWorkingContext workingContext)
        {
            Extension retVal = new Extension();

            if (retVal.Attach(workingContext) == false)
            {
                throw new DlcManagerException("Attachmethod failed");
            }

            return retVal;
        }

        public void Detach()
        {
        }

        public void PostAttach()
        {
        }

        public void PreDetach()
        {
        }

        private IWorkingContext m_WorkingContext;

        /// <summary>
        /// Gets or sets the working context.
        /// </summary>
        /// <value>The working context.</value>
        public IWorkingContext WorkingContext
        {
            get { return m_WorkingContext; }
        }
        #endregion

        #region IGenericBrowserBrowsingExtension
        /// <summary>
        /// Gets the additional children.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="relationNames">The relation names.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="sorter">The sorter.</param>
        /// <param name="targetCollection">The target collection.</param>
        /// <returns>The children found, or null.</returns>
        public IBrowsableCollection GetAdditionalChildren
        (
            IBrowsable parent, 
            string[] relationNames,
            IBrowsingFilter filter, 
            IBrowsingSorter sorter, 
            IBrowsableCollection targetCollection
        )
        {
            IBrowsableCollection coll = null;

            // A missing or deleted parent yields null, not an empty collection, so callers must
            // handle null.
            if (null == parent || parent.IsDeleted)
            {
                return null;  
            }

            // Only exactly one relation name is served. Zero names or multi-hop names return null,
            // in line with SupportsMultiRelationQuery being false. A null array throws from
            // Count().
            if (relationNames.Count() != 1)
            {
                return null; 
            }

            coll = DriveObject.GetChildren(
                relationNames[0], 
                parent, 
                filter);

            // Sorting is optional. The collection is sorted in place, and a null sorter keeps the
            // order GetChildren returned.
            if (null != sorter)
            {
                coll.ApplySorter(sorter);
            }

            return coll;
        }

        /// <summary>
        /// Gets the child objects from the browsable parent object that match both a relation name set and a filter.
        /// The children added in to the target collection, which contains the children already determined through
        /// a previous extension, or the virtual parent folders resolution algrithm.
        /// <para>
        /// Multiple relation hops must not be specified. If such a situation occurs, 
        /// you can only have access in the targetCollection to the final relation target objects, not the intermediate ones. 
        /// This means, for example that, we are not able to request objects matching a certain filter
        /// <paramref name="parent"/>.&lt;first relation name&gt;.&lt;second relation name&gt;
        /// </para>
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="relationNames">The relation names.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="sorter">The sorter.</param>
        /// <param name="collectionBehavior">The collection behavior for the retrieved children.</param>
        /// <returns></returns>
        public IBrowsableCollection GetChildren(
                        IBrowsable parent,
                        string[] relationNames,
                        IBrowsingFilter filter,
                        IBrowsingSorter sorter,
                        BrowsableCollectionBehavior collectionBehavior)
        {
            // This passes no target collection, so the same null and single-relation rules apply
            // as in GetAdditionalChildren.
            return GetAdditionalChildren(
                parent,
                relationNames,
                filter,
                sorter,
                null);
        }

        /// <summary>
        /// Gets a value indicating whether [supports multi relation query] when using
        /// <see cref="IBrowsableExtendedQuery.GetChildren(Siemens.Automation.Basics.Browsing.IBrowsable,System.String[],Siemens.Automation.Basics.Browsing.IBrowsingFilter, Siemens.Automation.Basics.Browsing.IBrowsingSorter,Siemens.Automation.Basics.Browsing.BrowsableCollectionBehavior, System.Boolean)"/>
        /// with a multi relation name string.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [supports multi relation query]; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>The method GetChildren was added with the interface.It is implemented normaly.</remarks>
        public bool SupportsMultiRelationQuery
        {
            // This must stay false while GetAdditionalChildren rejects more than one relation
            // name.
            get { return false; }
        }
        #endregion IGenericBrowserBrowsingExtension


        #region gsdml

        private bool IsProfiDrive(DeviceItem o)
        {
            const UInt32 PROFIDRIVE_ASP_ID = 0x3A00;
            const UInt32 SUBMODULEIDENTNUMBER = 65535;
            // The submodule ident must be strictly below 65535, so 65535 itself does not count.
            return (PROFIDRIVE_ASP_ID == o.PnAPI && SUBMODULEIDENTNUMBER > o.PnSubmoduleIdentNumber);
        }

        /// <summary>
        /// Only PN GSD device items qualify. The result is true only when exactly one linked
        /// element has an output address; none or several give false.
        /// </summary>
        internal static bool GsdmlHasUniqueOutputAddressInSubmodul(DeviceItem o)
        {
            if (o.Subtype != "GSD.DeviceItem.PN")
            {
                return false;
            }
            List<DeviceItem> submoduls = o.LinkedElements.FindAll(HasOutputAddress);
            return 1 == submoduls.Count;
        }

        /// <summary>
        /// Only ISlave modules qualify, and for them any output address is enough.
        /// </summary>
        internal static bool ISlaveModuleHasOutputAddress(DeviceItem o)
        {
            if (o.Subtype != "Internal.ISlave.Module")
            {
                return false;
            }
            return HasOutputAddress(o);
        }


        #endregion gsdml

        #region common utility

        /// <summary>
        /// This complements the GSD check: PN GSD items are never counted here, whatever addresses
        /// they have.
        /// </summary>
        internal static bool NotGsdmlHasOutputAddress(DeviceItem o)
        {
            if (o.Subtype == "GSD.DeviceItem.PN")
            {
                return false;
            }
            return HasOutputAddress(o);
        }

        /// <summary>
        /// One or more output addresses count as having an output.
        /// </summary>
        private static bool HasOutputAddress(DeviceItem o)
        {
            List<AddressObject> addresses = o.LinkedAddresses.FindAll(AddressObject.IsOutput);
            return 0 < addresses.Count;
        }

        /// <summary>
        /// Exactly one input address is required; none or two give false.
        /// </summary>
        internal static bool HasUniqueInputAddress(DeviceItem o)
        {
            List<AddressObject> addresses = o.LinkedAddresses.FindAll(AddressObject.IsInput);
            return 1 == addresses.Count;
        }

        #endregion common utility
    }
}
