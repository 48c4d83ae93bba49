/*
 * Turns clicks on its two buttons into the OnMinimizeClicked and OnCloseClicked events; the
 * control never minimizes or closes anything itself, so the hosting window must subscribe and act.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LorlaDor
{
	/// <summary>
	/// The minimize and close buttons of a borderless window.
	/// </summary>
	public partial class CloseBox : UserControl
	{
		public event EventHandler OnMinimizeClicked;
		public event EventHandler OnCloseClicked;

		public CloseBox()
		{
			InitializeComponent();
		}

		private void Minimize_Click(object sender, RoutedEventArgs e)
		{
			// With no subscriber, the click does nothing.
			OnMinimizeClicked?.Invoke(this, EventArgs.Empty);
		}

		private void Close_Click(object sender, RoutedEventArgs e)
		{
			OnCloseClicked?.Invoke(this, EventArgs.Empty);
		}
	}
}
