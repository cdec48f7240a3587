using System;
using System.ComponentModel;

using BraleLor.Materials;

namespace BraleLor.Raytracer
{
	/// <summary>
	/// Surface properties of a shape: its colour, how much it reflects, how much light passes
	/// through it and how it bends that light.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Material
	{
		private Color4f m_color = new Color4f(1.0f,1.0f,1.0f);
		private float m_reflectivity = 0.0f;
		private float m_opacity = 1.0f;
		private float m_refractionIndex = 1.0f;
		private float m_specularAmount = 0.0f;
		private SolidTexture m_solidTexture = null;

		/// <summary>
		/// A new white, matt, opaque material on each call, so shapes given the default never share
		/// one instance.
		/// </summary>
		public static Material DefaultMaterial
		{
			get {return new Material();}
		}

		[Category("Material")]
		[Description("Colour of the surface")]
		[Editable]
		public Color4f Color
		{
			get {return m_color;}
			set {m_color = value;}
		}
		[Category("Material")]
		[Description("Share of the colour taken from the reflection (0 = none, 1 = a mirror)")]
		[Editable]
		public float Reflectivity
		{
			get {return m_reflectivity;}
			set {m_reflectivity = value;}
		}
		[Category("Material")]
		[Description("1 = opaque, 0 = fully transparent")]
		[Editable]
		public float Opacity
		{
			get {return m_opacity;}
			set {m_opacity = value;}
		}
		[Category("Material")]
		[Description("Index of refraction of the material (1 = no bending)")]
		[Editable]
		public float RefractionIndex
		{
			get {return m_refractionIndex;}
			set {m_refractionIndex = value;}
		}
		[Category("Material")]
		[Description("Strength of the specular highlight (0 = none)")]
		[Editable]
		public float SpecularAmount
		{
			get {return m_specularAmount;}
			set {m_specularAmount = value;}
		}
		[Category("Material")]
		[Description("Solid texture that colours the surface, or none for a plain colour")]
		[Editable]
		public SolidTexture SolidTexture
		{
			get {return m_solidTexture;}
			set {m_solidTexture = value;}
		}
	}
}
