/*
 * Offers the first choice of the plug-in flow and reports it through Result: true to tag photos,
 * false to change the email, null to cancel. The caller sets Email before showing the window. When
 * Email is empty or equals the default, the tagging button is disabled and a prompt is shown
 * instead of the current address.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace IPictPlugin.Views
{
	/// <summary>
	/// Interaction logic for WelcomeMenu.xaml
	/// </summary>
	public partial class WelcomeMenu : Window
	{
		/// <summary>
		/// Stays null when the window is closed without pressing any of its buttons.
		/// </summary>
		public bool? Result;
		public string Email { get; set; }
        private bool isInitialized = false;

		public WelcomeMenu()
		{
			this.InitializeComponent();
			this.ResizeMode = ResizeMode.NoResize;
			this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
		}

		private void Window_Activated(object sender, EventArgs e)
		{
            if (!isInitialized)
            {
                if (string.IsNullOrEmpty(Email) || Email == Constants.defEmail)
                {
                    txtBlkWelcome.Text = Constants.MesDefaultOrEmpty;
                    btnTag.IsEnabled = false;
                }
                else
                {
                    this.txtBlkWelcome.Text = String.Format(Constants.MesCurrentEmail, Email);
                }
                
            }
		}

		private void btnEmail_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			Result = false;
			Close();
		}

		private void btnTag_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			Result = true;
			Close();
		}

		private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			Result = null;
			Close();
		}

		/// <summary>
		/// Opens the link through Process.Start and marks the event handled, so the window does not
		/// navigate itself.
		/// </summary>
		private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
			Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
			e.Handled = true;
		}
	}
}
