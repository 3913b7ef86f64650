/*
 * Exposes a COM drop target that receives files dropped onto the plug-in and hands their paths to
 * ScenarioController. Only Drop does any work. It turns on file logging when the registry debug
 * flag is set, then requests the dropped data as a file-drop handle in global memory. It reads
 * every path through shell32's DragQueryFile and starts the scenario with the list. The enter,
 * over and leave notifications are empty, so pdwEffect is left as the caller passed it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Drawing;
using System.Runtime.InteropServices;

using System.Runtime.InteropServices.ComTypes;
using log4net;
using log4net.Config;
using log4net.Layout;
using log4net.Appender;
using log4net.Core;





namespace IPictPlugin
{
	[
     System.Runtime.InteropServices.Guid("DD181DD0-9791-4c46-94C5-14D98C03DFF2"),
     System.CLSCompliant(false),
	 System.Runtime.InteropServices.ComVisible(true)
    ]
	public class IPictPluginImpl : IDropTarget
	{
		#region Fields
		private static ILog logger = LogManager.GetLogger(typeof(IPictPluginImpl).Name);
		#endregion

		#region Constructors

		public IPictPluginImpl()
		{
			

		}

		#endregion

		#region Methods
		void IDropTarget.DragEnter(System.Runtime.InteropServices.ComTypes.IDataObject pDataObj, int grfKeyState, System.Drawing.Point pt, ref int pdwEffect)
		{}

		void IDropTarget.DragOver(int grfKeyState, System.Drawing.Point pt, ref int pdwEffect)
		{}

		void IDropTarget.DragLeave()
		{}
		
		/// <summary>
		/// Called with index -1 it returns the number of dropped files; with a real index it copies
		/// that file's path into the buffer, limited to cch characters.
		/// </summary>
		[DllImport("shell32.dll", EntryPoint = "DragQueryFile")]
		static extern uint DragQueryFile(IntPtr hDrop, Int32 iFile, [System.Runtime.InteropServices.Out] System.Text.StringBuilder lpszFile, uint cch);

		void IDropTarget.Drop(System.Runtime.InteropServices.ComTypes.IDataObject pDataObj, int grfKeyState, System.Drawing.Point pt, ref int pdwEffect)
		{
			// In debug mode logging is configured on every drop, using the file path stored in the
			// registry.
			if (RegistryManager.Instance.IsDebug())
			{
				this.Initialize(RegistryManager.Instance.GetDebugPath());
			}
			
			
			logger.Debug("COM IDroptarget request");
			
			FORMATETC format = new FORMATETC();
			System.Text.StringBuilder formattedName = new System.Text.StringBuilder();
			format.cfFormat = Constants.CF_HDROP;
			format.dwAspect = System.Runtime.InteropServices.ComTypes.DVASPECT.DVASPECT_CONTENT;
			// With DVASPECT_CONTENT, an lindex of -1 asks for the whole data rather than one piece
			// of it.
			format.lindex = -1;
			format.tymed = System.Runtime.InteropServices.ComTypes.TYMED.TYMED_HGLOBAL;

			System.Runtime.InteropServices.ComTypes.STGMEDIUM medium;
			pDataObj.GetData(ref format, out medium);
			// An empty drop returns 0, so no scenario is started.
			uint count = DragQueryFile(medium.unionmember, -1, formattedName, 0);
			if (count != 0)
			{
				var files = new List<string>();
				for (int i = 0; i < count; i++)
				{
					System.Text.StringBuilder itemName = new System.Text.StringBuilder(499);
					DragQueryFile(medium.unionmember, i, itemName, 499);
					files.Add(itemName.ToString());
					logger.Debug("file to process :"+itemName);
				}
				// Paths are collected first, so the scenario receives all of them at once, in drop
				// order.
				var scenario = new ScenarioController();
				scenario.Start(files);
				
			}
		}

		/// <summary>
		/// Does nothing for a null or empty path. Otherwise it attaches a rolling file appender at
		/// Debug level to the root configuration, keeping up to 10 backups of 100 MB each. It then
		/// swaps this class's logger for one named by its full type name.
		/// </summary>
		public void Initialize(string LogFileName)
		{
			if (!string.IsNullOrEmpty(LogFileName))
			{
				RollingFileAppender appender = new RollingFileAppender();
				appender.Layout = new PatternLayout("%d - %m%n");
				appender.File = LogFileName;
				appender.MaxSizeRollBackups = 10;
				appender.MaximumFileSize = "100MB";
				appender.AppendToFile = true;
				appender.Threshold = Level.Debug;
				// ActivateOptions must run after the properties are set and before the appender is
				// registered; otherwise the settings do not take effect.
				appender.ActivateOptions();
				BasicConfigurator.Configure(appender);
				logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName);
				logger.Debug("Application started");
			}
		}

		#endregion
	}
}
