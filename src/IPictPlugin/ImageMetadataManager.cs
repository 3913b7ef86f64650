/*
 * Reads GPS coordinates, keywords and date taken from one image and writes extra keywords back
 * into it. Init copies the file to a '_tagged' sibling, opens a stream on that copy and decodes
 * it. Later reads come from the copy, while WriteKeywords overwrites the original path and
 * restores it from the copy if saving throws. Values read are cached in the shared
 * ImageFileWrapper or in a field. The expected order is: construct, Init, read properties or
 * WriteKeywords, then Dispose, which closes the stream and deletes the copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using System.Windows;
using System.IO;

namespace IPictPlugin
{
    class ImageMetadataManager : IDisposable
    {
        private Stream          sourceImageStream   = null;
        private BitmapDecoder   decoder             = null;
        private ImageFileWrapper fileWrapper         = null;
        
        private bool    isDisposed      = false;
        private string  tempFile        = string.Empty;
        private string[] keywords        = null;

       /// <summary>
       /// Reads from the decoder only when the wrapper has no value yet, and stores the result back
       /// in the shared wrapper; a 'W' direction makes it negative.
       /// </summary>
       public double? Longtitude
       {
          get 
          {
             if (fileWrapper.Longtitude == null && !isDisposed)
             {
                fileWrapper.Longtitude = GetCoordinate(MetadataQueries.Longtitude, MetadataQueries.LongDirection, "W");
             }

             return fileWrapper.Longtitude;
          }
       }
       public double? Latitude
       {
       get 
       {
          if (fileWrapper.Latitude == null && !isDisposed)
          {
             fileWrapper.Latitude = GetCoordinate(MetadataQueries.Latitude, MetadataQueries.LatDirection, "S");
          }

          return fileWrapper.Latitude;
       }
       }
       public string[] Keywords
       {
          get
          {
             // Caches the decoded keywords in a field. If the query yields a single string rather
             // than an array, it is wrapped in a one-element array. Null means no keywords were
             // found or there is no decoder.
             if (keywords == null && decoder != null && !isDisposed)
             {
                keywords = (decoder.Frames[0].Metadata as BitmapMetadata).GetQuery(MetadataQueries.Keywords) as string[];

                if (keywords == null)
                {
                   string data = (decoder.Frames[0].Metadata as BitmapMetadata).GetQuery(MetadataQueries.Keywords) as string;

                   if (!string.IsNullOrEmpty(data))
                   {
                      keywords = new string[] { data };
                   }
                }
             }


             return keywords;
          }
       }
       public string DateTimeTaken
       {
          get
          {
             // Uses BitmapMetadata.DateTaken of the first frame and stores it in the wrapper, so
             // it is read only once.
             if (fileWrapper.DateTimeTaken == null && decoder != null && !isDisposed)
             {
                fileWrapper.DateTimeTaken = (decoder.Frames[0].Metadata as BitmapMetadata).DateTaken;
             }

             return fileWrapper.DateTimeTaken;
          }
       }

       public bool CanBeProcessed
       {
          // Unlike ImageFileWrapper.CanBeProcessed, this ignores coordinates and needs only a
          // supported type and an instance that is not disposed.
          get { return fileWrapper.FileType != FileTypeEnum.Unsupported && !isDisposed; }
       }

        public ImageMetadataManager(ImageFileWrapper file)
        {
           fileWrapper = file;
        }

        /// <summary>
        /// The finalizer runs the same cleanup, so the temporary copy is still deleted if Dispose
        /// was never called.
        /// </summary>
        ~ImageMetadataManager()
        {
            Dispose();
        }

        public void Init()
        {
           if (!string.IsNullOrEmpty(fileWrapper.Filename) && fileWrapper.FileType != FileTypeEnum.Unsupported)
           {
              // Inserts the suffix before the last dot, so 'C:\pics\a.jpg' becomes
              // 'C:\pics\a_tagged.jpg'. File.Copy without overwrite throws if that name already
              // exists.
              tempFile = fileWrapper.Filename.Insert(fileWrapper.Filename.LastIndexOf('.'), "_tagged");
              File.Copy(fileWrapper.Filename, tempFile);

              // The stream stays open until WriteKeywords or Dispose closes it, because the
              // decoder is built on it.
              sourceImageStream = new FileStream(tempFile, FileMode.Open,
              FileAccess.ReadWrite, FileShare.ReadWrite);

              decoder = GetDecoder();

              // Coordinates are read eagerly here so the wrapper holds them even if the properties
              // are never read.
              if (!fileWrapper.Latitude.HasValue && !isDisposed)
              {
                 fileWrapper.Latitude = GetCoordinate(MetadataQueries.Latitude, MetadataQueries.LatDirection, "S");
              }

              if (!fileWrapper.Longtitude.HasValue && !isDisposed)
              {
                 fileWrapper.Longtitude = GetCoordinate(MetadataQueries.Longtitude, MetadataQueries.LongDirection, "W");
              }
              
           }

        }

        public void Dispose()
        {
            if (!isDisposed)
            {
                // The copy is deleted only when a stream was opened, that is, after Init ran on a
                // supported file.
                if (sourceImageStream != null)
                {
                    sourceImageStream.Close();
                    sourceImageStream.Dispose();

                    sourceImageStream = null;
                    File.Delete(tempFile);
                }

                decoder         = null;
                keywords        = null;
                // The wrapper reference is cleared, so the instance must not be used after
                // Dispose.
                fileWrapper     = null;
                isDisposed      = true;
            }
        }
      
       public void WriteKeywords( string[] keywordsToAdd )
       {
          if (decoder != null && !isDisposed)
          {
             // Existing keywords come first and new ones are appended, with duplicates kept: {a,
             // b} plus {b, c} gives {a, b, b, c}.
             var size = (Keywords != null) ? Keywords.Length + keywordsToAdd.Length : keywordsToAdd.Length;

             List<string> bufferList    = new List<string>(size);

             if (Keywords != null)
             {
                bufferList.AddRange(Keywords);
             }
             
             bufferList.AddRange(keywordsToAdd);

             // Frame metadata from a WPF decoder is frozen, so an editable clone is changed
             // instead.
             var metadata = (decoder.Frames[0].Metadata as BitmapMetadata).Clone();

             metadata.SetQuery(MetadataQueries.HeaderPadding, (uint)Constants.paddingExtendStep);
             metadata.SetQuery(MetadataQueries.Keywords, bufferList.ToArray());

             // Builds the new frame from the decoded frame, its thumbnail and its color contexts,
             // together with the edited metadata.
             var frame = BitmapFrame.Create(decoder.Frames[0],
             decoder.Frames[0].Thumbnail, metadata, decoder.ColorContexts);

             BitmapEncoder encoder = GetEncoder();

             var isSaved = false;
             try
             {
                if (encoder != null)
                {
                    encoder.Frames.Add(frame);

                    // FileMode.Create truncates the original path; this can be done because the
                    // pixels are read from the temporary copy.
                    using (var outputStream = File.Open(fileWrapper.Filename, FileMode.Create, FileAccess.ReadWrite))
                    {
                        encoder.Save(outputStream);
                    }
                }
                // Also set when there is no encoder; in that case nothing was written and the
                // original is left as it was.
                isSaved = true;
             }
             finally
             {
                // Runs on both success and failure. If saving threw, the untouched copy is written
                // back over the original before the copy is deleted, and the exception still
                // propagates.
                sourceImageStream.Close();
                if (!isSaved)
                {
                    File.Copy(tempFile, fileWrapper.Filename, true);
                }
                File.Delete(tempFile);
             }
          }
       }

       private BitmapDecoder GetDecoder()
       {
          // Picks the WPF decoder that matches the guessed file type; returns null for unsupported
          // types or before Init opened the stream.
          if (fileWrapper != null && sourceImageStream != null)
          {
             switch (fileWrapper.FileType)
             {
                case FileTypeEnum.Jpeg:
                   return new JpegBitmapDecoder(sourceImageStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                case FileTypeEnum.Png:
                   return new PngBitmapDecoder(sourceImageStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                case FileTypeEnum.Tiff:
                   return new TiffBitmapDecoder(sourceImageStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                default: return null;
             }
          }

          return null;
       }

       private BitmapEncoder GetEncoder()
       {
          if (fileWrapper != null && sourceImageStream != null)
          {
             switch (fileWrapper.FileType)
             {
                case FileTypeEnum.Jpeg:
                   return new JpegBitmapEncoder();
                case FileTypeEnum.Png:
                   return new PngBitmapEncoder();
                case FileTypeEnum.Tiff:
                   return new TiffBitmapEncoder();
                default: return null;
             }
          }

          return null;
       }

       /// <summary>
       /// Reads the direction letter and the three-part rational value from the GPS block, and
       /// returns null if either is missing. opp is the hemisphere letter ('S' or 'W') that turns
       /// the value negative, so 52.505 with direction 'S' gives -52.505.
       /// </summary>
       private double? GetCoordinate(string queryValue, string queryDirection, string opp)
       {
          double? result = null;

          if (decoder != null)
          {
             BitmapMetadata data = (BitmapMetadata)decoder.Frames[0].Metadata;
             string direction = (string)data.GetQuery(queryDirection);
             ulong[] coordinates = (ulong[])data.GetQuery(queryValue);

             if (direction != null && coordinates != null)
             {
                result = ConvertCoordinate(coordinates);

                if (direction == opp)
                {
                   result = (result == null) ? (double?)null : -result.Value;
                }
             }
          }

          return result;
       }

       /// <summary>
       /// Adds degrees, minutes/60 and seconds/3600, then floors the sum to six decimals. For
       /// example, 52/1, 30/1 and 1800/100 sum to 52 + 0.5 + 0.005. The sign is applied afterwards
       /// in GetCoordinate, so truncation is toward zero. Needs at least three entries.
       /// </summary>
       private static double ConvertCoordinate(ulong[] coordinates)
       {
          double deg = splitLongAndDivide(coordinates[0]);
          double min = splitLongAndDivide(coordinates[1]);
          double sec = splitLongAndDivide(coordinates[2]);

          double d = deg + (min / 60) + (sec / 3600);

          return Math.Floor(d * 1000000) / 1000000;
       }

       /// <summary>
       /// Each ulong holds one rational. On a little-endian machine the low four bytes are the
       /// numerator and the high four the denominator, both read as signed ints: 0x0000000100000034
       /// gives 52/1. A zero denominator yields infinity or NaN, not an exception.
       /// </summary>
       private static double splitLongAndDivide(ulong number)
       {
          byte[] buffer = BitConverter.GetBytes(number);

          int x = BitConverter.ToInt32(buffer, 0);
          int y = BitConverter.ToInt32(buffer, 4);

          return (double)x / y;
       }

       

    }
}
