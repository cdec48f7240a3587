using System;
using System.Drawing;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing.Design;

namespace BraleLor
{
	/// <summary>
	/// Summary description for Color4f.
	/// </summary>
	
	[Serializable()]
	[TypeConverter(typeof(ColorConverter))]
	[Editor(typeof(ColorPropertyEditor),typeof(UITypeEditor))]	
	public class Color4f : ICloneable
	{
		/// <summary>
		/// Primary constructor. Initializes to black.
		/// </summary>
		public Color4f()
		{
			// Components are plain floats with no range limit; only the clamping paths hold them
			// to 0..1.
			Red = Green = Blue = 0.0f;
		}
		/// <summary>
		/// Constructor for setting a color.
		/// </summary>
		/// <param name="Red">The fractional amount of red where 0 is none and 1 is maximum.</param>
		/// <param name="Green">The fractional amount of green where 0 is none and 1 is maximum.</param>
		/// <param name="Blue">The fractional amount of blue where 0 is none and 1 is maximum.</param>
		public Color4f(float Red,float Green,float Blue)
		{
			this.Red = Red;
			this.Green = Green;
			this.Blue = Blue;
		}
		/// <summary>
		/// Constructor for setting a color from a System.Drawing.Color.
		/// </summary>
		public Color4f(Color SysColor)
		{
			this.SysColor = SysColor;
		}
		public static Color4f operator +(Color4f C1,Color4f C2)
		{
			return new Color4f(C1.Red + C2.Red, C1.Green + C2.Green, C1.Blue + C2.Blue);
		}
		public static Color4f operator +(Color4f C1,float Intensity)
		{
			// The operators work on a copy, so neither operand changes. The Add, Multiply and
			// similar methods below change this instance instead.
			Color4f TheColor = (Color4f)C1.Clone();
			TheColor.Red += Intensity;
			TheColor.Green += Intensity;
			TheColor.Blue += Intensity;

			return TheColor;
		}
		public static Color4f operator -(Color4f C1,Color4f C2)
		{
			return new Color4f(C1.Red - C2.Red, C1.Green - C2.Green, C1.Blue - C2.Blue);
		}
		public static Color4f operator -(Color4f C1,float Intensity)
		{
			Color4f TheColor = (Color4f)C1.Clone();
			TheColor.Red -= Intensity;
			TheColor.Green -= Intensity;
			TheColor.Blue -= Intensity;

			return TheColor;
		}
		public static Color4f operator *(Color4f C,float Scale)
		{
			Color4f TheColor = (Color4f)C.Clone();
			TheColor.Red *= Scale;
			TheColor.Green *= Scale;
			TheColor.Blue *= Scale;
			return TheColor;
		}
		/// <summary>
		/// Per-channel product, as used when filtering light by a surface colour: (1, 0.5, 0) *
		/// (0.5, 0.5, 0.5) gives (0.5, 0.25, 0).
		/// </summary>
		public static Color4f operator *(Color4f C,Color4f ColorScale)
		{
			Color4f TheColor = (Color4f)C.Clone();
			TheColor.Red *= ColorScale.Red;
			TheColor.Green *= ColorScale.Green;
			TheColor.Blue *= ColorScale.Blue;
			return TheColor;
		}
		public static Color4f operator /(Color4f C,float Scale)
		{
			Color4f TheColor = (Color4f)C.Clone();
			// A Scale of zero gives infinities or NaN, since float division does not throw.
			TheColor.Red /= Scale;
			TheColor.Green /= Scale;
			TheColor.Blue /= Scale;
			return TheColor;
		}
		public static implicit operator Color4f(Color Color)
		{
			return new Color4f(Color);
		}
		public static implicit operator Color(Color4f Color)
		{
			return Color.SysColor;
		}

		public void Add(Color4f Color)
		{
			Red += Color.Red;
			Green += Color.Green;
			Blue += Color.Blue;
		}
		public void Add(float Val)
		{
			Red += Val;
			Green += Val;
			Blue += Val;
		}
		public void Subtract(Color4f Color)
		{
			Red -= Color.Red;
			Green -= Color.Green;
			Blue -= Color.Blue;
		}
		public void Multiply(float Scale)
		{
			Red *= Scale;
			Green *= Scale;
			Blue *= Scale;
		}
		public void Multiply(Color4f Color)
		{
			Red *= Color.Red;
			Green *= Color.Green;
			Blue *= Color.Blue;
		}
		public void Divide(float Scale)
		{
			Red /= Scale;
			Green /= Scale;
			Blue /= Scale;
		}
		public void Clamp()
		{
			if(Red > 1.0f) Red = 1.0f;
			else if(Red < 0.0f) Red = 0.0f;

			if(Blue > 1.0f) Blue = 1.0f;
			else if(Blue < 0.0f) Blue = 0.0f;

			if(Green > 1.0f) Green = 1.0f;
			else if(Green < 0.0f) Green = 0.0f;
		}
		public void Clamp(float Min,float Max)
		{
			if(Red > Max) Red = Max;
			else if(Red < Min) Red = Min;

			if(Blue > Max) Blue = Max;
			else if(Blue < Min) Blue = Min;

			if(Green > Max) Green = Max;
			else if(Green < Min) Green = Min;
		}

