/*
 * Stand-in for the application framework's XML helpers (TELTATRO.XmlKit): typed reads of
 * attributes with defaults, child lookup and writes.
 */
using System;
using System.Globalization;
using System.Xml;

namespace TELTATRO.XmlKit
{
	public static class XmlNodeWrapper
	{
		public static string GetAttributeString(XmlNode n, string name, string def)
		{
			XmlAttribute a = n.Attributes == null ? null : n.Attributes[name];
			return a == null ? def : a.Value;
		}

		public static int GetAttributeInt(XmlNode n, string name, int def)
		{
			int v;
			return int.TryParse(GetAttributeString(n, name, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : def;
		}

		public static double GetAttributeDouble(XmlNode n, string name, double def)
		{
			double v;
			return double.TryParse(GetAttributeString(n, name, null), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : def;
		}

		public static DateTime GetAttributeDateTime(XmlNode n, string name, DateTime def)
		{
			DateTime v;
			return DateTime.TryParse(GetAttributeString(n, name, null), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out v) ? v : def;
		}

		public static DateTime GetAttributeDateTime(XmlNode n, string name)
		{
			return GetAttributeDateTime(n, name, DateTime.MinValue);
		}

		public static XmlNode LookupChild(XmlNode n, string childName)
		{
			return n[childName];
		}

		public static XmlNode AddChild(XmlNode parent, string name)
		{
			XmlDocument doc = parent as XmlDocument ?? parent.OwnerDocument;
			return parent.AppendChild(doc.CreateElement(name));
		}

		public static void SetAttribute(XmlNode n, string name, object value)
		{
			((XmlElement)n).SetAttribute(name, Convert.ToString(value, CultureInfo.InvariantCulture));
		}
	}
}
