/*
 * The date filter presets, and the list that offers them in the date filter dialog. Each preset
 * is turned into a concrete range of whole days, from the first moment of its first day to the
 * last moment of its last day, counted from today whenever it is asked for.
 */
using System;
using TELTATRO.AppKit;

namespace TELTATRO.FeedbackExplorerGridViewEditorKit
{
	/// <summary>
	/// A named date range; Custom means the saved from and to dates.
	/// </summary>
	public enum DateFilterPreset
	{
		Custom,
		Today,
		Yesterday,
		Last7Days,
		Last30Days,
		ThisMonth,
		LastMonth,
		ThisYear,
		LastYear
	}

	/// <summary>
	/// The date filter presets as dialog items.
	/// </summary>
	public class DateFilterDialogItemList : DialogItemList
	{
		#region Constructors

		/// <summary>
		/// Create an instance of this class.
		/// </summary>
		/// <param name="includeCustom">True to offer Custom as well.</param>
		/// <param name="includeLastYear">True to offer Last Year as well.</param>
		public DateFilterDialogItemList(bool includeCustom, bool includeLastYear)
		{
			foreach (DateFilterPreset p in Enum.GetValues(typeof(DateFilterPreset)))
			{
				if ((p == DateFilterPreset.Custom && !includeCustom) || (p == DateFilterPreset.LastYear && !includeLastYear))
					continue;
				Add(p, GetUIFromPreset(p));
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets the text shown for a preset.
		/// </summary>
		public static string GetUIFromPreset(DateFilterPreset p)
		{
			switch (p)
			{
				case DateFilterPreset.Today: return S.Get(125, "Today");
				case DateFilterPreset.Yesterday: return S.Get(126, "Yesterday");
				case DateFilterPreset.Last7Days: return S.Get(127, "Last 7 Days");
				case DateFilterPreset.Last30Days: return S.Get(128, "Last 30 Days");
				case DateFilterPreset.ThisMonth: return S.Get(129, "This Month");
				case DateFilterPreset.LastMonth: return S.Get(130, "Last Month");
				case DateFilterPreset.ThisYear: return S.Get(131, "This Year");
				case DateFilterPreset.LastYear: return S.Get(132, "Last Year");
				default: return S.Get(133, "Custom");
			}
		}

		/// <summary>
		/// Turns a preset into its range; Custom gives no range.
		/// </summary>
		public static void GetDateTimeRangeFromPreset(DateFilterPreset p, out DateTime? from, out DateTime? to)
		{
			DateTime today = DateTime.Today;
			DateTime first;
			DateTime last = today;
			switch (p)
			{
				case DateFilterPreset.Today: first = today; break;
				case DateFilterPreset.Yesterday: first = last = today.AddDays(-1); break;
				case DateFilterPreset.Last7Days: first = today.AddDays(-6); break;
				case DateFilterPreset.Last30Days: first = today.AddDays(-29); break;
				case DateFilterPreset.ThisMonth: first = new DateTime(today.Year, today.Month, 1); break;
				case DateFilterPreset.LastMonth:
					first = new DateTime(today.Year, today.Month, 1).AddMonths(-1);
					last = first.AddMonths(1).AddDays(-1);
					break;
				case DateFilterPreset.ThisYear: first = new DateTime(today.Year, 1, 1); break;
				case DateFilterPreset.LastYear:
					first = new DateTime(today.Year - 1, 1, 1);
					last = new DateTime(today.Year - 1, 12, 31);
					break;
				default:
					from = to = null;
					return;
			}
			from = first;
			to = last.AddDays(1).AddTicks(-1);
		}

		/// <summary>
		/// Gets the first moment of a preset's range.
		/// </summary>
		public static DateTime? GetFromFromPreset(DateFilterPreset p)
		{
			DateTime? from, to;
			GetDateTimeRangeFromPreset(p, out from, out to);
			return from;
		}

		/// <summary>
		/// Gets the last moment of a preset's range.
		/// </summary>
		public static DateTime? GetToFromPreset(DateFilterPreset p)
		{
			DateTime? from, to;
			GetDateTimeRangeFromPreset(p, out from, out to);
			return to;
		}

		#endregion
	}
}
