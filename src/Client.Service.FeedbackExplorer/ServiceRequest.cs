/*
 * The one HTTP request that every feedback service worker makes: the service address joined with
 * an operation name, the query parameters URL-encoded (dates as ISO 8601), an optional XML body
 * sent as a POST, and the XML reply read back. A non-2xx reply or a connection failure throws a
 * WebException, which a worker lets reach its caller as the completed event's Error. The two
 * worker bases send one request in OnDoWork, keeping the reply or not.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace Client.Service.FeedbackExplorer
{
	/// <summary>
	/// One request to the feedback service.
	/// </summary>
	internal class ServiceRequest
	{
		#region Fields

		/// <summary>
		/// The full address of the request, query included.
		/// </summary>
		private readonly string mAddress;

		/// <summary>
		/// The XML body to post, or null for a GET.
		/// </summary>
		private readonly XmlDocument mBody;

		#endregion Fields


		#region Constructors

		/// <summary>
		/// Create a request of the given operation.
		/// </summary>
		/// <param name="serviceUrl">The service address.</param>
		/// <param name="operation">The operation name, appended to the service address.</param>
		/// <param name="body">The XML to post, or null for a GET.</param>
		/// <param name="parameters">Name and value pairs; a null value is left out.</param>
		public ServiceRequest(IUrl serviceUrl, string operation, XmlDocument body, params object[] parameters)
		{
			StringBuilder address = new StringBuilder(serviceUrl.ToString().TrimEnd('/'));
			address.Append('/').Append(operation);
			char separator = '?';
			for (int i = 0; i + 1 < parameters.Length; i += 2)
			{
				if (parameters[i + 1] == null)
					continue;
				address.Append(separator).Append(Uri.EscapeDataString((string)parameters[i]));
				address.Append('=').Append(Uri.EscapeDataString(Format(parameters[i + 1])));
				separator = '&';
			}
			mAddress = address.ToString();
			mBody = body;
			Timeout = 100000;
		}

		#endregion Constructors


		#region Properties

		/// <summary>
		/// Gets or sets the time in milliseconds to wait for the reply.
		/// </summary>
		public int Timeout { get; set; }

		#endregion Properties


		#region Methods

		/// <summary>
		/// Sends the request and returns the XML reply, or null when the reply is empty.
		/// </summary>
		public XmlDocument Send()
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(mAddress);
			request.Timeout = Timeout;
			if (mBody != null)
			{
				byte[] bytes = Encoding.UTF8.GetBytes(mBody.OuterXml);
				request.Method = "POST";
				request.ContentType = "text/xml; charset=utf-8";
				request.ContentLength = bytes.Length;
				using (Stream stream = request.GetRequestStream())
					stream.Write(bytes, 0, bytes.Length);
			}

			using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
			using (Stream stream = response.GetResponseStream())
			{
				int status = (int)response.StatusCode;
				if (status < 200 || status > 299)
					throw new WebException(string.Format("The feedback server replied {0} {1}.", status, response.StatusDescription), null, WebExceptionStatus.ProtocolError, response);

				MemoryStream reply = new MemoryStream();
				stream.CopyTo(reply);
				if (reply.Length == 0)
					return null;
				reply.Position = 0;
				XmlDocument doc = new XmlDocument();
				doc.Load(reply);
				return doc;
			}
		}

		/// <summary>
		/// Builds a list body: &lt;Items&gt;&lt;Item&gt;text&lt;/Item&gt;...&lt;/Items&gt;, each item
		/// with the Value at its index when values are given.
		/// </summary>
		public static XmlDocument ListBody(IEnumerable items, IList<int> values)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("Items");
			doc.AppendChild(root);
			int i = 0;
			foreach (object item in items ?? new object[0])
			{
				XmlElement element = doc.CreateElement("Item");
				element.InnerText = Format(item);
				if (values != null && i < values.Count)
					element.SetAttribute("Value", Format(values[i]));
				root.AppendChild(element);
				i++;
			}
			return doc;
		}

		/// <summary>
		/// The text of a parameter value: dates as ISO 8601, enums as their number, numbers
		/// culture-free.
		/// </summary>
		private static string Format(object value)
		{
			if (value is DateTime)
				return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
			if (value is Enum)
				return Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
			IFormattable formattable = value as IFormattable;
			return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		#endregion Methods
	}

	/// <summary>
	/// A worker that sends one request and keeps the reply as its Document.
	/// </summary>
	public abstract class ServiceDocumentWorker : OpenXmlDocumentCustomBackgroundWorker
	{
		/// <summary>
		/// The request this worker sends.
		/// </summary>
		private readonly ServiceRequest mRequest;

		internal ServiceDocumentWorker(ExecContext context, ServiceRequest request)
			: base(context)
		{
			mRequest = request;
		}

		/// <summary>
		/// Sends the request.
		/// </summary>
		protected override void OnDoWork(DoWorkEventArgs e)
		{
			Document = mRequest.Send();
		}
	}

	/// <summary>
	/// A worker that sends one request that changes the service's records.
	/// </summary>
	public abstract class ServiceUpdateWorker : CustomBackgroundWorker
	{
		/// <summary>
		/// The request this worker sends.
		/// </summary>
		private readonly ServiceRequest mRequest;

		internal ServiceUpdateWorker(ExecContext context, ServiceRequest request)
			: base(context)
		{
			mRequest = request;
		}

		/// <summary>
		/// Sends the request.
		/// </summary>
		protected override void OnDoWork(DoWorkEventArgs e)
		{
			mRequest.Send();
		}
	}
}
