/*
 * Stand-in for the application framework's core helpers (TELTATRO.CoreKit): string lists and the
 * string manager (there are no string tables, so every lookup returns the default text it is
 * given), text helpers, opening a file with its default program, branding and release values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace TELTATRO.CoreKit
{
	/// <summary>
	/// A list of strings.
	/// </summary>
	public class StringList : List<string>
	{
		public StringList(params string[] items)
			: base(items)
		{
		}
	}

	/// <summary>
	/// Looks up localized strings; with no string tables the default text is the answer.
	/// </summary>
	public class StringManager
	{
		protected StringManager()
		{
		}

		public static string Get(Type owner, int id, string defaultText)
		{
			return defaultText;
		}

		public static string Get(StringList langs, Type owner, int id, string defaultText)
		{
			return defaultText;
		}

		public static string GetSL(Type owner, int id, string defaultText)
		{
			return defaultText;
		}
	}

	/// <summary>
	/// Text helpers.
	/// </summary>
	public static class StringHelpers
	{
		/// <summary>
		/// Turns "StackedArea" into "Stacked Area".
		/// </summary>
		public static string CamelToCaptilizedUIString(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (i > 0 && char.IsUpper(s[i]) && !char.IsUpper(s[i - 1]))
					sb.Append(' ');
				sb.Append(i == 0 ? char.ToUpper(s[i]) : s[i]);
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// Hands files and addresses to the programs of the desktop.
	/// </summary>
	public static class FileSystem
	{
		/// <summary>
		/// Opens the url with the program the desktop has for it; throws when there is none.
		/// </summary>
		public static void SendFile(string verb, IUrl url)
		{
			ProcessStartInfo info = new ProcessStartInfo(url.ToString());
			info.UseShellExecute = true;
			if (verb != "default")
				info.Verb = verb;
			Process.Start(info);
		}
	}

	/// <summary>
	/// The path of a property in an editor's property bag.
	/// </summary>
	public class PropertyPath
	{
		public PropertyPath(string path)
		{
			Path = path;
		}

		public string Path { get; private set; }

		public override bool Equals(object obj)
		{
			return obj is PropertyPath && ((PropertyPath)obj).Path == Path;
		}

		public override int GetHashCode()
		{
			return Path == null ? 0 : Path.GetHashCode();
		}
	}

	public enum ReleaseStatus
	{
		Alpha,
		Beta,
		ReleaseCandidate,
		Final
	}

	public enum Brand
	{
		TorbeTra
	}

	public static class Branding
	{
		public static Brand Name { get; set; }
	}

	public static class GlobalVariables
	{
		public static DateTime ApplicationReleaseDate { get; set; }
	}

	public static class Value
	{
		/// <summary>
		/// Parses a date written in English, or returns the default.
		/// </summary>
		public static DateTime GetDateTimeValue(string s, DateTime def)
		{
			DateTime d;
			return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : def;
		}
	}
}
