// Stand-in for HtmlRenderer.WPF's HtmlPanel, which no registry here serves; a renderer is not rebuilt.
// It shows the HTML text with its tags removed, in a scrolling view, and has only the members the app calls.
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TheArtOfDev.HtmlRenderer.WPF
{
	public class HtmlPanel : ContentControl
	{
		private readonly ScrollViewer viewer = new ScrollViewer();
		private readonly TextBlock textBlock = new TextBlock { TextWrapping = System.Windows.TextWrapping.Wrap };
		private string text = "";
		private ScrollBar replacement;

		/// <summary>
		/// The content's scroll range (Minimum, Maximum) and the offset that UpdateScrollOffsets applies (Value).
		/// </summary>
		public ScrollBar VerticalScrollBar { get; } = new ScrollBar();

		/// <summary>
		/// Kept for the app; the stand-in does not apply CSS.
		/// </summary>
		public string BaseStylesheet { get; set; }

		public HtmlPanel()
		{
			viewer.Content = textBlock;
			viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
			viewer.ScrollChanged += (sender, e) => VerticalScrollBar.Maximum = viewer.ScrollableHeight;
			Content = viewer;
		}

		public string Text
		{
			get { return text; }
			set
			{
				text = value ?? "";
				string plain = Regex.Replace(text, "<head>.*?</head>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
				plain = Regex.Replace(plain, @"<br\s*/?>|</div>|</p>", "\n", RegexOptions.IgnoreCase);
				textBlock.Text = WebUtility.HtmlDecode(Regex.Replace(plain, "<[^>]*>", ""));
			}
		}

		/// <summary>
		/// An outer scroll bar that drives this panel in place of its own, which is then hidden.
		/// </summary>
		public ScrollBar scrollControlReplacement
		{
			get { return replacement; }
			set
			{
				replacement = value;
				viewer.VerticalScrollBarVisibility = value == null ? ScrollBarVisibility.Auto : ScrollBarVisibility.Hidden;
			}
		}

		public void UpdateScrollOffsets()
		{
			viewer.ScrollToVerticalOffset(VerticalScrollBar.Value);
		}
	}
}
