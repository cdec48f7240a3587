using System;
using System.ComponentModel;

namespace BraleLor
{
	/// <summary>
	/// A vector of three floats, used for points, directions and normals.
	/// </summary>
	/// <remarks>
	/// A class, not a struct: shapes and transforms write results into vectors they are handed, and
	/// the in-place methods change this instance, while the operators return new vectors.
	/// </remarks>
	[Serializable()]
	[TypeConverter(typeof(VectorConverter))]
	public class Vector3f : ICloneable
	{
		private float m_x;
		private float m_y;
		private float m_z;

		/// <summary>
		/// Constructs the zero vector.
		/// </summary>
		public Vector3f()
		{
		}
		/// <summary>
		/// Constructs a vector with the given components.
		/// </summary>
		public Vector3f(float X,float Y,float Z)
		{
			m_x = X;
			m_y = Y;
			m_z = Z;
		}
		/// <summary>
		/// Constructs a copy of the given vector.
		/// </summary>
		public Vector3f(Vector3f V) : this(V.X,V.Y,V.Z)
		{
		}

		[Category("Vector")]
		[Description("X component")]
		public float X
		{
			get {return m_x;}
			set {m_x = value;}
		}
		[Category("Vector")]
		[Description("Y component")]
		public float Y
		{
			get {return m_y;}
			set {m_y = value;}
		}
		[Category("Vector")]
		[Description("Z component")]
		public float Z
		{
			get {return m_z;}
			set {m_z = value;}
		}

		/// <summary>
		/// The length of the vector.
		/// </summary>
		[Browsable(false)]
		public float Magnitude
		{
			get {return (float)Math.Sqrt(MagnitudeSquared);}
		}
		/// <summary>
		/// The squared length of the vector, which needs no square root.
		/// </summary>
		[Browsable(false)]
		public float MagnitudeSquared
		{
			get {return m_x*m_x + m_y*m_y + m_z*m_z;}
		}

		public void Add(Vector3f V)
		{
			m_x += V.X;
			m_y += V.Y;
			m_z += V.Z;
		}
		public void Subtract(Vector3f V)
		{
			m_x -= V.X;
			m_y -= V.Y;
			m_z -= V.Z;
		}
		public void Multiply(float Scale)
		{
			m_x *= Scale;
			m_y *= Scale;
			m_z *= Scale;
		}
		public void Divide(float Scale)
		{
			m_x /= Scale;
			m_y /= Scale;
			m_z /= Scale;
		}
		/// <summary>
		/// Scales this vector to unit length. The zero vector has no direction: float division
		/// does not throw, so it becomes NaN.
		/// </summary>
		public void Normalize()
		{
			Divide(Magnitude);
		}

		/// <summary>
		/// Returns a new unit vector in the direction of V; V itself is left unchanged.
		/// </summary>
		public static Vector3f Normalize(Vector3f V)
		{
			Vector3f N = new Vector3f(V);
			N.Normalize();
			return N;
		}
		public static float Dot(Vector3f A,Vector3f B)
		{
			return A.X*B.X + A.Y*B.Y + A.Z*B.Z;
		}
		/// <summary>
		/// The unit normal (B-A)x(C-A) of the triangle A, B, C; zero when the points are collinear.
		/// </summary>
		public static Vector3f Normal(Vector3f A,Vector3f B,Vector3f C)
		{
			Vector3f U = B - A;
			Vector3f V = C - A;
			Vector3f N = new Vector3f(U.Y*V.Z - U.Z*V.Y, U.Z*V.X - U.X*V.Z, U.X*V.Y - U.Y*V.X);
			if(N.MagnitudeSquared > 0.0f)
				N.Normalize();
			return N;
		}
		/// <summary>
		/// The unsigned angle between A and B, from 0 to π.
		/// </summary>
		public static float AngleRadians(Vector3f A,Vector3f B)
		{
			// Rounding can push the cosine just past ±1, where Acos would return NaN.
			float cosine = Dot(A,B) / (A.Magnitude * B.Magnitude);
			return (float)Math.Acos(Math.Max(-1.0f,Math.Min(1.0f,cosine)));
		}

		public static Vector3f operator +(Vector3f A,Vector3f B)
		{
			return new Vector3f(A.X + B.X, A.Y + B.Y, A.Z + B.Z);
		}
		public static Vector3f operator -(Vector3f A,Vector3f B)
		{
			return new Vector3f(A.X - B.X, A.Y - B.Y, A.Z - B.Z);
		}
		public static Vector3f operator -(Vector3f V)
		{
			return new Vector3f(-V.X, -V.Y, -V.Z);
		}
		public static Vector3f operator *(Vector3f V,float Scale)
		{
			return new Vector3f(V.X*Scale, V.Y*Scale, V.Z*Scale);
		}

		/// <summary>
		/// Produces, for example, "1.7, -1, 3.3", a form that VectorConverter reads back.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}, {1}, {2}",m_x,m_y,m_z);
		}

		#region ICloneable Members

		public object Clone()
		{
			return new Vector3f(this);
		}

		#endregion
	}
}
