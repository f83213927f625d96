/*
 * Selectable telegrams that are filtered by telegram id. GetCollection2 builds the filter's
 * expression tree around DriveIsValid and creates one TelegramDrive for each parent telegram that
 * has an output and passes that filter. A drive is valid only when its telegram has an id getter
 * and the id it returns is in the allowed list.
 */
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.ObjectFrame;
using System.Collections.Generic;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
	internal class TelegramDrive : Selectable
	{
        #region Ctors

		public TelegramDrive()
		{
		}

		private TelegramDrive(RawTelegram telegram)
			: base(telegram)
		{
		}

		#endregion

		#region Creation

		internal static Selectable Create(RawTelegram telegram, IBrowsingFilter curFilter)
		{
			if (telegram.Output == null)
			{
				return null;
			}
			TelegramDrive res = new TelegramDrive(telegram);
			return (curFilter == null || curFilter.MatchesFilter(res)) ? res : null;
		}

		#endregion

		#region Filtering

		internal override IBrowsableCollection GetCollection2(IBrowsable parent, IBrowsingFilter filter)
		{
			ExpressionTreeGenerator tree = new ExpressionTreeGenerator(DriveIsValid);
			// Without a filter no tree is built, and every telegram with an output is kept.
			IBrowsingFilter telegramFilter = (filter == null) ? null : filter.GetExpressionTree(tree) as IBrowsingFilter;
			return GetSelectables(parent, Create, telegramFilter);
		}

		internal virtual bool IsValid(IList<int> allowedIds)
		{
			if (Telegram.IdGetter == null)
				return false;
			// Example: with NormModule.GetTelegramId as the getter, an id of 750 passes only if
			// 750 is allowed, and -1 passes only if -1 is listed.
			int telegramId = Telegram.IdGetter(Telegram.IdCoreObject);
			return allowedIds.Contains(telegramId);
		}

		protected static bool DriveIsValid(IBrowsable browsable, IList<int> allowedIds)
		{
			TelegramDrive drive = browsable as TelegramDrive;
			if (drive == null)
				return false;
			return drive.IsValid(allowedIds);
		}

        #endregion
	}
}
