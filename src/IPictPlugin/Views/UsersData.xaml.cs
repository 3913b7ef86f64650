/*
 * Edits the stored user email, ID and password. The caller fills Email, ID and Password before
 * showing the window, and the first activation copies them into the text boxes. OK compares each
 * box with its starting value and saves only the fields that changed through RegistryManager, so
 * an unchanged password is not encrypted and written again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Diagnostics;

namespace IPictPlugin.Views
{
    /// <summary>
    /// Interaction logic for UsersData.xaml
    /// </summary>
    public partial class UsersData : Window
    {
        #region Fields
        private string email;
        private string id;
		private string pass;
		/// <summary>
		/// Keeps Window_Activated from overwriting the user's edits each time the window regains
		/// focus.
		/// </summary>
		private bool isInitialized = false;
        #endregion

        #region Properties

        public string Email
        {
            get { return email; }
            set { email = value; }
        }

        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        public string Password
        {
            get { return pass; }
            set { pass = value; }
        }

        #endregion

        #region Constructors

        public UsersData()
        {
            InitializeComponent();
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        #endregion

        #region Methods

        private void Window_Activated(object sender, EventArgs e)
        {
	        if (!isInitialized)
	        {
		        this.emailTxBox.Text = Email;
		        this.idTxBox.Text = ID;
		        this.pswdTXBox.Text = Password;
		        isInitialized = true;
	        }
        }

        /// <summary>
        /// Save results are not checked: if the registry key is missing, nothing is written and the
        /// window still closes.
        /// </summary>
        private void btnOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var email = this.emailTxBox.Text;
            if (email != this.Email)
            {
                RegistryManager.Instance.SaveUserEmail(email);
            }

            var id = this.idTxBox.Text;
            if (id != this.ID)
            {
                RegistryManager.Instance.SaveUserID(id);
            }

			var pass = this.pswdTXBox.Text;
			if (pass != this.Password)
			{
				RegistryManager.Instance.SaveUserPassword(pass);
			}

            this.Close();
        }

        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
	        // Nothing is saved on cancel.
	        this.DialogResult = false;
            this.Close();
        }

		/// <summary>
		/// Passes the link's absolute URI to Process.Start and marks the event handled, so the
		/// window does not navigate itself.
		/// </summary>
		private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
			Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
			e.Handled = true;
		}
        #endregion
    }
}
