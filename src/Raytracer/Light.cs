using System;
using System.ComponentModel;

namespace BraleLor.Raytracer
{
	/// <summary>
	/// A point light with no attenuation.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Light
	{
		/// <summary>
		/// Phong exponent: the higher, the smaller and sharper the highlight.
		/// </summary>
		private const double SpecularExponent = 20.0;

		private Vector3f m_position = new Vector3f();
		private Color4f m_color = new Color4f(1.0f,1.0f,1.0f);

		/// <summary>
		/// Constructs a white light at the origin.
		/// </summary>
		public Light()
		{
		}
		/// <summary>
		/// Constructs a light of the given colour at the given position.
		/// </summary>
		public Light(Vector3f Position,Color4f Color)
		{
			m_position = Position;
			m_color = Color;
		}

		[Category("Light")]
		[Description("Position of the light")]
		[Editable]
		public Vector3f Position
		{
			get {return m_position;}
			set {m_position = value;}
		}
		[Category("Light")]
		[Description("Colour of the light")]
		[Editable]
		public Color4f Color
		{
			get {return m_color;}
			set {m_color = value;}
		}

		/// <summary>
		/// Lambert's cosine law: the cosine between the unit vector to the light and the surface
		/// normal, never below 0.
		/// </summary>
		public float GetDiffuseIntensity(Vector3f ToLight,Vector3f Normal,float Distance)
		{
			return Math.Max(0.0f,Vector3f.Dot(ToLight,Normal));
		}

		/// <summary>
		/// Phong's highlight: the material's SpecularAmount times the cosine between the unit vector
		/// to the light and the reflected view direction, raised to SpecularExponent; 0 where that
		/// cosine is negative.
		/// </summary>
		public float GetSpecularIntensity(Vector3f ToLight,Vector3f ReflectionDirection,Vector3f Normal,float Distance,Material Material)
		{
			float cosine = Vector3f.Dot(ToLight,Vector3f.Normalize(ReflectionDirection));
			if(cosine < 0.0f)
				return 0.0f;
			return Material.SpecularAmount * (float)Math.Pow(cosine,SpecularExponent);
		}
	}
}
