using System;

using BraleLor.Primitives;

namespace BraleLor.Raytracer
{
	/// <summary>
	/// A ray: a start point and a direction, with what the tracer knows of the medium it travels
	/// through.
	/// </summary>
	/// <remarks>
	/// The vectors are held, not copied, so a shape can write an object-space ray into a Ray it keeps
	/// for that purpose.
	/// </remarks>
	public class Ray
	{
		private Vector3f m_start;
		private Vector3f m_direction;
		private bool m_inside = false;
		private float m_refractionIndex = 1.0f;
		private Shape m_previousShape = null;

		/// <summary>
		/// Constructs a ray whose start and direction are zero vectors, ready to be written into.
		/// </summary>
		public Ray() : this(new Vector3f(),new Vector3f())
		{
		}
		/// <summary>
		/// Constructs a ray from the given start point and direction.
		/// </summary>
		public Ray(Vector3f Start,Vector3f Direction)
		{
			m_start = Start;
			m_direction = Direction;
		}

		/// <summary>
		/// The point the ray starts from
		/// </summary>
		public Vector3f Start
		{
			get {return m_start;}
			set {m_start = value;}
		}
		/// <summary>
		/// The direction the ray travels in
		/// </summary>
		public Vector3f Direction
		{
			get {return m_direction;}
			set {m_direction = value;}
		}
		/// <summary>
		/// Set by a shape's DistanceToHit when the ray starts inside that shape.
		/// </summary>
		public bool Inside
		{
			get {return m_inside;}
			set {m_inside = value;}
		}
		/// <summary>
		/// Refraction index of the medium the ray travels through; 1 unless set.
		/// </summary>
		public float RefractionIndex
		{
			get {return m_refractionIndex;}
			set {m_refractionIndex = value;}
		}
		/// <summary>
		/// The shape a refracted ray passed into, or null.
		/// </summary>
		public Shape PreviousShape
		{
			get {return m_previousShape;}
			set {m_previousShape = value;}
		}
	}
}
