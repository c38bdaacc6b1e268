/*
 * The background workers that change the feedback service's records: the synonyms upload, the
 * resets of topic views, topic ratings, CSH call counts and search counts, comment status changes
 * (Discarded deletes the comments) and the deletion of a topic's ratings. Each posts one
 * ServiceRequest in OnDoWork with its list as an XML body; a failure throws so that it reaches the
 * caller as the completed event's Error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace Client.Service.FeedbackExplorer
{
	#region Synonyms

	/// <summary>
	/// Uploads the project's synonyms document (SetSynonyms).
	/// </summary>
	public class SetTargetSynonymFileCustomBackgroundWorker : ServiceUpdateWorker
	{
		/// <summary>
		/// Create a worker that uploads doc as the project's synonyms.
		/// </summary>
		public SetTargetSynonymFileCustomBackgroundWorker(ExecContext context, IUrl serviceUrl, string key, XmlDocument doc)
			: base(context, new ServiceRequest(serviceUrl, "SetSynonyms", doc, "key", key))
		{
		}
	}

	#endregion Synonyms


	#region Resets

	/// <summary>
	/// Resets the call counts of CSH ids (ResetCshCallCounts).
	/// </summary>
	public class ResetCshCallCountsCustomBackgroundWorker : ServiceUpdateWorker
	{
		/// <summary>
		/// Create a worker that resets the calls of the given CSH ids.
		/// </summary>
		public ResetCshCallCountsCustomBackgroundWorker(ExecContext context, IUrl serviceUrl, string key, List<string> cshIds)
			: base(context, new ServiceRequest(serviceUrl, "ResetCshCallCounts", ServiceRequest.ListBody(cshIds, null), "key", key))
		{
		}
	}

	/// <summary>
	/// Sets the search counts of queries (ResetSearchCounts).
	/// </summary>
	public class ResetSearchCountsCustomBackgroundWorker : ServiceUpdateWorker
	{
		/// <summary>
		/// Create a worker that makes the count of queries[i] values[i].
		/// </summary>
		public ResetSearchCountsCustomBackgroundWorker(ExecContext context, IUrl serviceUrl, string key, List<string> queries, List<int> values)
			: base(context, new ServiceRequest(serviceUrl, "ResetSearchCounts", ServiceRequest.ListBody(queries, values), "key", key))
		{
		}
	}

	/// <summary>
	/// Resets the views of topics (ResetTopicViews).
	/// </summary>
	public class ResetTopicViewsCustomBackgroundWorker : ServiceUpdateWorker
	{
		/// <summary>
		/// Create a worker that resets the views of the topics at the given paths.
		/// </summary>
		public ResetTopicViewsCustomBackgroundWorker(ExecContext context, IUrl serviceUrl, string key, List<string> paths)
			: base(context, new ServiceRequest(serviceUrl, "ResetTopicViews", ServiceRequest.ListBody(paths, null), "key", key))
		{
		}
	}

	/// <summary>
	/// Resets the ratings of topics (ResetTopicRatings).
	/// </summary>
	public class ResetTopicRatingsCustomBackgroundWorker : ServiceUpdateWorker
	{
		/// <summary>
		/// Create a worker that resets the ratings of the topics at the given paths.
		/// </summary>
		public ResetTopicRatingsCustomBackgroundWorker(ExecContext context, IUrl serviceUrl, string key, List<string> paths)
			: base(context, new ServiceRequest(serviceUrl, "ResetTopicRatings", ServiceRequest.ListBody(paths, null), "key", key))
		{
		}
	}

	#endregion Resets


	#region Moderation

	/// <summary>
	/// Sets the status of comments; Discarded deletes them (SetCommentStatus).
	/// </summary>
	public class SetCommentStatusCustomBackgroundWorker : ServiceUpdateWorker
	{
		/// <summary>
		/// Create a worker that gives the comments with the given ids the status.
		/// </summary>
		public SetCommentStatusCustomBackgroundWorker(ExecContext context, IUrl serviceUrl, string key, List<string> commentIds, CommentStatus status)
			: base(context, new ServiceRequest(serviceUrl, "SetCommentStatus", ServiceRequest.ListBody(commentIds, null), "key", key, "status", status))
		{
		}
	}

	/// <summary>
	/// Deletes ratings of one topic (DeleteTopicRatings).
	/// </summary>
	public class DeleteTopicRatingsCustomBackgroundWorker : ServiceUpdateWorker
	{
		/// <summary>
		/// Create a worker that deletes the ratings of the topic (its encoded topic id) whose value
		/// is one of ratings and whose date lies in the range (a null end is open).
		/// </summary>
		public DeleteTopicRatingsCustomBackgroundWorker(ExecContext context, IUrl serviceUrl, string key, string topic, List<int> ratings, DateTime? from, DateTime? to)
			: base(context, new ServiceRequest(serviceUrl, "DeleteTopicRatings", ServiceRequest.ListBody(ratings, null), "key", key, "topic", topic, "from", from, "to", to))
		{
		}
	}

	#endregion Moderation
}
