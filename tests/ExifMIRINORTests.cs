/*
 * Checks the text reports that ExifMIRINOR builds from two fixture images: the full dump, the
 * camera, exposure and date subsets, the error on a non-image path, and the empty result when
 * there is no EXIF.
 */
using System;
using EXIF_MIRINOR;
using Xunit;

namespace EXIF_MIRINOR.Tests
{
	/// <summary>
	/// exif.jpg: ImageMagick's `convert -size 8x8 xc:gray`, tagged with exiftool (camera, exposure, date,
	/// LensInfo, SubjectArea, OffsetTimeOriginal, XResolution=3000000000, GPSLatitude=35.5), then rewritten
	/// little-endian with `exiftool -all= -tagsfromfile @ -all:all -ExifByteOrder=II`; noexif.jpg: `convert -size 8x8 xc:gray -strip`.
	/// </summary>
	public class ExifMIRINORTests
	{
		/// <summary>
		/// xUnit builds a new test-class instance for each fact, so every test gets its own reader.
		/// </summary>
		ExifMIRINOR exif = new ExifMIRINOR();
		
		[Fact]
		public void GetFullWritesEachItemAsANamedLine()
		{
			string[] lines = exif.GetFull("exif.jpg").Split('\n');
			Assert.Contains("*. Image input equipment manufacturer : Canon", lines);
			Assert.Contains("*. Exposure time : 1/250", lines);
			Assert.Contains("*. Photographic Sensitivity : 400", lines);
			Assert.Contains("*. Exposure bias : -1/3", lines);
			// GPSLatitude 35.5 comes out as 35, 30, 0, because half a degree is 30 minutes; items
			// without a name still print with an empty label.
			Assert.Contains("*.  : 35, 30, 0", lines);
		}
		
		[Fact]
		public void GetFullWritesMultipleValuesLargeRationalsAndUnknownTags()
		{
			string[] lines = exif.GetFull("exif.jpg").Split('\n');
			Assert.Contains("*. Lens Specification : 24, 70, 14/5, 14/5", lines);
			Assert.Contains("*. Subject area : 12, 8, 4, 2", lines);
			// 3000000000 is above int.MaxValue, so this line only appears if the value is read
			// without signed overflow.
			Assert.Contains("*. Image resolution in width direction : 3000000000", lines);
			Assert.Contains("*.  : +09:00", lines);
		}
		
		[Fact]
		public void PathThatIsNotAReadableImageThrows()
		{
			// The test assembly itself serves as a file that exists but is no image.
			Assert.Throws<ArgumentException>(() => exif.GetFull("Tests.dll"));
		}
		
		[Fact]
		public void GetCameraWritesMakeAndModelOnly()
		{
			// Camera and date items end in a blank line, while exposure items do not.
			Assert.Equal("*. Image input equipment manufacturer : Canon\n\n*. Image input equipment model : Canon EOS 5D\n\n", exif.GetCamera("exif.jpg"));
		}
		
		[Fact]
		public void GetExposureWritesExposureItemsOnly()
		{
			Assert.Equal("*. Exposure time : 1/250\n*. F number : 28/5\n*. Photographic Sensitivity : 400\n*. Exposure bias : -1/3\n", exif.GetExposure("exif.jpg"));
		}
		
		[Fact]
		public void GetDateWritesOriginalDateOnly()
		{
			Assert.Equal("*. Date and time of original data generation : 2024:05:06 07:08:09\n\n", exif.GetDate("exif.jpg"));
		}
		
		[Fact]
		public void ImageWithoutExifGivesEmptyStrings()
		{
			// With no EXIF, each subset is the empty string rather than a heading or placeholder.
			Assert.Equal("", exif.GetCamera("noexif.jpg"));
			Assert.Equal("", exif.GetExposure("noexif.jpg"));
			Assert.Equal("", exif.GetDate("noexif.jpg"));
		}
	}
}
