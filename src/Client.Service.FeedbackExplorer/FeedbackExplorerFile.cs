/*
 * A feedback project file (.fbconf): the plainest XML naming the feedback service's plain and
 * secure addresses, the project key and the live web site, e.g.
 *   <FeedbackExplorerProject>
 *     <ServiceUrl>http://localhost:8090/</ServiceUrl>
 *     <ServiceUrlSecure>http://localhost:8090/</ServiceUrlSecure>
 *     <LiveHelpKey>...</LiveHelpKey>
 *     <LiveWebSite>http://localhost:8090/live</LiveWebSite>
 *   </FeedbackExplorerProject>
 * It also holds the project and topic the views currently show, and asks the service once for
 * its version.
 */
using System;
using System.Xml;
using TELTATRO.CoreKit;

namespace Client.Service.FeedbackExplorer
{
	/// <summary>
	/// A feedback project file.
	/// </summary>
	public class FeedbackExplorerFile
	{
		#region Fields

		/// <summary>
		/// The loaded project XML.
		/// </summary>
		private XmlDocument mDocument;

		/// <summary>
		/// The version the server reported, once it has been asked.
		/// </summary>
		private int? mServerVersion;

		/// <summary>
		/// When the server was last asked in vain.
		/// </summary>
		private DateTime mLastFailure = DateTime.MinValue;

		#endregion Fields


		#region Constructors

		/// <summary>
		/// Create an empty project; Load fills it.
		/// </summary>
		public FeedbackExplorerFile()
		{
		}

		#endregion Constructors


		#region Properties

		/// <summary>
		/// Gets or sets the project the views show.
		/// </summary>
		public static FeedbackExplorerFile CurrentFile { get; set; }

		/// <summary>
		/// Gets or sets the encoded id of the topic the views show.
		/// </summary>
		public static string CurrentTopic { get; set; }

		/// <summary>
		/// Gets the loaded project XML.
		/// </summary>
		public XmlDocument Document
		{
			get { return mDocument; }
		}

		/// <summary>
		/// Gets the address of the live web site, or an empty string.
		/// </summary>
		public string LiveWebSite
		{
			get { return GetValue("LiveWebSite"); }
		}

		/// <summary>
		/// Gets the project key.
		/// </summary>
		public string LiveHelpKey
		{
			get { return GetValue("LiveHelpKey"); }
		}

		/// <summary>
		/// Gets the version the server reports, asked once with a GET; 0 while it can't be had.
		/// A server that can't be reached is asked again after 30 seconds.
		/// </summary>
		public int ServerVersion
		{
			get
			{
				if (mServerVersion == null && DateTime.Now - mLastFailure > TimeSpan.FromSeconds(30))
				{
					try
					{
						XmlDocument reply = new ServiceRequest(CreateServiceUrl(), "Version", null) { Timeout = 5000 }.Send();
						mServerVersion = int.Parse(reply.DocumentElement.GetAttribute("Version"), System.Globalization.CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
						mLastFailure = DateTime.Now;	// asked again after a while, not on every update
					}
				}
				return mServerVersion ?? 0;
			}
		}

		#endregion Properties


		#region Methods

		/// <summary>
		/// Loads the project file.
		/// </summary>
		/// <param name="url">The .fbconf file.</param>
		public void Load(IUrl url)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(url.ToFileSystemPath());
			mDocument = doc;
			mServerVersion = null;
		}

		/// <summary>
		/// The live web site address of a topic.
		/// </summary>
		/// <param name="fileSystemPath">The topic path within the output.</param>
		public IUrl GetLiveWebSiteUrl(string fileSystemPath)
		{
			string path = (fileSystemPath ?? "").Replace('\\', '/').TrimStart('/');
			string[] segments = path.Split('/');
			for (int i = 0; i < segments.Length; i++)
				segments[i] = Uri.EscapeDataString(segments[i]);
			return new Url(LiveWebSite.TrimEnd('/') + "/" + string.Join("/", segments));
		}

		/// <summary>
		/// The plain service address.
		/// </summary>
		public IUrl CreateServiceUrl()
		{
			return new Url(GetValue("ServiceUrl"));
		}

		/// <summary>
		/// The secure service address (the plain one when the file names none).
		/// </summary>
		public IUrl CreateServiceUrlSecure()
		{
			string secure = GetValue("ServiceUrlSecure");
			return new Url(secure.Length > 0 ? secure : GetValue("ServiceUrl"));
		}

		/// <summary>
		/// The trimmed text of a child of the root element, or an empty string.
		/// </summary>
		private string GetValue(string name)
		{
			XmlNode node = mDocument == null || mDocument.DocumentElement == null ? null : mDocument.DocumentElement[name];
			return node == null ? "" : node.InnerText.Trim();
		}

		#endregion Methods
	}
}
