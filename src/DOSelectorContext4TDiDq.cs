/*
 * Holds the provider's allowed telegram ids and a numeric DI/DQ filter, and returns both as a
 * string dictionary keyed by fully qualified filter names.
 */
using System.Collections.Specialized;
using System.Text;

using Siemens.Automation.FrameApplication;

namespace Siemens.Welrator.Tech.Base.DOSelector
        
{
    class DOSelectorContext4TDiDq : DOSelectorContextBase
    {
        private int[] m_AllowedTelegramIds;
        private uint m_FilterValue;

        public DOSelectorContext4TDiDq(IDOSelectorDataProvider provider, uint filterValue, string scope)
            : base(provider, scope)
        {
            // The array is read from the provider once, at construction. NamedFilterValues
            // enumerates it on every read, so it is expected to be non-null.
            m_AllowedTelegramIds = provider.AllowedTelegramIds;
            m_FilterValue = filterValue;
        }

        //Provides python with the list of allowed telegrams
        public override StringDictionary NamedFilterValues
        {
            get
            {
                // A new dictionary is built on every get rather than cached.
                var filters = new StringDictionary();

                var strBuilder = new StringBuilder("");
                // The separator starts empty and becomes a comma after the first id. Ids {1, 3, 5}
                // give "1,3,5", and an empty array gives an empty string.
                string commaStr = "";
                foreach (var id in m_AllowedTelegramIds)
                {
                    strBuilder.Append(commaStr);
                    strBuilder.Append(id);
                    commaStr = ",";
                }

                filters.Add("Siemens.Welrator.Tech.Base.DOSelector.DriveTelegram.TelegramFilter", strBuilder.ToString());
                // The filter value is written in decimal; for example, 12 becomes "12".
                filters.Add("Siemens.Welrator.Tech.Base.DOSelector.DriveTelegram.DiDqFilter", m_FilterValue.ToString());

                return filters;
            }
        }
    }
}
