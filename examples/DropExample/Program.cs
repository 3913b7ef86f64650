// Does Photo Gallery's part: drops the photos named on the command line on the plug-in.
using System;
using System.Windows;
using IPictPlugin;

namespace DropExample
{
	public static class Program
	{
		/// <summary>
		/// Drag-and-drop data objects need a single-threaded apartment.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			// The file names are passed in the same format a drop from Explorer would carry.
			var photos = new DataObject(DataFormats.FileDrop, args);
			var effect = 0;
			((IDropTarget)new IPictPluginImpl()).Drop(photos, 0, new System.Drawing.Point(), ref effect);
		}
	}
}
