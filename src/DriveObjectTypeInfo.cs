/*
 * Describes drive objects to the browsing layer by handing icon, localized type name and localized
 * attribute names on to the parent type info it wraps. The name attribute is fixed to the
 * DriveObject Name attribute, and TypeName stays null until a caller sets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.Basics;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class DriveObjectTypeInfo : IBrowsableTypeInfo
    {
        private IBrowsableTypeInfo m_ParentInfo;

        private IBrowsableTypeInfo[] m_BaseTypes;

        private String m_TypeName;

        internal DriveObjectTypeInfo(IBrowsableTypeInfo parentInfo)
        {
            // parentInfo must not be null, because its base types are enumerated straight away.
            m_ParentInfo = parentInfo;

            IList<IBrowsableTypeInfo> baseList = new List<IBrowsableTypeInfo>();

            foreach (IBrowsableTypeInfo element in parentInfo.GetBaseTypes())
            {
                baseList.Add(element);
            }

            m_BaseTypes = baseList.ToArray();
        }

        public IBrowsableTypeInfo[] GetBaseTypes()
        {
            return null;
        }

        public ImageResource GetIcon()
        {
            return m_ParentInfo.GetIcon();
        }

        public MultiLanguageString GetLocalizedAttributeName(string attributeName)
        {
            return m_ParentInfo.GetLocalizedAttributeName(attributeName);
        }

        public MultiLanguageString GetLocalizedTypeName(bool plural)
        {
            return m_ParentInfo.GetLocalizedTypeName(plural);
        }

        public string GetNameOfNameAttribute()
        {
            // A fixed key for the display-name attribute, independent of the wrapped parent info.
            return "Siemens.Welrator.Tech.Base.DOSelector.DriveObject.Name";
        }

        public string TypeName
        {
            get
            {
                return m_TypeName;
            }
            set
            {
                m_TypeName = value;
            }
        }
    }
}
