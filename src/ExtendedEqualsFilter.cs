/*
 * An equality filter that, for two special attributes, the telegram id and the DiDq id, replaces
 * plain attribute comparison with a call to the validator delegate and a list of allowed integer
 * ids parsed from the filter value. Every other attribute falls back to the base EqualsFilter
 * comparison.
 */
using System;
using System.Collections.Generic;

using Siemens.Automation.Basics.Browsing;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class ExtendedEqualsFilter : EqualsFilter
    {
        private ExpressionTreeGenerator.TelegramIdIsValid m_Validator;

        private IList<int> m_AllowedIds = new List<int>();

        private String m_AttributeName;

        internal ExtendedEqualsFilter(String attributeName, Object value, Boolean ignoreCase,ExpressionTreeGenerator.TelegramIdIsValid validator)
            : base(attributeName, value, ignoreCase)
        {
            this.m_AttributeName = attributeName;

            this.m_Validator = validator;
            // The value is read as a comma-separated id list. For example, "1, 20,x" gives 1 and
            // 20: each piece is parsed, surrounding spaces are allowed, and unparsable pieces such
            // as "x" are skipped. A null or empty value leaves the list empty.
            if ("Siemens.Welrator.Tech.Base.DOSelector.Browsing.Extension.TelegramId" == m_AttributeName)
            {
                String allowed = value as String;
                if (String.IsNullOrEmpty(allowed))
                {
                    return;
                }
                allowed = allowed.Trim();
                foreach (String id in allowed.Split(','))
                {
                    int idCandidat;
                    if (Int32.TryParse(id, out idCandidat))
                    {
                        this.m_AllowedIds.Add(idCandidat);
                    }
                }
            }
            if ("Siemens.Welrator.Tech.Base.DOSelector.Browsing.Extension.DiDqId" == m_AttributeName)
            {
                // A single id is expected here. Convert.ToInt32 of a null string yields 0, and
                // non-numeric text throws FormatException.
                this.m_AllowedIds.Add(Convert.ToInt32(value as String));
            }
        }


        protected override bool MatchesFilter(IBrowsable browsable)
        {
            bool result = false;

            // Both special attributes call the same validator with the ids collected in the
            // constructor.
            if ("Siemens.Welrator.Tech.Base.DOSelector.Browsing.Extension.TelegramId" == m_AttributeName)
            {
                result = m_Validator(browsable, m_AllowedIds);
            }
            else if ("Siemens.Welrator.Tech.Base.DOSelector.Browsing.Extension.DiDqId" == m_AttributeName)
            {
                result = m_Validator(browsable, m_AllowedIds);
            }
            else
            {
                result = base.MatchesFilter(browsable);
            }

            return result;
        }
    }

}
