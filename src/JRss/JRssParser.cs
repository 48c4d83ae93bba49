using System;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace JRss
{
	public static class JRssParser
	{
		/// <summary>
		/// Turns an RSS 2.0 feed into HTML: per item the title as a bold link, the date in a div of class "date",
		/// then the description. A feed that cannot be read gives "".
		/// </summary>
		public static string Rss2HTML(string rss)
		{
			try {
				var html = new StringBuilder();
				foreach (var item in XDocument.Parse(rss).Descendants("item")) {
					html.Append("<div><a href=\"" + WebUtility.HtmlEncode((string)item.Element("link")) + "\"><b>" + WebUtility.HtmlEncode((string)item.Element("title")) + "</b></a>");
					html.Append("<div class=\"date\">" + WebUtility.HtmlEncode((string)item.Element("pubDate")) + "</div>");
					html.Append((string)item.Element("description") + "</div>");
				}
				return html.ToString();
			}
			catch (Exception) {
				return "";
			}
		}
	}
}
