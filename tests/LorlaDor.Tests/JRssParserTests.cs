/*
 * Checks the RSS-to-HTML conversion on a two-item feed, and on input that is not XML at all.
 */
using JRss;
using Xunit;

namespace LorlaDor.Tests
{
	public class JRssParserTests
	{
		[Fact]
		public void EachItemBecomesABoldLinkADateAndItsDescription()
		{
			var rss = "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>News</title>" +
				"<item><title>Patch &amp; fixes</title><link>https://news.example/1</link><pubDate>Mon, 01 Jun 2026 10:00:00 +0000</pubDate><description><![CDATA[<p>First</p>]]></description></item>" +
				"<item><title>Second</title><link>https://news.example/2</link><pubDate>Tue, 02 Jun 2026 10:00:00 +0000</pubDate><description>Plain</description></item>" +
				"</channel></rss>";

			var html = JRssParser.Rss2HTML(rss);

			// The title's &amp; stays encoded in the output, while the CDATA description's <p>
			// tags pass through raw, because descriptions are not encoded.
			Assert.Equal("<div><a href=\"https://news.example/1\"><b>Patch &amp; fixes</b></a><div class=\"date\">Mon, 01 Jun 2026 10:00:00 +0000</div><p>First</p></div>" +
				"<div><a href=\"https://news.example/2\"><b>Second</b></a><div class=\"date\">Tue, 02 Jun 2026 10:00:00 +0000</div>Plain</div>", html);
		}

		[Fact]
		public void AnUnreadableFeedGivesEmptyText()
		{
			// Unclosed HTML fails XML parsing, and the parser turns that failure into empty text.
			Assert.Equal("", JRssParser.Rss2HTML("<html><body>Service unavailable"));
		}
	}
}
