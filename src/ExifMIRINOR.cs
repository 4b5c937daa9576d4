/*
 * Reads the Exif property items of an image file through System.Drawing and renders them as text,
 * one "*. description : value" line per item. The class is exposed to COM as a serviced component,
 * and each of its public methods goes through GetItems, which writes either every item or only the
 * items whose tag names it is given. IdDic translates tag names to decimal ids and ids to
 * descriptions, and Fraction formats the rational values. The working state sits in instance
 * fields that GetItems resets at the start of each call.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.EnterpriseServices;
using System.Runtime.InteropServices;

namespace EXIF_MIRINOR
{
	/// <summary> 
	/// Interface Serviced Component
	/// </summary> 
	[EventTrackingEnabled(true)]
	[Description("Interface Serviced Component")]
	[Guid("2FFB52BB-F0A0-31EA-8B3A-C57C3E1C2F4C")]
	[ClassInterface( ClassInterfaceType.AutoDual )]
	public class ExifMIRINOR : ServicedComponent
	{
		/// <summary>
		/// These four fields hold working state for a single call only; GetItems overwrites each of
		/// them before use, so nothing carries over from one call to the next.
		/// </summary>
		Image			image;
		PropertyItem[]	propertyItems;
		string			outStr;
		int				previousId;
		
		/// <summary>
		/// COM clients create the component through this public parameterless constructor.
		/// </summary>
		public ExifMIRINOR()
		{
		}
		
		public string GetFull(string filePath)
		{
			// With no tag names, the params array is empty, so the filter in GetItems is off and
			// every item is written.
			return GetItems(filePath);
		}
		
		/// <summary>
		/// Writes the lines of GetFull; with tag names given, such as "Make", only their items.
		/// </summary>
		string GetItems(string filePath, params string[] tags)
		{
			// The Bitmap is disposed once its items are copied out, so the file is not kept open;
			// a path that is not a readable image throws.
			image			= new Bitmap(filePath);
			propertyItems	= image.PropertyItems;
			image.Dispose();
			outStr			= "";
			previousId		= 0;
			// Each name becomes its decimal id string through the table, e.g. "Make" becomes
			// "271". An unknown name becomes null and matches no id, so a call naming only unknown
			// tags returns an empty string, while an empty list keeps every item.
			string[] ids	= Array.ConvertAll(tags, IdDic.String2Dec);
			
			foreach(PropertyItem a in propertyItems)
			{
				// To set the constraint of infinite loop.
				// Tag ids are 16-bit, so a drop from the Exif ids to the GPS or thumbnail ids that
				// follow them does not stop the loop.
				if(previousId > 10000 && Math.Abs(previousId - a.Id) > ushort.MaxValue)
				{
					break;
				}
				
				previousId = a.Id;
				
				// Ids are compared as decimal strings because the table stores them as strings;
				// output follows the image's item order, not the order of the tags passed.
				if(ids.Length > 0 && Array.IndexOf(ids, a.Id.ToString()) < 0)
				{
					continue;
				}
				
				// To write ipdentification of this information.
				outStr += "*. " + IdDic.Dec2String(a.Id.ToString());
				outStr += " : ";
				// To write information is corresponding data type.
				switch(a.Type)
				{
					// Cases follow the Exif type numbers; a type with no case here, such as 7,
					// writes no value and leaves "description : " on its line. For type 1, the
					// bytes are written as decimal numbers, e.g. {2, 2, 0, 0} gives "2, 2, 0, 0".
					case 1:
						if(a.Len == 1)
						{
							outStr += a.Value[0].ToString();
						}
						else
						{
							outStr += String.Join(", ", a.Value);
						}
						break;
					case 2:
						// ASCII
						outStr += System.Text.Encoding.ASCII.GetString(a.Value);
						break;
					case 3:
						// The count is Len / 2, so an odd trailing byte is dropped and a Len of 0
						// writes nothing after the colon.
						ushort[] shortResult = new ushort[a.Len / 2];
						for(int i = 0; i < shortResult.Length; i++)
						{
							shortResult[i] = BitConverter.ToUInt16(a.Value, i * 2);
						}
						if(shortResult.Length == 1)
						{
							outStr += shortResult[0];
						}
						else
						{
							// Several values are written separated by ", ", as in the other
							// multi-value branches.
							outStr += String.Join(", ", shortResult);
						}
						break;
					case 4:
						// Each value takes 4 bytes; Len 8 gives two values, written like "a, b".
						uint[] intResult = new uint[a.Len / 4];
						for(int i = 0; i < intResult.Length; i++)
						{
							intResult[i] = BitConverter.ToUInt32(a.Value, i * 4);
						}
						if(intResult.Length == 1)
						{
							outStr += intResult[0];
						}
						else
						{
							outStr += String.Join(", ", intResult);
						}
						break;
					case 5:
						uint up, down;
						// Each rational takes 8 bytes, with the numerator first and the
						// denominator second. Bytes holding 1 and 250 print as "1/250", and the
						// fraction is not reduced, so 28 and 10 print as "28/10".
						Fraction[] ratResult = new Fraction[a.Len / 8];
						for(int i = 0; i < ratResult.Length; i++)
						{
							up   = BitConverter.ToUInt32(a.Value, i * 8);
							down = BitConverter.ToUInt32(a.Value, i * 8 + 4);
							ratResult[i] = new Fraction(up, down);
						}
						if(ratResult.Length == 1)
						{
							outStr += ratResult[0];
						}
						else
						{
							outStr += String.Join<Fraction>(", ", ratResult);
						}
						break;
					case 9:
						int[] sIntResult = new int[a.Len / 4];
						for(int i = 0; i < sIntResult.Length; i++)
						{
							sIntResult[i] = BitConverter.ToInt32(a.Value, i * 4);
						}
						if(sIntResult.Length == 1)
						{
							outStr += sIntResult[0];
						}
						else
						{
							outStr += String.Join(", ", sIntResult);
						}
						break;
					case 10:
						int s_up, s_down;
						// Both halves are read as signed, so an exposure bias stored as -1 and 3
						// prints as "-1/3"; Fraction widens them to long.
						Fraction[] s_ratResult = new Fraction[a.Len / 8];
						for(int i = 0; i < s_ratResult.Length; i++)
						{
							s_up   = BitConverter.ToInt32(a.Value, i * 8);
							s_down = BitConverter.ToInt32(a.Value, i * 8 + 4);
							s_ratResult[i] = new Fraction(s_up, s_down);
						}
						if(s_ratResult.Length == 1)
						{
							outStr += s_ratResult[0];
						}
						else
						{
							outStr += String.Join<Fraction>(", ", s_ratResult);
						}
						break;
				}
				// Every item ends with a newline, including items whose value came out empty.
				outStr = outStr + "\n";
			}
			// Only the ASCII branch can put NUL characters into the text. An ASCII value such as
			// "Canon\0" therefore ends up as "Canon\n\n", leaving a blank line after it.
			outStr = outStr.Replace("\0", "\n");
			
			return outStr;
		}
		
		/// <summary>
		/// Like GetExposure and GetDate, this returns GetFull's lines for its own tags alone, in
		/// GetFull's order: the camera's make and model.
		/// </summary>
		public string GetCamera(string filePath)
		{
			return GetItems(filePath, "Make", "Model");
		}
		
		public string GetExposure(string filePath)
		{
			// Sensitivity is requested by the table name PhotographicSensitivity, which is id
			// 34855.
			return GetItems(filePath, "ExposureTime", "FNumber", "PhotographicSensitivity", "ExposureBiasValue");
		}
		
		public string GetDate(string filePath)
		{
			return GetItems(filePath, "DateTimeOriginal");
		}
	}
	
	// fracion class
	public class Fraction
	{
		/// <summary>
		/// The fields are long, so the int and uint constructors both store without loss.
		/// </summary>
		long numerator;
		long denominator;
		
		/// <summary>
		/// Any pair is stored as given; a denominator of 0 is accepted and prints as "n/0".
		/// </summary>
		public Fraction(int up, int down)
		{
			numerator   = up;
			denominator = down;
		}
		public Fraction(uint up, uint down)
		{
			numerator   = up;
			denominator = down;
		}
		/// <summary>
		/// A whole number is stored with denominator 1, so ToString prints it without a slash.
		/// </summary>
		public Fraction(int one)
		{
			numerator   = one;
			denominator = 1;
		}
		
		/// <summary>
		/// A denominator of 1 prints only the numerator, e.g. 5/1 gives "5"; any other denominator
		/// gives "numerator/denominator", e.g. "1/60".
		/// </summary>
		public override string ToString()
		{
			if(denominator == 1)
			{
				return String.Format("{0}", numerator);
			}
			else
			{
				return String.Format("{0}/{1}", numerator, denominator);
			}
		}
	}
	
	// id <-> string convert class
	class IdDic
	{
		/// <summary>
		/// Each row holds four strings: a readable description, the tag name, the decimal id and
		/// the hex id (upper-case, no prefix). GetItems prints the description column, looked up by
		/// the decimal id, and the lookup methods below match these strings exactly.
		/// </summary>
		static string[,] typeDictionary = {
			{"Image width",							"ImageWidth",						"256",	"100"},
			{"Image height",						"ImageHeight",						"257",	"101"},
			{"Number of bits per component",		"BitPerSample",						"258",	"102"},
			{"Compression scheme",					"Compression",						"259",	"103"},
			{"Pixel composition",					"PhotometricInterpretation",		"262",	"106"},
			{"Orientation of image",				"Orientation",						"274",	"112"},
			{"Number of components",				"SamplesPerPixel",					"277",	"115"},
			{"Image data arrangement",				"PlanarConfiguration",				"284",	"11C"},
			{"Subsampling ratio of Y to C",			"YCbCrSubSampling",					"530",	"212"},
			{"Y and C positioning",					"YCbCrPositioning",					"531",	"213"}, 
			{"Image resolution in width direction",	"XResolution",						"282",	"11A"},
			{"Image resolution in height direction","YResolution",						"283",	"11B"},
			{"Unit of X and Y resolution",			"ResolutionUnit",					"296",	"128"},
			{"Image data location",					"StripOffsets",						"273",	"111"}, 
			{"Number of rows per strip",			"RowsPerStrip",						"278",	"116"}, 
			{"Bytes per compressed strip",			"StripByteCounts",					"279",	"117"},
			{"Offset to JPEG SOI",					"JPEGInterchangeFormat",			"513",	"201"},
			{"Bytes of JPEG data",					"JPEGInterchangeFormatLength",		"514",	"202"},
			{"Transfer function",					"TransferFunction",					"301",	"12D"},
			{"While point chromaticity",			"WhilePoint",						"318",	"13E"},
			{"Chromaticities of primaries",			"PrimaryChromaticities",			"319",	"13F"},
			{"Color space transformation matrix coefficients",	"YCbCrCoefficients",		"529",	"211"}, 
			{"Pair of black and white reference values","ReferenceBlackWhite",			"532",	"214"}, 
			{"File change date and time",			"DateTime",							"306",	"132"},
			{"Image title",							"ImageDescription",					"270",	"10E"},
			{"Image input equipment manufacturer",	"Make",								"271",	"10F"},
			{"Image input equipment model",			"Model",							"272",	"110"}, 
			{"Software used",						"Software",							"305",	"131"},
			{"Person who created the image",		"Artist",							"315",	"13B"},
			{"Copyright holder",					"Copyright",						"33432","8298"},
			{"Exif version",						"ExifVersion",						"36864","9000"},
			{"Supported Flashpix version",			"FlashpixVersion",					"40960","A000"},
			{"Color space information",				"ColorSpace",						"40961","A001"},
			{"Gamma",								"Gamma",							"42240","A500"},
			{"Meaning of each component",			"ComponentsConfiguration",			"37121","9101"}, 
			{"Image compression mode",				"CompressedBitsPerPixel",			"37122","9102"},
			{"Valid image width",					"PixelXDimension",					"40962","A002"},
			{"Valid image height",					"PixelYDimension",					"40963","A003"},
			{"Manufacturer notes",					"MakerNote",						"37500","927C"},
			{"User comments",						"UserComment",						"37510","9286"},
			{"Related audio file",					"RelatedSoundFile",					"40964","A004"},
			{"Date and time of original data generation",	"DateTimeOriginal",				"36867","9003"},
			{"Date and time of digital data generation",	"DateTimeDigitized",			"36868","9004"},
			{"DateTime subseconds",					"SubSecTime",						"37520","9290"},
			{"DateTimeOriginal subseconds",			"SubSecTimeOriginal",				"37521","9291"},
			{"DateTimeDigitized subseconds",		"SubSecTimeSigitized",				"37522","9292"},
			{"Unique image ID",						"ImageUniqueID",					"42016","A420"},
			{"Camera Owner Name",					"CameraOwnerName",					"42032","A430"},
			{"Body Serial Number",					"BodySerialNumber",					"42033","A431"},
			{"Lens Specification",					"LensSpecification",				"42034","A432"},
			{"Lens Make",							"LensMake",							"42035","A433"},
			{"Lens Model",							"LensModel",						"42036","A434"},
			{"Lens Serial Number",					"LensSerialNumber",					"42037","A435"},
			{"Exposure time",						"ExposureTime",						"33434","829A"},
			{"F number",							"FNumber",							"33437","829D"},
			{"Exposure program",					"ExposureProgram",					"34850","8822"},
			{"Spectral sensitivity",				"SpectralSensitivity",				"34852","8824"},
			{"Photographic Sensitivity",			"PhotographicSensitivity",			"34855","8827"},
			{"Optoelectric conversion factor",		"OECF",								"34856","8828"},
			{"Sensitivity Type",					"SensitivityType",					"34864","8830"},
			{"Standard Output Sensitivity",			"StandardOutputSensitivity",		"34865","8831"},
			{"Recommended ExposureIndex",			"RecommendedExposureIndex",			"34866","8832"},
			{"ISO Speed",							"ISOSpeed",							"34867","8833"},
			{"ISO Speed latitude yyy",				"ISOSpeedLatitudeyyy",				"34868","8834"},
			{"ISO Speed Latitude zzz",				"ISOSpeedLatitudezzz",				"34869","8835"},
			{"Shutter speed",						"ShutterSpeedValue",				"37377","9201"},
			{"Aperture",							"ApertureValue",					"37378","9202"},
			{"Brightness",							"BrightnessValue",					"37379","9203"},
			{"Exposure bias",						"ExposureBiasValue",				"37380","9204"},
			{"Maximum lens aperture",				"MaxApertureValue",					"37381","9205"},
			{"Subject distance",					"SubjectDistance",					"37382","9206"},
			{"Metering mode",						"MeteringMode",						"37383","9207"},
			{"Light source",						"LightSource",						"37384","9208"},
			{"Flash",								"Flash",							"37385","9209"},
			{"Lens focal length",					"FocalLength",						"37386","920A"},
			{"Subject area",						"SubjectArea",						"37396","9214"},
			{"Flash energy",						"FlashEnergy",						"41483","A20B"},
			{"Spatial frequency response",			"SpatialFrequencyResponse",			"41484","A20C"},
			{"Focal plane X resolusion",			"FocalPlaneXResolution",			"41486","A20E"},
			{"Focal plane Y resolution",			"FocalPlaneYResolution",			"41487","A20F"},
			{"Focal plane resolution unit",			"FocalPlaneResolutionUnit",			"41488","A210"},
			{"Subject location",					"SubjectLocation",					"41492","A214"},
			{"Exposure index",						"ExposureIndex",					"41493","A215"},
			{"Sensing method",						"SensingMethod",					"41495","A217"},
			{"File source",							"FileSource",						"41728","A300"},
			{"Scene type",							"SceneType",						"41729","A301"},
			{"CFA pattern",							"CFAPattern",						"41730","A302"},
			{"Custom image processing",				"CustomRendered",					"41985","A401"},
			{"Exposure mode",						"ExposureMode",						"41986","A402"},
			{"White balance",						"WhiteBalance",						"41987","A403"}, 
			{"Digital zoom ratio",					"DigitalZoomRatio",					"41988","A404"},
			{"Focal length in 35 mm film",			"FocalLengthIn35mmFilm",			"41989","A405"},
			{"Scene capture type",					"SceneCaptureType",					"41990","A406"},
			{"Gain control",						"GainControl",						"41991","A407"},
			{"Contrast",							"Contrast",							"41992","A408"},
			{"Saturation",							"Saturation",						"41993","A409"},
			{"Sharpness",							"Sharpness",						"41994","A40A"},
			{"Device settings description",			"DeviceSettingDescription",			"41995","A40B"},
			{"Subject distance range",				"SubjectDistanceRange",				"41996","A40C"},
		};
			

		/// <summary>
		/// The scan covers every row without stopping, so if two rows shared an id the later one
		/// would win. For example, "271" gives "Image input equipment manufacturer".
		/// </summary>
		public static string Dec2String(string dec)
		{
			string result = null;
			for(int i = 0; i < typeDictionary.GetLength(0); i++)
			{
				if(dec == typeDictionary[i, 2])
				{
					result = typeDictionary[i, 0];
				}
			}
			
			// An id missing from the table returns null.
			return result;
		}
		/// <summary>
		/// The match is exact, so "10F" finds the Make row, while "10f" or "0x10F" returns null.
		/// </summary>
		public static string Hex2String(string hex)
		{
			string result = null;
			for(int i = 0; i < typeDictionary.GetLength(0); i++)
			{
				if(hex == typeDictionary[i, 3])
				{
					result = typeDictionary[i, 0];
				}
			}
		
			return result;
		}
		/// <summary>
		/// Matching is case-sensitive: "Make" gives "271", but "make" gives null, which GetItems
		/// then treats as a name that matches nothing.
		/// </summary>
		public static string String2Dec(string str)
		{
			string result = null;
			for(int i = 0; i < typeDictionary.GetLength(0); i++)
			{
				if(str == typeDictionary[i, 1])
				{
					result = typeDictionary[i, 2];
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the hex column for a tag name, e.g. "Make" gives "10F", or null when the name is
		/// not in the table.
		/// </summary>
		public static string String2Hex(string str)
		{
			string result = null;
			for(int i = 0; i < typeDictionary.GetLength(0); i++)
			{
				if(str == typeDictionary[i, 1])
				{
					result = typeDictionary[i, 3];
				}
			}
		    
			return result;
		}
	}
}
