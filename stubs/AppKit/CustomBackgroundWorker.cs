/*
 * Stand-in for the application framework's background workers (TELTATRO.AppKit): a
 * BackgroundWorker that remembers the context it was started from, and one that yields an
 * XmlDocument. Subclasses do their work in OnDoWork; a throw there reaches the caller as the
 * completed event's Error.
 */
using System.ComponentModel;
using System.Xml;

namespace TELTATRO.AppKit
{
	/// <summary>
	/// The editor or dialog a worker was started from.
	/// </summary>
	public class ExecContext
	{
		public ExecContext(System.Windows.Forms.Control owner)
		{
			Owner = owner;
		}

		public System.Windows.Forms.Control Owner { get; private set; }
	}

	/// <summary>
	/// A background worker started from an editor or a dialog.
	/// </summary>
	public class CustomBackgroundWorker : BackgroundWorker
	{
		public CustomBackgroundWorker(ExecContext context)
		{
			ExecContext = context;
		}

		public ExecContext ExecContext { get; private set; }
	}

	/// <summary>
	/// A background worker whose work yields an XmlDocument.
	/// </summary>
	public class OpenXmlDocumentCustomBackgroundWorker : CustomBackgroundWorker
	{
		public OpenXmlDocumentCustomBackgroundWorker(ExecContext context)
			: base(context)
		{
		}

		public XmlDocument Document { get; protected set; }
	}
}
