using System;
using System.Xml.Serialization;

namespace BraleLor
{
	/// <summary>
	/// Summary description for RayTraceSettings.
	/// </summary>
	/// <remarks>
	/// This class contains all settings and hooks neccessary for raytracing. By instantiating and filling out its values, a raytracer can approach nearly all raytracing necessities.
	/// </remarks>
	[Serializable()]
	public class RayTraceSettings
	{
		/// <summary>
		/// Whether or not antialiasing is enabled by default.
		/// </summary>
		public bool AntiAliasDefault;

		/// <summary>
		/// The number of subpixels to use by default
		/// </summary>
		public int SubPixelsDefault;

		/// <summary>
		/// The number of noninfinite trace lines to use by default
		/// </summary>
		public int TraceLevelsDefault;

		/// <summary>
		/// Whether or not to antialias this render
		/// </summary>
		/// <remarks>If this member is true then antialiasing will be performed (SubPixels*SubPixels rays will be tried per pixel) in order to create a smoother image, If it is false then the center of the pixel to be rendered is the only ray taken.</remarks>
		public bool AntiAlias;

		/// <summary>
		/// The number of subpixels in which to traverse (if AntiAlias is true)
		/// </summary>
		/// <remarks>If the AntiAlias member is true, then this member specifies how fine the sampling should be done. In fact SubPixels ^ 2 number of rays will be tried for each pixel. WARNING! Using this member will make rendering SubPixels^2 longer!</remarks>
		public int SubPixels;

		/// <summary>
		/// The width of the destination image (in pixels i.e. ScreenWidth / M, where M is the actual image width. Refer to AspectRatio for a clearer example)
		/// </summary>
		public int ImageWidth;

		/// <summary>
		/// The height of the destination image (in pixels i.e. WindowHeight / M, where M is the actual image height. Refer to AspectRatio for a clearer example)
		/// </summary>
		public int ImageHeight;

		/// <summary>
		/// The ratio between ImageWidth and ImageHeight.
		/// </summary>
		/// <remarks>
		/// This is a formula generalizing all raytracing results: ImageWidth / ImageHeight = Width of viewplane / Height of viewplane = the ratio of ImageWidth to ImageHeight = AspectRatio. In other words if you wish to take a one to one scaleable picture of the image just set AspectRatio to 1 (width and height of the image is the same) and the viewing window to a square. If you wish to take a more rectangular image then set the Width/Height of the viewplane to the same ratio as ImageWidth and ImageHeight as well as the AspectRatio.
		/// </remarks>
		public float AspectRatio;

		/// <summary>
		/// The maximum number of levels a trace is to recursively traverse.
		/// </summary>
		public int TraceLevels;

		/// <summary>
		/// The maximum magnitude of vectors used in raytracing.
		/// </summary>
		/// <remarks>
		/// vectors are the primary mathematical structures in raytracing. any integer over one billion should be typical.
		/// </remarks>
		public float MaxDepth;

		/// <summary>
		/// The engine resolution.
		/// </summary>
		/// <remarks>
		/// Any float that is less than this is considered zero by the raytracing engine.
		/// </remarks>
		public float Epsilon;

		public void LoadDefaults()
		{
			// Each default and its working value start equal. The Default fields keep the starting
			// values if the working ones are edited.
			AntiAliasDefault = AntiAlias = false;
			SubPixelsDefault = SubPixels = 4;
			TraceLevelsDefault = TraceLevels = 10;
			ImageWidth = 640;
			ImageHeight = 480;
			// The float cast prevents integer division. 640 / 480 would give 1, while 640 / 480f
			// gives about 1.333.
			AspectRatio = ImageWidth / (float)ImageHeight;
			// Distances at or beyond this are treated as unbounded.
			MaxDepth = 1E+10f;
			// Values below this count as zero, for example to reject self-intersections just off a
			// surface.
			Epsilon = 1E-06f;
		}
	}
}
