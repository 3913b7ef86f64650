/*
 * Checks that ImageFileWrapper sorts a photo path into Jpeg, Png or Tiff by its extension, in
 * either letter case, and treats any other extension as Unsupported.
 */
using Xunit;

namespace IPictPlugin.Tests
{
	public class ImageFileWrapperTests
	{
		[Fact]
		public void OnlyJpegPngAndTiffPhotosAreProcessed()
		{
			Assert.Equal(FileTypeEnum.Jpeg, new ImageFileWrapper(@"C:\Photos\beach.jpg").FileType);
			Assert.Equal(FileTypeEnum.Jpeg, new ImageFileWrapper(@"C:\Photos\BEACH.JPG").FileType);
			Assert.Equal(FileTypeEnum.Png, new ImageFileWrapper(@"C:\Photos\map.png").FileType);
			Assert.Equal(FileTypeEnum.Png, new ImageFileWrapper(@"C:\Photos\MAP.PNG").FileType);
			// The three-letter .tif form counts as Tiff.
			Assert.Equal(FileTypeEnum.Tiff, new ImageFileWrapper(@"C:\Photos\scan.tif").FileType);
			Assert.Equal(FileTypeEnum.Tiff, new ImageFileWrapper(@"C:\Photos\SCAN.TIF").FileType);
			Assert.Equal(FileTypeEnum.Unsupported, new ImageFileWrapper(@"C:\Photos\clip.mov").FileType);
		}
	}
}
