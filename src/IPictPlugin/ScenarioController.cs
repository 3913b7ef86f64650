/*
 * Drives the dialog flow for a set of selected files. Start shows the welcome dialog. Accepting it
 * checks connectivity, wraps each path in an ImageFileWrapper and passes the list to the
 * processing dialog. Declining it opens the user data dialog and then starts over, and closing it
 * without a result ends the flow. Errors thrown during file setup or processing are shown in a
 * message box rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using IPictPlugin.Views;
using Microsoft.Win32;

namespace IPictPlugin
{
   public class ScenarioController
    {
      /// <summary>
      /// InitFiles only appends and the list is never cleared, so it grows across Start calls on
      /// one instance.
      /// </summary>
      private List<ImageFileWrapper> imageList = new List<ImageFileWrapper>();
      private ProcessingFormWPF       processingForm   = null;
      private UsersData               userDataForm     = null;
      private WelcomeMenu             welcomeMenuForm  = null;


        public ScenarioController()
        {
           
        }

        public void Start(IList<string> filenames)
        {
            bool? res = null;
            welcomeMenuForm         = new WelcomeMenu();
            // The saved email is prefilled only when it is set and differs from the default;
            // otherwise the field starts empty.
            welcomeMenuForm.Email   = IsEmailNeedsChange() ? string.Empty : RegistryManager.Instance.GetUsersEmail();
            welcomeMenuForm.ShowDialog();
            res = welcomeMenuForm.Result;

           
           // Result is null when the dialog closed without a choice, and then nothing more
           // happens.
           if (res.HasValue)
           {
              if (res.Value)
              {
                 if (IsConnectionExists())
                 {
                    try
                    {
                        InitFiles(filenames);

                        // Files of unsupported type are still in the list here, so the list is
                        // empty only when no paths were given.
                        if (imageList.Count > 0)
                        {
                            processingForm              = new ProcessingFormWPF();
                            processingForm.ListOfFiles  = imageList;

                            res            = processingForm.ShowDialog();
                            processingForm = null;
                        }
                        else
                        {
                            MessageBox.Show(Constants.MesNothingToProcess, Constants.CapWindowTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, Constants.CapWindowTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                 }
                 else
                 {
                     MessageBox.Show(Constants.MesNetworkFailure, Constants.CapWindowTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                 }
              }
              else
              {
                  userDataForm          = new UsersData();
                  userDataForm.Email    = RegistryManager.Instance.GetUsersEmail();
                  userDataForm.ID       = RegistryManager.Instance.GetUserID();
                  userDataForm.Password = RegistryManager.Instance.GetUserPassword();

                  userDataForm.ShowDialog();
                  // Recursion restarts the flow after the user data dialog, and repeats until the
                  // welcome dialog is accepted or closed without a choice.
                  Start(filenames);
              }
           }
        }

        private bool IsConnectionExists()
        {
           return IPictDBService.Instance.PingServices();
        }

        private bool IsEmailNeedsChange()
        {
           var email = RegistryManager.Instance.GetUsersEmail();
           return string.IsNullOrEmpty(email) || email == Constants.defEmail;
        }

        public void InitFiles(IList<string> filenames)
        {
            // Wraps every path whatever its type; type checks happen later.
            foreach (string filename in filenames)
            {
                var image = new ImageFileWrapper(filename);
                imageList.Add(image);
            }
        }
    }
}
