/*
 * Declares a managed view of the COM drag-and-drop target interface so that a window can receive
 * drag events. It is imported by its interface id and called through IUnknown, and the marshaling
 * attributes fix the native parameter layout.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Runtime.InteropServices.ComTypes;

namespace IPictPlugin
{
    [ComImport(), Guid("00000122-0000-0000-C000-000000000046"),
   InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
   public interface IDropTarget
   {
      /// <summary>
      /// pdwEffect is in/out: the caller passes in the allowed effects and the implementation
      /// writes back the one it chose.
      /// </summary>
      void DragEnter(
        [In, MarshalAs(UnmanagedType.Interface)] IDataObject pDataObj,
        [In, MarshalAs(UnmanagedType.U4)] int grfKeyState,
        [In, MarshalAs(UnmanagedType.Struct)] Point pt,
        [In, Out] ref int pdwEffect);

      void DragOver(
        [In, MarshalAs(UnmanagedType.U4)] int grfKeyState,
        [In, MarshalAs(UnmanagedType.Struct)] Point pt,
        [In, Out] ref int pdwEffect);

      void DragLeave();

      void Drop(
        [In, MarshalAs(UnmanagedType.Interface)] IDataObject pDataObj,
        [In, MarshalAs(UnmanagedType.U4)] int grfKeyState,
        [In, MarshalAs(UnmanagedType.Struct)] Point pt,
        [In, Out] ref int pdwEffect);
   }
}
