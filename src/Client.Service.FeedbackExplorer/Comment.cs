/*
 * The moderation status of a reader's comment, with the number the feedback server stores in a
 * comment's Status attribute, and the name the views show for it.
 */
namespace Client.Service.FeedbackExplorer
{
	/// <summary>
	/// The moderation status of a comment (its number is the server's Status attribute).
	/// </summary>
	public enum CommentStatus
	{
		/// <summary>
		/// Not yet moderated.
		/// </summary>
		Pending = 0,

		/// <summary>
		/// Shown to readers.
		/// </summary>
		Accepted = 1,

		/// <summary>
		/// To be looked at again.
		/// </summary>
		NeedsReview = 2,

		/// <summary>
		/// Kept but not shown to readers.
		/// </summary>
		Hidden = 3,

		/// <summary>
		/// Deleted from the server.
		/// </summary>
		Discarded = 4
	}

	/// <summary>
	/// A reader's comment.
	/// </summary>
	public class Comment
	{
		#region Methods

		/// <summary>
		/// The name shown for a status; "Unknown" for any other value.
		/// </summary>
		/// <param name="s">The status.</param>
		public static string GetStatusName(CommentStatus s)
		{
			switch (s)
			{
				case CommentStatus.Pending: return "Pending";
				case CommentStatus.Accepted: return "Accepted";
				case CommentStatus.NeedsReview: return "Needs Review";
				case CommentStatus.Hidden: return "Hidden";
				case CommentStatus.Discarded: return "Discarded";
				default: return "Unknown";
			}
		}

		#endregion Methods
	}
}
