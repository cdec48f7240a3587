namespace BraleLor
{
	/// <summary>
	/// Summary description for ImageSize.
	/// </summary>
	public struct ImageSize
	{
		/// <summary>
		/// Create an image size object set to the specified width and height
		/// </summary>
		/// <param name="Width">Specifies the width of the image</param>
		/// <param name="Height">Specifies the height of the image</param>
		public ImageSize(int Width,int Height)
		{
			// No check is made: zero or negative sizes are stored as given. The default struct
			// value is 0 x 0.
			this.Width = Width;
			this.Height = Height;
		}

		/// <summary>
		/// The width of the image in pixels
		/// </summary>
		public int Width;

		/// <summary>
		/// The height of the image in pixels
		/// </summary>
		public int Height;

		public override string ToString()
		{
			// Produces, for example, "640 x 480".
			return Width.ToString() + " x " + Height.ToString();
		}
	}
}
