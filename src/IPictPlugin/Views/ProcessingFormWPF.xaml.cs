/*
 * Shows progress while a background worker tags a list of images one at a time through
 * MetadataProcessor. The caller sets ListOfFiles before showing the window, and the first
 * activation starts the worker. After each image the worker reports a percentage and the finished
 * file; the progress handler updates the labels and bar, and completion enables OK unless an
 * exception was caught. Cancel asks the worker to stop before its next file and closes the window,
 * while a service error closes it with a null dialog result.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;
using log4net;

namespace IPictPlugin.Views
{

	/// <summary>
	/// Interaction logic for ProcessingFormWPF.xaml
	/// </summary>
	public partial class ProcessingFormWPF : System.Windows.Window
	{
		#region Fields

		private bool isShown = false;
		private const string filesProcessedTemplate = "Processed {0} of {1}";
		private static ILog logger = LogManager.GetLogger(typeof(IPictPluginImpl).Name);
		private readonly BackgroundWorker worker;
		private IList<ImageFileWrapper> listOfFiles;
		/// <summary>
		/// Index of the file being processed; the worker loop writes it and the progress handler
		/// reads it.
		/// </summary>
		int fileIndex = 0;
		/// <summary>
		/// Set when processing stops on an exception, so the completion handler leaves the success
		/// display untouched.
		/// </summary>
		private bool isException = false;
		#endregion

		#region Properties

		internal IList<ImageFileWrapper> ListOfFiles
		{
			get { return listOfFiles; }
			set { listOfFiles = value; }
		}

		#endregion

		#region Constructors

		public ProcessingFormWPF()
		{
			this.InitializeComponent();
			this.ResizeMode = ResizeMode.NoResize;
			this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			// Loaded from the window's resources by key, so it is available only after
			// InitializeComponent.
			this.worker = this.FindResource("backgroundWorker") as BackgroundWorker;
		}

		#endregion

		#region Methods

		private void Window_Activated(object sender, EventArgs e)
		{
			// Activated fires whenever the window regains focus; the flag makes sure the worker
			// starts only once.
			if (!isShown)
			{
				worker.RunWorkerAsync();
				this.lblProc.Content = String.Format(filesProcessedTemplate, 0, listOfFiles.Count);
				isShown = true;
			}			
		}

		private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// Setting DialogResult is valid only when the window was opened with ShowDialog.
			// CancelAsync only sets a flag, so the image being processed finishes before the loop
			// stops.
			DialogResult = false;
			this.worker.CancelAsync();
			Close();
		}

		private void btnOk_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void BackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			if (listOfFiles != null)
			{
				try
				{
					// Each file adds a fixed integer share. With 3 files the share is 33, so
					// progress is reported as 33, 66 and 99, and completion sets the bar to 100.
					// With an empty list the division throws, and the general handler below
					// reports it.
					int increment = 100 / listOfFiles.Count;
					for (fileIndex = 0; fileIndex < listOfFiles.Count && !worker.CancellationPending; fileIndex++)
					{
						ImageFileWrapper file = listOfFiles[fileIndex];
						MetadataProcessor.Instance.ProcessImage(file);
						worker.ReportProgress((fileIndex+1) * increment, file);
					}
				}
				catch (WebServiceException wsEx)
				{
					isException = true;
					if (!String.IsNullOrEmpty(wsEx.Message))
					{
						MessageBox.Show(String.Format(Constants.MesServerError, wsEx.Message), Constants.CapWindowTitle, MessageBoxButton.OK, MessageBoxImage.Error);
					}
					else
					{
						MessageBox.Show(Constants.MesBadResponse, Constants.CapWindowTitle, MessageBoxButton.OK, MessageBoxImage.Error);
					}
					
					// DialogResult and Close must run on the window's own thread, so they are
					// marshalled from the worker thread through the Dispatcher.
					Dispatcher.Invoke(new Action(() =>
					{
						DialogResult = null;
						Close();
					}));
				}
				catch (Exception exc)
				{
					isException = true;
					MessageBox.Show(exc.Message, Constants.CapWindowTitle, MessageBoxButton.OK, MessageBoxImage.Error);
					logger.Error("application failed with message : " + exc.Message + Environment.NewLine + "StackTrace : "+exc.StackTrace);
				}
			}
		}

		private void BackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			if (!isException)
			{
				lblDetail.Content = "Processing was successful";
				this.lblProc.Content = String.Format(filesProcessedTemplate, listOfFiles.Count, listOfFiles.Count);
				progressBar1.Value = 100;
				this.btnOk.IsEnabled = true;
				btnCancel.IsEnabled = false;
			}
		}

		private void BackgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			// Shows the name of the next file and the count done so far. For example, with
			// fileIndex still 0 after the first of 3 files, it shows the second file's name and
			// "Processed 1 of 3". After the last file only the bar moves.
			if ((fileIndex+1) < listOfFiles.Count)
			{
				lblDetail.Content = listOfFiles[fileIndex + 1].Filename;
				lblProc.Content = String.Format(filesProcessedTemplate, fileIndex + 1, listOfFiles.Count);
			}
			progressBar1.Value = e.ProgressPercentage;
		}

		#endregion
	}
}
