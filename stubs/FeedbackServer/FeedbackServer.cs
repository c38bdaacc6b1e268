/*
 * Stand-in for the feedback server, which cannot be had here. It reads raw feedback records (topic
 * views, comments, ratings, CSH calls, searches, the synonyms document) of one project key from an
 * XML data file into memory and answers the service client's requests over HTTP, computing every
 * reply from those records. Resets, comment status changes, rating deletions and synonym uploads
 * change the records in memory only; the data file is never written. The version given on the
 * command line makes it answer as an older server would.
 *
 * Run: mono FeedbackServer.exe <port> <dataFile> [version]   (version defaults to 3)
 *
 * Protocol: <service address>/<Operation>?<url-encoded parameters>, dates as ISO 8601, replies XML.
 * Lists go in a POST body <Items><Item>text</Item>...</Items> (ResetSearchCounts: <Item Value="n">).
 * A wrong key, topic id or output id gets 403, a bad request 400, an unknown operation 404.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace FeedbackServerStandIn
{
	/// <summary>
	/// An in-memory feedback server on HttpListener.
	/// </summary>
	public class FeedbackServer
	{
		#region Records

		class View { public string Path, OS, Browser; public DateTime Date; }
		class Comment { public string ID, ParentID, Path, User, Subject, Body; public DateTime Date; public int Status; }
		class Rating { public int ID, Value; public string Path, Comment; public DateTime Date; }
		class CshCall { public string ID, Path; public DateTime Date; }
		class Search { public string Query; public int Results; public DateTime Date; }

		/// <summary>
		/// A request that ends with an HTTP error status.
		/// </summary>
		class Refused : Exception
		{
			public readonly int Status;
			public Refused(int status, string message) : base(message) { Status = status; }
		}

		#endregion Records


		#region Fields

		private readonly int mVersion;
		private readonly string mKey;
		private readonly List<View> mViews = new List<View>();
		private readonly List<Comment> mComments = new List<Comment>();
		private readonly List<Rating> mRatings = new List<Rating>();
		private readonly List<CshCall> mCshCalls = new List<CshCall>();
		private readonly List<Search> mSearches = new List<Search>();
		private XElement mSynonyms;
		private DateTime mSynonymsModified;
		private readonly object mLock = new object();
		private HttpListener mListener;
		private Thread mThread;
		private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		#endregion Fields


		#region Constructors

		/// <summary>
		/// Reads the records of the data file. A record with a Count attribute stands for that many
		/// records alike.
		/// </summary>
		public FeedbackServer(string dataFile, int version)
		{
			mVersion = version;
			XElement root = XDocument.Load(dataFile).Root;
			mKey = (string)root.Attribute("Key");
			foreach (XElement e in root.Elements())
			{
				int count = (int?)e.Attribute("Count") ?? 1;
				DateTime date = ParseDate((string)e.Attribute("Date")) ?? DateTime.Now;
				string path = (string)e.Attribute("Path");
				for (int i = 0; i < count; i++)
				{
					switch (e.Name.LocalName)
					{
						case "View": mViews.Add(new View { Path = path, Date = date, OS = (string)e.Attribute("OS"), Browser = (string)e.Attribute("Browser") }); break;
						case "Comment": mComments.Add(new Comment { ID = (string)e.Attribute("ID"), ParentID = (string)e.Attribute("ParentID") ?? "", Path = path, User = (string)e.Attribute("User"), Subject = (string)e.Attribute("Subject"), Body = e.Value, Date = date, Status = (int?)e.Attribute("Status") ?? 0 }); break;
						case "Rating": mRatings.Add(new Rating { ID = (int)e.Attribute("ID"), Path = path, Value = (int)e.Attribute("Value"), Date = date, Comment = (string)e.Attribute("Comment") ?? "" }); break;
						case "CshCall": mCshCalls.Add(new CshCall { ID = (string)e.Attribute("ID"), Path = path, Date = date }); break;
						case "Search": mSearches.Add(new Search { Query = (string)e.Attribute("Query"), Results = (int?)e.Attribute("ResultCount") ?? 0, Date = date }); break;
						case "Synonyms": mSynonyms = new XElement(e); mSynonyms.SetAttributeValue("Date", null); mSynonymsModified = date; break;
					}
				}
			}
		}

		#endregion Constructors


		#region Methods

		/// <summary>
		/// Command line: port, data file, optional version (default 3).
		/// </summary>
		public static int Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.Error.WriteLine("usage: FeedbackServer.exe <port> <dataFile> [version]");
				return 2;
			}
			FeedbackServer server = new FeedbackServer(args[1], args.Length > 2 ? int.Parse(args[2], Inv) : 3);
			int port = int.Parse(args[0], Inv);
			server.Start(port);
			Console.WriteLine("Feedback server stand-in, version {0}, listening on http://localhost:{1}/ (key {2})", server.mVersion, port, server.mKey);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		/// <summary>
		/// Starts listening on http://127.0.0.1:port/ and http://localhost:port/.
		/// </summary>
		public void Start(int port)
		{
			mListener = new HttpListener();
			mListener.Prefixes.Add(string.Format(Inv, "http://127.0.0.1:{0}/", port));
			mListener.Prefixes.Add(string.Format(Inv, "http://localhost:{0}/", port));
			mListener.Start();
			mThread = new Thread(Listen) { IsBackground = true, Name = "FeedbackServer" };
			mThread.Start();
		}

		/// <summary>
		/// Stops listening.
		/// </summary>
		public void Stop()
		{
			if (mListener == null)
				return;
			mListener.Close();
			mThread.Join(5000);
			mListener = null;
		}

		private void Listen()
		{
			HttpListener listener = mListener;
			while (true)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }	// closed by Stop
				ThreadPool.QueueUserWorkItem(delegate { Answer(context); });
			}
		}

		/// <summary>
		/// Answers one request: the last segment of the path names the operation.
		/// </summary>
		private void Answer(HttpListenerContext context)
		{
			int status = 200;
			string contentType = "text/xml; charset=utf-8";
			string text;
			try
			{
				HttpListenerRequest request = context.Request;
				string[] segments = request.Url.AbsolutePath.Trim('/').Split('/');
				XElement body = null;
				if (request.HasEntityBody)
				{
					try { body = XDocument.Load(request.InputStream).Root; }
					catch (Exception ex) { throw new Refused(400, "The body is no XML: " + ex.Message); }
				}
				if (segments[0] == "live")
				{
					string page = Uri.UnescapeDataString(string.Join("/", segments.Skip(1)));
					contentType = "text/html; charset=utf-8";
					text = "<html><head><title>" + Esc(page) + "</title></head><body><h1>" + Esc(page) + "</h1><p>Live help topic.</p></body></html>";
				}
				else
				{
					XElement reply;
					lock (mLock)
						reply = Dispatch(segments[segments.Length - 1], request.QueryString, body);
					text = reply == null ? "" : reply.ToString(SaveOptions.DisableFormatting);
					if (reply == null)
						status = 204;
				}
			}
			catch (Refused ex) { status = ex.Status; text = new XElement("Error", new XAttribute("Message", ex.Message)).ToString(); }
			catch (Exception ex) { status = 500; text = new XElement("Error", new XAttribute("Message", ex.Message)).ToString(); }
			try
			{
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				context.Response.StatusCode = status;
				context.Response.ContentType = contentType;
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (Exception) { }	// the client went away
		}

		/// <summary>
		/// Computes the reply to one operation from the records (null: no content).
		/// </summary>
		private XElement Dispatch(string op, NameValueCollection q, XElement body)
		{
			// Versions 1 knows no resets or deletions; below 3 the status and date filters are
			// ignored (the topics list has its date filter from version 2).
			bool changes = mVersion >= 2;
			Func<DateTime, bool> inRange = Range(q, op == "GetTopics" ? 2 : 3);
			switch (op)
			{
				case "Version":
					return new XElement("FeedbackServer", new XAttribute("Version", mVersion));

				case "GetTopics":
				{
					CheckKey(q);
					var views = mViews.Where(v => inRange(v.Date)).ToList();
					var comments = mComments.Where(c => inRange(c.Date)).ToList();
					var ratings = mRatings.Where(r => inRange(r.Date)).ToList();
					var paths = views.Select(v => v.Path).Concat(comments.Select(c => c.Path)).Concat(ratings.Select(r => r.Path)).Distinct();
					return new XElement("Topics", paths.Select(p =>
					{
						var values = ratings.Where(r => r.Path == p).Select(r => r.Value).ToList();
						return new XElement("Topic", new XAttribute("Path", p),
							new XAttribute("ViewCount", views.Count(v => v.Path == p)),
							new XAttribute("CommentCount", comments.Count(c => c.Path == p)),
							new XAttribute("Rating", Num(values.Count == 0 ? 0 : values.Average())),
							new XAttribute("FeedbackCount", values.Count));
					}));
				}

				case "GetComments":
				{
					CheckKey(q);
					string path = q["topic"] == null ? null : TopicPath(q["topic"]);
					int? filter = mVersion >= 3 && !string.IsNullOrEmpty(q["status"]) ? Int(q["status"]) : (int?)null;
					return new XElement("Comments", mComments
						.Where(c => (path == null || c.Path == path) && (filter == null || c.Status == filter) && inRange(c.Date))
						.Select(c => new XElement("Comment", new XAttribute("CommentID", c.ID), new XAttribute("ParentID", c.ParentID),
							new XAttribute("TopicPath", c.Path), new XAttribute("User", c.User ?? ""), new XAttribute("Subject", c.Subject ?? ""),
							new XAttribute("Date", Date(c.Date)), new XAttribute("Status", c.Status), new XElement("Body", c.Body))));
				}

				case "GetTopicRatings":
				{
					string path = TopicPath(q["topic"]);
					var ratings = mRatings.Where(r => r.Path == path && inRange(r.Date));
					if (mVersion >= 3)
						return new XElement("TopicRatings", ratings.GroupBy(r => r.Value).OrderBy(g => g.Key).Select(g =>
							new XElement("Rating", new XAttribute("Rating", g.Key), new XAttribute("RatingCount", g.Count()))));
					return new XElement("TopicRatings", ratings.Select(r => new XElement("Rating", new XAttribute("ID", r.ID),
						new XAttribute("Rating", r.Value), new XAttribute("Date", Date(r.Date)), new XAttribute("Comment", r.Comment))));
				}

				case "GetRating":
				{
					string path = TopicPath(q["topic"]);
					var values = mRatings.Where(r => r.Path == path).Select(r => r.Value).ToList();
					return new XElement("TopicRating", new XAttribute("Rating", Num(values.Count == 0 ? -1 : values.Average())),
						new XAttribute("RatingCount", values.Count));
				}

				case "GetCshCalls":
					CheckKey(q);
					return new XElement("CshCalls", mCshCalls.Where(c => inRange(c.Date)).GroupBy(c => c.ID).Select(g =>
						new XElement("CshCall", new XAttribute("CSHID", g.Key), new XAttribute("Path", g.Last().Path), new XAttribute("CshCallCount", g.Count()))));

				case "GetSearchQueries":
				{
					CheckKey(q);
					int results = string.IsNullOrEmpty(q["resultCount"]) ? 0 : Int(q["resultCount"]);
					return new XElement("SearchQueries", mSearches.Where(s => s.Results == results && inRange(s.Date)).GroupBy(s => s.Query).Select(g =>
						new XElement("SearchQuery", new XAttribute("Query", g.Key), new XAttribute("SearchCount", g.Count()))));
				}

				case "GetOSStatistics":
					CheckKey(q);
					return Shares("OperatingSystems", "OperatingSystem", "OperatingSystem", mViews.Where(v => inRange(v.Date)).Select(v => v.OS));

				case "GetBrowserStatistics":
					CheckKey(q);
					return Shares("Browsers", "Browser", "BrowserID", mViews.Where(v => inRange(v.Date)).Select(v => v.Browser));

				case "GetSynonyms":
				{
					CheckOutput(q["output"]);
					DateTime since = ParseDate(q["since"]) ?? DateTime.MinValue;
					return mSynonyms != null && mSynonymsModified > since ? new XElement(mSynonyms) : null;
				}

				case "SetSynonyms":
					CheckKey(q);
					if (body == null)
						throw new Refused(400, "The synonyms document is missing.");
					mSynonyms = body;
					mSynonymsModified = DateTime.Now;
					return Changed(1);

				case "SetCommentStatus":
				{
					CheckKey(q);
					int status = Int(q["status"]);
					if (status < 0 || status > 4)
						throw new Refused(400, "Unknown comment status " + status + ".");
					HashSet<string> ids = Items(body);
					if (status == 4)
						return Changed(mComments.RemoveAll(c => ids.Contains(c.ID)));
					var chosen = mComments.Where(c => ids.Contains(c.ID)).ToList();
					chosen.ForEach(c => c.Status = status);
					return Changed(chosen.Count);
				}

				case "ResetTopicViews":
				{
					if (!changes) break;
					CheckKey(q);
					HashSet<string> paths = Items(body);
					return Changed(mViews.RemoveAll(v => paths.Contains(v.Path)));
				}

				case "ResetTopicRatings":
				{
					if (!changes) break;
					CheckKey(q);
					HashSet<string> paths = Items(body);
					return Changed(mRatings.RemoveAll(r => paths.Contains(r.Path)));
				}

				case "ResetCshCallCounts":
				{
					if (!changes) break;
					CheckKey(q);
					HashSet<string> ids = Items(body);
					return Changed(mCshCalls.RemoveAll(c => ids.Contains(c.ID)));
				}

				case "ResetSearchCounts":
				{
					if (!changes) break;
					CheckKey(q);
					// The count of each query becomes the value given: its newest records are kept.
					int removed = 0;
					foreach (XElement item in body == null ? Enumerable.Empty<XElement>() : body.Elements("Item"))
					{
						int keep = Math.Max(0, (int?)item.Attribute("Value") ?? 0);
						var drop = mSearches.Where(s => s.Query == item.Value).OrderByDescending(s => s.Date).Skip(keep).ToList();
						removed += mSearches.RemoveAll(drop.Contains);
					}
					return Changed(removed);
				}

				case "DeleteTopicRatings":
				{
					if (!changes) break;
					CheckKey(q);
					string path = TopicPath(q["topic"]);
					Func<DateTime, bool> dates = Range(q, 0);	// never deletes more than asked for
					HashSet<string> values = Items(body);
					return Changed(mRatings.RemoveAll(r => r.Path == path && values.Contains(r.Value.ToString(Inv)) && dates(r.Date)));
				}
			}
			throw new Refused(404, "Unknown operation: " + op);
		}

		/// <summary>
		/// Each value's view count and its share of all views, with one decimal.
		/// </summary>
		private static XElement Shares(string rootName, string name, string attribute, IEnumerable<string> values)
		{
			var all = values.Select(v => v ?? "Unknown").ToList();
			return new XElement(rootName, all.GroupBy(v => v).Select(g => new XElement(name, new XAttribute(attribute, g.Key),
				new XAttribute("ViewCount", g.Count()), new XAttribute("ViewPercentage", (100.0 * g.Count() / all.Count).ToString("0.0", Inv)))));
		}

		/// <summary>
		/// The inclusive date range of the request, either end open; every date when the server's
		/// version is below the one given.
		/// </summary>
		private Func<DateTime, bool> Range(NameValueCollection q, int sinceVersion)
		{
			if (mVersion < sinceVersion)
				return d => true;
			DateTime? from = ParseDate(q["from"]), to = ParseDate(q["to"]);
			return d => (from == null || d >= from.Value) && (to == null || d <= to.Value);
		}

		private void CheckKey(NameValueCollection q)
		{
			if (q["key"] != mKey)
				throw new Refused(403, "Wrong project key.");
		}

		/// <summary>
		/// The topic path of an encoded topic id: base64 of the key, a line break and the path.
		/// </summary>
		private string TopicPath(string id)
		{
			string text = Decode(id);
			int nl = text == null ? -1 : text.IndexOf('\n');
			if (nl < 0 || text.Substring(0, nl) != mKey)
				throw new Refused(403, "Wrong topic id.");
			return text.Substring(nl + 1);
		}

		private void CheckOutput(string id)
		{
			if (Decode(id) != mKey)
				throw new Refused(403, "Wrong output id.");
		}

		private static string Decode(string id)
		{
			try { return Encoding.UTF8.GetString(Convert.FromBase64String(id.Replace(' ', '+'))); }
			catch (Exception) { return null; }
		}

		private static HashSet<string> Items(XElement body)
		{
			if (body == null)
				throw new Refused(400, "The list of items is missing.");
			return new HashSet<string>(body.Elements("Item").Select(i => i.Value));
		}

		private static XElement Changed(int count)
		{
			return new XElement("Result", new XAttribute("Changed", count));
		}

		private static int Int(string s)
		{
			int value;
			if (!int.TryParse(s, NumberStyles.Integer, Inv, out value))
				throw new Refused(400, "Not a number: " + s);
			return value;
		}

		/// <summary>
		/// Parses an ISO 8601 date; one with a zone is taken as local time.
		/// </summary>
		private static DateTime? ParseDate(string s)
		{
			if (string.IsNullOrEmpty(s))
				return null;
			DateTime d;
			if (!DateTime.TryParse(s, Inv, DateTimeStyles.RoundtripKind, out d))
				throw new Refused(400, "Not a date: " + s);
			return DateTime.SpecifyKind(d.Kind == DateTimeKind.Utc ? d.ToLocalTime() : d, DateTimeKind.Unspecified);
		}

		private static string Date(DateTime d) { return d.ToString("s", Inv); }

		private static string Num(double d) { return Math.Round(d, 2).ToString(Inv); }

		private static string Esc(string s) { return System.Security.SecurityElement.Escape(s); }

		#endregion Methods
	}
}
