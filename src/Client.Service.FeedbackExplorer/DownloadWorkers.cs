/*
 * The background workers that read from the feedback service: topics, comments, CSH calls,
 * searches, operating system and browser statistics, a topic's ratings and average rating, and
 * the synonyms document. Each sends one ServiceRequest in OnDoWork; the XML reply becomes its
 * Document, and a failure throws so that it reaches the caller as the completed event's Error.
 * Dates and the status filter are optional: a null one is not sent.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace Client.Service.FeedbackExplorer
{
	#region Project statistics

	/// <summary>
	/// Downloads the viewed topics with their view, comment and rating counts (GetTopics).
	/// </summary>
	public class GetTopicsCustomBackgroundWorker : ServiceDocumentWorker
	{
		/// <summary>
		/// Create a worker for the project's topics within the date range.
		/// </summary>
		public GetTopicsCustomBackgroundWorker(ExecContext context, IUrl serviceUrl, string key, DateTime? from, DateTime? to)
			: base(context, new ServiceRequest(serviceUrl, "GetTopics", null, "key", key, "from", from, "to", to))
		{
		}
	}

	/// <summary>
	/// Downloads the comments of the project or of one topic (GetComments).
	/// </summary>
	public class GetCommentsCustomBackgroundWorker : ServiceDocumentWorker
	{
		/// <summary>
		/// Create a worker for the project's comments with the status (null: all) and date range.
		/// </summary>
		public GetCommentsCustomBackgroundWorker(ExecContext context, IUrl serviceUrl, string key, CommentStatus? filter, DateTime? from, DateTime? to)
			: this(context, serviceUrl, key, null, filter, from, to)
		{
		}

		/// <summary>
		/// Create a worker for one topic's comments; topic is the encoded topic id.
		/// </summary>
		public GetCommentsCustomBackgroundWorker(ExecContext context, IUrl serviceUrl, string key, string topic, CommentStatus? filter, DateTime? from, DateTime? to)
			: base(context, new ServiceRequest(serviceUrl, "GetComments", null, "key", key, "topic", topic, "status", filter, "from", from, "to", to))
		{
		}
	}

	/// <summary>
	/// Downloads the context-sensitive help calls with their counts (GetCshCalls).
	/// </summary>
	public class GetCshCallsCustomBackgroundWorker : ServiceDocumentWorker
	{
		/// <summary>
		/// Create a worker for the project's CSH calls within the date range.
		/// </summary>
		public GetCshCallsCustomBackgroundWorker(ExecContext context, IUrl serviceUrl, string key, DateTime? from, DateTime? to)
			: base(context, new ServiceRequest(serviceUrl, "GetCshCalls", null, "key", key, "from", from, "to", to))
		{
		}
	}

	/// <summary>
	/// Downloads the search queries that returned the given number of results, with how often
	/// each was searched (GetSearchQueries).
	/// </summary>
	public class GetSearchQueriesCustomBackgroundWorker : ServiceDocumentWorker
	{
		/// <summary>
		/// Create a worker for the searches with resultCount results within the date range.
		/// </summary>
		public GetSearchQueriesCustomBackgroundWorker(ExecContext context, IUrl serviceUrl, string key, int resultCount, DateTime? from, DateTime? to)
			: base(context, new ServiceRequest(serviceUrl, "GetSearchQueries", null, "key", key, "resultCount", resultCount, "from", from, "to", to))
		{
		}
	}

	/// <summary>
	/// Downloads the views per operating system with their share (GetOSStatistics).
	/// </summary>
	public class GetOSStatisticsCustomBackgroundWorker : ServiceDocumentWorker
	{
		/// <summary>
		/// Create a worker for the operating systems within the date range.
		/// </summary>
		public GetOSStatisticsCustomBackgroundWorker(ExecContext context, IUrl serviceUrl, string key, DateTime? from, DateTime? to)
			: base(context, new ServiceRequest(serviceUrl, "GetOSStatistics", null, "key", key, "from", from, "to", to))
		{
		}
	}

	/// <summary>
	/// Downloads the views per browser with their share (GetBrowserStatistics).
	/// </summary>
	public class GetBrowserStatisticsCustomBackgroundWorker : ServiceDocumentWorker
	{
		/// <summary>
		/// Create a worker for the browsers within the date range.
		/// </summary>
		public GetBrowserStatisticsCustomBackgroundWorker(ExecContext context, IUrl serviceUrl, string key, DateTime? from, DateTime? to)
			: base(context, new ServiceRequest(serviceUrl, "GetBrowserStatistics", null, "key", key, "from", from, "to", to))
		{
		}
	}

	#endregion Project statistics


	#region Topic ratings

	/// <summary>
	/// Downloads one topic's ratings (GetTopicRatings): grouped by value with their count from
	/// server version 3, single records below.
	/// </summary>
	public class GetTopicRatingsCustomBackgroundWorker : ServiceDocumentWorker
	{
		/// <summary>
		/// Create a worker for a topic's ratings within the date range; topic is the encoded topic
		/// id, from which the server reads the project key.
		/// </summary>
		public GetTopicRatingsCustomBackgroundWorker(ExecContext context, IUrl serviceUrl, string topic, DateTime? from, DateTime? to)
			: base(context, new ServiceRequest(serviceUrl, "GetTopicRatings", null, "topic", topic, "from", from, "to", to))
		{
		}
	}

	/// <summary>
	/// Asks for one topic's average rating (GetRating).
	/// </summary>
	public class GetRatingCustomBackgroundWorker : CustomBackgroundWorker
	{
		/// <summary>
		/// The request this worker sends.
		/// </summary>
		private readonly ServiceRequest mRequest;

		/// <summary>
		/// Create a worker for a topic's average rating; topic is the encoded topic id.
		/// </summary>
		public GetRatingCustomBackgroundWorker(ExecContext context, IUrl serviceUrl, string topic)
			: base(context)
		{
			mRequest = new ServiceRequest(serviceUrl, "GetRating", null, "topic", topic);
			Rating = -1;
		}

		/// <summary>
		/// Gets the average rating (0 to 100), -1 when the topic has none.
		/// </summary>
		public double Rating { get; private set; }

		/// <summary>
		/// Sends the request and reads the Rating attribute of the reply.
		/// </summary>
		protected override void OnDoWork(DoWorkEventArgs e)
		{
			XmlDocument reply = mRequest.Send();
			string rating = reply == null ? "" : reply.DocumentElement.GetAttribute("Rating");
			Rating = rating.Length == 0 ? -1 : double.Parse(rating, CultureInfo.InvariantCulture);
		}
	}

	#endregion Topic ratings


	#region Synonyms

	/// <summary>
	/// Downloads the synonyms document of an output (GetSynonyms).
	/// </summary>
	public class GetTargetSynonymFileCustomBackgroundWorker : CustomBackgroundWorker
	{
		/// <summary>
		/// The request this worker sends.
		/// </summary>
		private readonly ServiceRequest mRequest;

		/// <summary>
		/// Create a worker for the synonyms of the output changed after since
		/// (DateTime.MinValue: any); encodedOutputId is the encoded output id.
		/// </summary>
		public GetTargetSynonymFileCustomBackgroundWorker(ExecContext context, IUrl serviceUrl, string encodedOutputId, DateTime since)
			: base(context)
		{
			mRequest = new ServiceRequest(serviceUrl, "GetSynonyms", null, "output", encodedOutputId, "since", since);
		}

		/// <summary>
		/// Gets the synonyms document, null when the server has none.
		/// </summary>
		public XmlDocument Document { get; private set; }

		/// <summary>
		/// Sends the request.
		/// </summary>
		protected override void OnDoWork(DoWorkEventArgs e)
		{
			Document = mRequest.Send();
		}
	}

	#endregion Synonyms
}
