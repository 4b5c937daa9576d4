using System;
using EXIF_MIRINOR;

namespace Example
{
	/// <summary>
	/// Does a COM client's part: creates the component and prints what it returns for each image path.
	/// </summary>
	class Program
	{
		static void Main(string[] args)
		{
			ExifMIRINOR exif = new ExifMIRINOR();
			foreach(string path in args)
			{
				Console.WriteLine("== GetFull " + path);
				Console.WriteLine(exif.GetFull(path));
				Console.WriteLine("== GetCamera");
				Console.WriteLine(exif.GetCamera(path));
				Console.WriteLine("== GetExposure");
				Console.WriteLine(exif.GetExposure(path));
				Console.WriteLine("== GetDate");
				Console.WriteLine(exif.GetDate(path));
			}
		}
	}
}
