/*
 * Holds the data one render reads: a camera, lists of shapes, lights and materials, and the
 * ambient and background colours. Each field starts with a default, so a new Scene already has a
 * camera, a black background and grey ambient light but no shapes or lights. The three lists have
 * getters only, so callers fill them in place rather than replacing them. Being untyped
 * ArrayLists, they accept objects of any type.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace BraleLor.Raytracer
{
	/// <summary>
	/// Everything a render needs: the camera, the shapes, the lights and the materials in use.
	/// </summary>
	[Serializable]
	public class Scene
	{
		private Camera m_camera = new Camera();
		private ArrayList m_shapes = new ArrayList();
		private ArrayList m_lights = new ArrayList();
		private ArrayList m_materials = new ArrayList();
		private Color4f m_ambientLight = new Color4f(0.2f,0.2f,0.2f);
		private Color4f m_backgroundColor = new Color4f(0.0f,0.0f,0.0f);

		[Category("Scene")]
		[Description("The camera the scene is seen through")]
		[Editable]
		public Camera Camera
		{
			get {return m_camera;}
			set {m_camera = value;}
		}
		[Category("Scene")]
		[Description("The shapes in the scene")]
		public ArrayList Shapes
		{
			get {return m_shapes;}
		}
		[Category("Scene")]
		[Description("The lights in the scene")]
		public ArrayList Lights
		{
			get {return m_lights;}
		}
		[Category("Scene")]
		[Description("The materials in use; their solid textures are rebuilt before each render")]
		public ArrayList Materials
		{
			get {return m_materials;}
		}
		[Category("Scene")]
		[Description("Light that reaches every surface, scaling its colour")]
		[Editable]
		public Color4f AmbientLight
		{
			get {return m_ambientLight;}
			set {m_ambientLight = value;}
		}
		[Category("Scene")]
		[Description("Colour of a ray that hits nothing")]
		[Editable]
		public Color4f BackgroundColor
		{
			get {return m_backgroundColor;}
			set {m_backgroundColor = value;}
		}
	}
}
