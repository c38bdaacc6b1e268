/*
 * The program's own commands: the date filter, the chart commands, comment moderation, the resets
 * and the live topic. List commands offer entries that their handlers fill in the update pass.
 * Also the status list offered by the set-status command, and the anchor of the program's
 * embedded resources.
 */
using System;
using TELTATRO.AppKit;
using Client.Service.FeedbackExplorer;

namespace TELTATRO.FeedbackExplorerMdiEditorApi
{
	/// <summary>
	/// Anchors the program's embedded resources.
	/// </summary>
	public class Resources
	{
	}

	#region Date filter and charting

	/// <summary>
	/// Holds only a caption and a description passed to the Command base, like most commands in
	/// this file.
	/// </summary>
	public class EditDateFilterCommand : Command
	{
		public EditDateFilterCommand() : base("Date Filter", "Set the date range of the data") { }
	}

	public class MiscSelectChartingColumnCommand : Command
	{
		public MiscSelectChartingColumnCommand() : base("Chart Column", "Choose the charted column") { }
	}

	public class MiscSetChartTypeCommand : Command
	{
		public MiscSetChartTypeCommand() : base("Chart Type", "Set the chart type") { }

		/// <summary>
		/// Returning true marks this as a list command, unlike MiscSelectChartingColumnCommand
		/// above.
		/// </summary>
		public override bool IsList
		{
			get { return true; }
		}
	}

	/// <summary>
	/// Besides being a list command, this one supplies its own entries and their captions through
	/// the static helpers below.
	/// </summary>
	public class MiscSetChartDataFilterCommand : Command
	{
		/// <summary>
		/// Which rows are charted.
		/// </summary>
		public enum ChartDataFilterType
		{
			Full,
			/// <summary>
			/// Shown to the user as "Selected Rows", not by its name.
			/// </summary>
			VisibleRows,
			Top10,
			Top25,
			Top50,
			TopCustom,

			/// <summary>
			/// Every row, the same as Full.
			/// </summary>
			AllRows = Full
		}

		public MiscSetChartDataFilterCommand() : base("Chart Data", "Set which rows are charted") { }

		public override bool IsList
		{
			get { return true; }
		}

		/// <summary>
		/// Full and its alias AllRows share the value 0 and neither has a case, so both fall to the
		/// default and read "All Rows". Any number outside the enum, e.g. (ChartDataFilterType)9,
		/// also reads "All Rows".
		/// </summary>
		public static string GetUIForFilterType(ChartDataFilterType t)
		{
			switch (t)
			{
				case ChartDataFilterType.VisibleRows: return "Selected Rows";
				case ChartDataFilterType.Top10: return "Top 10";
				case ChartDataFilterType.Top25: return "Top 25";
				case ChartDataFilterType.Top50: return "Top 50";
				case ChartDataFilterType.TopCustom: return "Custom...";
				default: return "All Rows";
			}
		}

		/// <summary>
		/// The fixed array sets the order of the entries and names Full only once, so the list has
		/// six entries, the first captioned "All Rows".
		/// </summary>
		public static DialogItemList GetFilterDialogItems()
		{
			DialogItemList items = new DialogItemList();
			foreach (ChartDataFilterType t in new ChartDataFilterType[] { ChartDataFilterType.Full, ChartDataFilterType.VisibleRows, ChartDataFilterType.Top10, ChartDataFilterType.Top25, ChartDataFilterType.Top50, ChartDataFilterType.TopCustom })
				items.Add(t, GetUIForFilterType(t));
			return items;
		}
	}

	#endregion

	#region Comments

	public class EditCommentDiscardCommand : Command
	{
		/// <summary>
		/// Kept apart from the status list, although that list also offers Discarded among its
		/// entries (see GetStatusDialogItems).
		/// </summary>
		public EditCommentDiscardCommand() : base("Discard", "Permanently discard the selected comments") { }
	}

	public class EditCommentStatusCommand : Command
	{
		public EditCommentStatusCommand() : base("Status", "Set the status of the selected comments") { }

		public override bool IsList
		{
			get { return true; }
		}
	}

	public class EditCommentAcceptCommand : Command
	{
		public EditCommentAcceptCommand() : base("Accept", "Accept the selected comments") { }
	}

	public class EditCommentNeedsReviewCommand : Command
	{
		public EditCommentNeedsReviewCommand() : base("Needs Review", "Mark the selected comments as needing review") { }
	}

	public class EditCommentHideCommand : Command
	{
		public EditCommentHideCommand() : base("Hide", "Hide the selected comments") { }
	}

	public class EditFilterCommentStatusCommand : Command
	{
		public EditFilterCommentStatusCommand() : base("Status Filter", "Show only the comments with this status") { }

		public override bool IsList
		{
			get { return true; }
		}
	}

	/// <summary>
	/// The statuses a comment can be set to.
	/// </summary>
	public static class CommentStatusDialogItems
	{
		/// <summary>
		/// Enum.GetValues yields every CommentStatus in ascending order, so the list runs Pending,
		/// Accepted, Needs Review, Hidden, Discarded. A status added to the enum appears here too,
		/// shown as "Unknown" until GetStatusName has a case for it.
		/// </summary>
		public static DialogItemList GetStatusDialogItems()
		{
			DialogItemList items = new DialogItemList();
			foreach (CommentStatus s in Enum.GetValues(typeof(CommentStatus)))
				items.Add(s, Comment.GetStatusName(s));
			return items;
		}
	}

	#endregion

	#region Resets, ratings and topics

	public class EditDeleteTopicRatingsCommand : Command
	{
		public EditDeleteTopicRatingsCommand() : base("Delete Ratings", "Permanently delete the selected ratings") { }
	}

	public class EditResetCshCallCountsCommand : Command
	{
		public EditResetCshCallCountsCommand() : base("Reset Call Counts", "Reset the call counts of the selected CSH IDs") { }
	}

	public class EditResetSearchCountsCommand : Command
	{
		public EditResetSearchCountsCommand() : base("Reset Search Counts", "Reset the counts of the selected searches") { }
	}

	public class EditResetTopicViewsCommand : Command
	{
		public EditResetTopicViewsCommand() : base("Reset Views", "Reset the views of the selected topics") { }
	}

	public class EditResetTopicRatingsCommand : Command
	{
		public EditResetTopicRatingsCommand() : base("Reset Ratings", "Reset the ratings of the selected topics") { }
	}

	public class FileOpenLiveTopicCommand : Command
	{
		public FileOpenLiveTopicCommand() : base("Open Live Topic", "Open the topic on the live web site") { }
	}

	/// <summary>
	/// Opens one of the feedback views in the main window.
	/// </summary>
	public class ViewFeedbackCommand : Command
	{
		/// <summary>
		/// The description is built from the caption, e.g. a caption of "Comments" gives "Show
		/// Comments".
		/// </summary>
		public ViewFeedbackCommand(string caption, Type editorType) : base(caption, "Show " + caption)
		{
			EditorType = editorType;
		}

		/// <summary>
		/// Set only by the constructor, so a command keeps the view type it was made with.
		/// </summary>
		public Type EditorType { get; private set; }
	}

	#endregion
}
