/*
 * Holds one image path, its type guessed from the path text, and the GPS coordinates, date taken
 * and keywords that other code such as ImageMetadataManager fills in later. CanBeProcessed tells
 * whether the file has a supported type and has both coordinates set.
 */
using System;
using System.Linq;

namespace IPictPlugin
{
    public enum FileTypeEnum
    {
        Unsupported,
        Jpeg,
        Png,
        Tiff
    }

    public class ImageFileWrapper
    {
      private string       filename        ;
      private string       keywords        ;
      private FileTypeEnum fileType        ;
      private double?      latitude        ;
      private double?      longtitude      ;
      private string       dateTimeTaken   ;

      public string Filename
      {
         get { return filename; }
      }

      public string Keywords
      {
         get { return keywords; }
         set { keywords = value; }
      }

      public FileTypeEnum FileType
      {
         get { return fileType; }
      }

      public double? Latitude
      {
         get { return latitude; }
         set { latitude = value; }
      }

      public double? Longtitude
      {
         get { return longtitude; }
         set { longtitude = value; }
      }

      public string DateTimeTaken
      {
         get { return dateTimeTaken; }
         set { dateTimeTaken = value; }
      }

      public bool CanBeProcessed
      {
         // True only when the type is supported and both latitude and longitude have values, so a
         // file without GPS data is not processable.
         get { return FileType != FileTypeEnum.Unsupported && (longtitude != null && latitude != null) ; }
      }

        public ImageFileWrapper(string filename)
        {
           this.filename = filename;

           // Matches by substring anywhere in the path, in all-lower or all-upper case only, and
           // checks in this order: 'a.tiff' becomes Tiff, 'a.jpeg' becomes Unsupported.
           if (filename.Contains(".jpg") || filename.Contains(".JPG"))
           {
              this.fileType = FileTypeEnum.Jpeg;
           }
           else if (filename.Contains(".png") || filename.Contains(".PNG"))
           {
              this.fileType = FileTypeEnum.Png;
           }
           else if (filename.Contains(".tif") || filename.Contains(".TIF"))
           {
              this.fileType = FileTypeEnum.Tiff;
           }
           else
           {
              this.fileType = FileTypeEnum.Unsupported;
           }
           
        }
    }
}
