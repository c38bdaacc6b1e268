/*
 * Stand-in for the application framework's url types (TELTATRO.CoreKit): a url text with the
 * open-as name, tag and title that the framework and the project pass around.
 */
using System;
using System.IO;

namespace TELTATRO.CoreKit
{
	/// <summary>
	/// A location the framework can open or save.
	/// </summary>
	public interface IUrl
	{
		string OpenAs { get; }
		object Tag { get; }
		bool HasExtensionIn(string ext);
		string ToFileSystemPath();
	}

	/// <summary>
	/// A plain url text.
	/// </summary>
	public class Url : IUrl
	{
		private readonly string mUrl;

		public Url(string url)
		{
			mUrl = url;
		}

		public string OpenAs { get; set; }

		public object Tag { get; set; }

		public string Title { get; set; }

		public static Url CreateWithTitle(string url, string title)
		{
			return new Url(url) { Title = title };
		}

		/// <summary>
		/// True when the url's extension, without its dot, is the one given.
		/// </summary>
		public bool HasExtensionIn(string ext)
		{
			return string.Equals(Path.GetExtension(ToFileSystemPath()).TrimStart('.'), ext, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The local path of a file url; any other url is returned as it is.
		/// </summary>
		public string ToFileSystemPath()
		{
			Uri uri;
			if (Uri.TryCreate(mUrl, UriKind.Absolute, out uri) && uri.IsFile)
				return uri.LocalPath;
			return mUrl;
		}

		public override string ToString()
		{
			return mUrl;
		}
	}
}