		/// <summary>
		/// Gets the hue value of the color fractionally. FROM 0 TO 1.
		/// </summary>
		public float Hue
		{
			// GetHue returns degrees from 0 to 360; dividing by 360 brings it to 0..1, so 180
			// degrees becomes 0.5.
			get {return SysColor.GetHue()/360.0f;}
		}
		/// <summary>
		/// Gets the saturation of the color fractionally. FROM 0 TO 1.
		/// </summary>
		public float Saturation
		{
			get {return SysColor.GetSaturation();}
		}
		/// <summary>
		/// Gets the brightness of the color fractionally. FROM 0 TO 1.
		/// </summary>
		public float Brightness
		{
			get {return SysColor.GetBrightness();}
		}

		/// <summary>
		/// Creates a color from hue, saturation and brightness, all FROM 0 TO 1, the scale of the
		/// Hue, Saturation and Brightness properties. A hue of 1 wraps round to 0 (red).
		/// </summary>
		public static Color4f FromHSB(float Hue,float Saturation,float Brightness)
		{
			// The hue circle has six sectors; in each one channel is at full brightness, one at the
			// minimum and one ramps between them.
			float h = (Hue - (float)Math.Floor(Hue)) * 6.0f;
			int sector = (int)h % 6;
			float f = h - (int)h;
			float p = Brightness * (1.0f - Saturation);
			float q = Brightness * (1.0f - Saturation * f);
			float t = Brightness * (1.0f - Saturation * (1.0f - f));
			switch(sector)
			{
				case 0: return new Color4f(Brightness,t,p);
				case 1: return new Color4f(q,Brightness,p);
				case 2: return new Color4f(p,Brightness,t);
				case 3: return new Color4f(p,q,Brightness);
				case 4: return new Color4f(t,p,Brightness);
				default: return new Color4f(Brightness,p,q);
			}
		}

		[XmlIgnore()]
		[Category("General")]
		[Description("Color")]
		[ReadOnly(true)]
		[Browsable(false)]
		public Color SysColor
		{
			get 
			{
				// Reading SysColor clamps this instance's own components in place, so values above
				// 1 are lost after any read. This also happens through ToString, Hue and the
				// implicit conversion to Color.
				Clamp();
				// Truncating, not rounding: 0.5 * 255 = 127.5 becomes 127. Alpha is always opaque.
				return Color.FromArgb(0xFF,(int)(Red*255.0),(int)(Green*255.0),(int)(Blue*255.0));
			}
			set 
			{
				// Byte channels map to 0..1, so 255 becomes 1.0 and 128 becomes about 0.502.
				Red = value.R/255.0f;
				Green = value.G/255.0f;
				Blue = value.B/255.0f;
			}
		}
		[Category("Color")]
		[Description("Byte-representation of red amount")]
		public int R
		{
			// Truncates like SysColor but without clamping first. Here the byte cast of an
			// out-of-range value is not held to 0..255.
			get {return (byte)(Red*255);}
			// The setter clamps, so 300 is stored as 1.0 and -5 as 0.0.
			set {Red = value/255.0f; Clamp();}
		}
		[Category("Color")]
		[Description("Byte-representation of green amount")]
		public int G
		{
			get {return (byte)(Green*255);}
			set {Green = value/255.0f; Clamp();}
		}
		[Category("Color")]
		[Description("Byte-representation of blue amount")]
		public int B
		{
			get {return (byte)(Blue*255);}
			set {Blue = value/255.0f; Clamp();}
		}

		public float Red,Green,Blue;

		public override bool Equals(object obj)
		{
			if(obj is Color4f)
			{
				Color4f c = (Color4f)obj;
				// Exact float comparison: colours that differ by rounding are not equal.
				return c.Red == Red && c.Green == Green && c.Blue == Blue;
			}
			else return false;
		}

		public override int GetHashCode()
		{
			return ( Red.GetHashCode() * 31 + Green.GetHashCode() ) * 31 + Blue.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format("{0} {1} {2}",SysColor.R,SysColor.G,SysColor.B);
		}

 		#region ICloneable Members

		public object Clone()
		{
			// A new instance with the same components; components are value types, so the copy
			// shares nothing.
			return new Color4f(Red,Green,Blue);
		}

		#endregion
	}
}
