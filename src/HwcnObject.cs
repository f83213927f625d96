/*
 * A base wrapper around a core object that gives typed access to its hardware configuration
 * attributes. Name, Subtype and Parent come from the core attribute set captured at construction.
 * Other attributes go through one of two services loaded on first use from the DLC manager of the
 * object's working context: a full attribute access from the HWCN facade and a lean core attribute
 * access. The accessors differ when a read fails: Attribute and Attributes throw
 * AttributeNotFoundException, while AttributeLean and AttributeNoThrow return the given default.
 */
using System;

using Siemens.Automation.DomainModel;
using Siemens.Automation.ObjectFrame;
using Siemens.Automation.Basics;
using Siemens.Welrator.HwConfiguration.Basics.Basics;
using Siemens.Automation.Basics.Browsing;
using Siemens.Welrator.HwConfiguration.Basics.Utilities.Addresses;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    class HwcnObject
    {
        private IAttributeAccess m_Access;
        
        private IAddressDataAccessService m_AddressDataAccess;
        
        private ICoreAttributeAccess m_LeanAccess;
        
        private ICoreAttributes m_CoreAttributeSet;

        /// <summary>
        /// Stays null when construction received null or an IBrowsable that is not an ICoreObject;
        /// the attribute set is then null too.
        /// </summary>
        protected ICoreObject m_Object;

        /// <summary>
        /// The same lazy load as the HWCNAccess getter, but it does nothing when access is already
        /// cached or no object is wrapped.
        /// </summary>
        internal void Init_HWCNAcces()
        {
            if (m_Access == null && m_Object != null)
            {
                // The object's Context is cast to IDlc to reach its working context. Its DLC
                // manager loads the HWCN facade, which returns the config object whose
                // AttributeAccess is cached.
                IConfigBase cfgObj = ((((IDlc)m_Object.Context).WorkingContext.DlcManager.Load(
                    "Siemens.Welrator.HwConfiguration.Basics.Basics.HwcnBasicsFacade") as IHwcnBasicsFacade).GetConfigObject(m_Object));
                m_Access = ((IConfigObject)cfgObj).AttributeAccess;
            }
        }
        /// <summary>
        /// The same lazy pattern for the lean access, guarded against a wrapper with no object.
        /// </summary>
        internal void Init_LeanHWCNAcces()
        {
            if (null == m_LeanAccess && null != m_Object)
            {
                IDlc dlc = (IDlc)m_Object.Context;
                m_LeanAccess
                    = dlc.WorkingContext.DlcManager.Load(
                        "Siemens.Welrator.HwConfiguration.Basics.Basics.CoreAttributeAccess")
                    as ICoreAttributeAccess;
            }
        }

        internal HwcnObject(ICoreObject o)
        {
            Init(o);
        }
        private void Init(ICoreObject o)
        {
            if (o == null)
            {
                return;
            }

            this.m_Access = null;
            // The core attribute set is fetched once here, and Name, Subtype and Parent read it
            // later without reloading.
            this.m_CoreAttributeSet = (ICoreAttributes)o.GetAttributeSet(typeof(ICoreAttributes));
            this.m_Object = o;
        }

        internal HwcnObject(IBrowsable b)
        {
            // Because of the as cast, a browsable that is not a core object yields null, and Init
            // then leaves the wrapper empty.
            Init(b as ICoreObject);
        }

        internal IAttributeAccess HWCNAccess
        {
            get
            {
                // Loaded on first use and cached for the wrapper's lifetime; a wrapped object is
                // required.
                if (m_Access == null)
                {
                    IConfigBase cfgObj = ((((IDlc)m_Object.Context).WorkingContext.DlcManager.Load(
                        "Siemens.Welrator.HwConfiguration.Basics.Basics.HwcnBasicsFacade") as IHwcnBasicsFacade).GetConfigObject(m_Object));
                    m_Access = ((IConfigObject)cfgObj).AttributeAccess;
                }
                return m_Access;
            }
        }

        internal ICoreAttributeAccess LeanHWCNAccess
        {
            get
            {
                if (null == m_LeanAccess)
                {
                    IDlc dlc = (IDlc)m_Object.Context;
                    m_LeanAccess
                        = dlc.WorkingContext.DlcManager.Load(
                            "Siemens.Welrator.HwConfiguration.Basics.Basics.CoreAttributeAccess")
                        as ICoreAttributeAccess;
                }
                return m_LeanAccess;
            }
        }

        internal IAddressDataAccessService AddressDataAccessService
        {
            get
            {
                if (null == m_AddressDataAccess)
                {
                    // The address provider is resolved for this object, and its data access
                    // service is cached on first use.
                    IAddressServiceProvider addressProvider = AddressServiceUtility.GetAddressServiceProvider(m_Object);
                    m_AddressDataAccess = addressProvider.GetDataAccessService();
                }
                return m_AddressDataAccess;
            }
        }

        internal string TypeName
        {
            get
            {
                // A missing value or a failed read gives an empty string rather than an exception.
                return AttributeLean<string>("TypeName", "");
            }
        }
        
        internal String Name
        {
            get
            {
                return m_CoreAttributeSet.Name;
            }
        }

        internal String OrderNumber
        {
            get
            {
                return AttributeLean<string>("OrderNumber", "");
            }
        }

        internal String Subtype
        {
            get
            {
                return m_CoreAttributeSet.Subtype;
            }
        }

        internal virtual ICoreObject Parent
        {
            get
            {
                return m_CoreAttributeSet.Parent;
            }
        }

        internal ICoreObject CoreObject
        {
            get
            {
                return m_Object;
            }
        }

        internal IBrowsable Browsable
        {
            get
            {
                return m_Object as IBrowsable;
            }
        }

        protected T Attribute<T>(string name)
        {
            object result = null;
            AttributeAccessCode code = new AttributeAccessCode();
            // A failed access code and a value whose type differs from T both throw. For example,
            // Attribute<int> on a stored uint throws.
            result = this.HWCNAccess.GetGenericAttribute(name, code, null);
            if (!code.IsOkay || !(result is T))
            {
                throw new AttributeNotFoundException();
            }
            return (T)result;
        }
        protected T AttributeLean<T>(string name, T defaultValue)
        {
            T result;
            // Any access code other than Okay returns defaultValue and discards whatever was
            // written to result.
            if (LeanHWCNAccess.GetAttribute(m_Object, name, null, out result, defaultValue, true) != CoreAttributeAccessCode.Okay)
            {
                return defaultValue;
            }
            return result;
        }
        /// <summary>
        /// The same lookup as Attribute, but a failure yields defaultValue instead of throwing.
        /// </summary>
        protected T AttributeNoThrow<T>(string name, T defaultValue)
        {
            object result = null;
            AttributeAccessCode code = new AttributeAccessCode();
            result = this.HWCNAccess.GetGenericAttribute(name, code, null);
            if (!code.IsOkay || !(result is T))
            {
                return defaultValue;
            }
            return (T)result;
        }

        protected T[] Attributes<T>(string name)
        {
            AttributeAccessCode code = new AttributeAccessCode();
            IArrayAccess<T> result = this.HWCNAccess.GetArrayAttribute<T>(name, code, null);
            if (!code.IsOkay || result == null)
            {
                throw new AttributeNotFoundException();
            }
            // MaxIndex is inclusive, so the array holds MaxIndex + 1 entries; for example,
            // MaxIndex 2 gives three slots. Indices that TryGetValue cannot read are set to
            // default(T), so gaps become zero or null instead of failing.
            T[] ret = new T[result.MaxIndex + 1];
            for (int i = 0; i <= result.MaxIndex; ++i)
            {
                if (!result.TryGetValue(i, out ret[i]))
                {
                    ret[i] = default(T);
                }
            }
            return ret;
        }
    }
}
