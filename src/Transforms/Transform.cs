using System;
using System.ComponentModel;
using BraleLor;

namespace BraleLor.Transforms
{
	/// <summary>
	/// Summary description for Transform.
	/// </summary>
	/// 
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Transform : ICloneable
	{
		protected Matrix4x4f m_matrix = new Matrix4x4f();
		protected string m_name = null;

		/// <summary>
		/// If no matrix is passed, an identity matrix is used
		/// </summary>
		public Transform()
		{
			// identity matrix
			m_matrix.ClearIdentity();
		}

		/// <summary>
		/// The matrix is stored as given, so the caller still shares it.
		/// </summary>
		public Transform( Matrix4x4f Matrix )
		{
			m_matrix = Matrix;
		}

		[Description("Transformation matrix")]
		[Category("Transform")]
		[ReadOnly(false)]
		[Editable]
		public virtual Matrix4x4f Matrix
		{
			get { return m_matrix; }
			set { m_matrix = value; }
		}

		[Description("A user-assigned name for this transformation")]
		[Category("Transform")]
		[Editable]
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

        /// <summary>
        /// Given an axis of rotation N, and a rotational value A in 
        /// counter-clockwise radians, generate a rotation matrix that
        /// performs this rotation. This rotation matrix should be used
        /// with column-order vectors, and post-multiplication. 
        /// 
        /// A = 3X3 matrix
        /// N = Normalized 3X1 vector
        /// 
        /// // make sure N is a normalized vector
		/// λ = 1/sqrt( n1 * n1 + n2 * n2 + n3 * n3 ) 
		/// n1 = λ * nx 
		/// n2 = λ * ny 
		/// n3 = λ * nz 
	    /// 
        /// // create the 3X3 rotation matrix, A
        /// a11 = n1 * n1 + cos( t ) * ( 1 - n1 * n1 )
        /// a21 = n1 * n2 * ( 1 - cos( t ) ) + n3 * sin( t )
        /// a31 = n1 * n3 * ( 1 - cos( t ) ) - n2 * sin( t ) 
        /// a12 = n1 * n2 * ( 1 - cos( t ) ) - n3 * sin( t ) 
        /// a22 = n2 * n2 + cos( t ) * ( 1 - n2 * n2 ) 
        /// a32 = n2 * n3 * ( 1 - cos( t ) ) + n1 * sin( t ) 
        /// a13 = n1 * n3 * ( 1 - cos( t ) ) + n2 * sin( t ) 
        /// a23 = n2 * n3 * ( 1 - cos( t ) ) - n1 * sin( t ) 
        /// a33 = n3 * n3 + cos( t ) * ( 1 - n3 * n3 ) 
        /// 
        /// </summary>
        public static Transform ComputeAxisRotationTransform( Vector3f Axis, float AngleRadians )
        {
			// Builds Rodrigues' rotation about Axis. For example, Axis (0,0,1) with angle π/2
			// gives [0,-1,0; 1,0,0; 0,0,1] in the top-left block. A zero-length Axis cannot be
			// normalized.
			Transform T = new Transform();
			Matrix4x4f matrix = T.Matrix;

			matrix.ClearIdentity();

            Vector3f normal = Vector3f.Normalize( Axis );

            // precompute some values for performance
			float CosT = (float)System.Math.Cos( AngleRadians );
			float SinT = (float)System.Math.Sin( AngleRadians );

			// build actual rotation matrix
			matrix[0,0] = normal.X * normal.X + CosT * ( 1 - normal.X * normal.X );
			matrix[1,0] = normal.X * normal.Y * ( 1 - CosT ) + normal.Z * SinT;
			matrix[2,0] = normal.X * normal.Z * ( 1 - CosT ) - normal.Y * SinT;

			matrix[0,1] = normal.X * normal.Y * ( 1 - CosT ) - normal.Z * SinT; 
			matrix[1,1] = normal.Y * normal.Y + CosT * ( 1 - normal.Y * normal.Y );
			matrix[2,1] = normal.Y * normal.Z * ( 1 - CosT ) + normal.X * SinT;

			matrix[0,2] = normal.X * normal.Z * ( 1 - CosT ) + normal.Y * SinT;
			matrix[1,2] = normal.Y * normal.Z * ( 1 - CosT ) - normal.X * SinT;
			matrix[2,2] = normal.Z * normal.Z + CosT * ( 1 - normal.Z * normal.Z );

			return T;
        }

		/// <summary>
		/// The matrix product T1·T2, so with column vectors T2 applies first.
		/// </summary>
		public static Transform operator*( Transform T1, Transform T2 )
		{
			return new Transform( T1.Matrix * T2.Matrix );
		}

		#region ICloneable Members
		/// <summary>
		/// Creates an instance of the runtime type through its parameterless constructor and then
		/// copies the matrix. The name is not copied.
		/// </summary>
		public virtual object Clone()
		{
			Type t = this.GetType();
			Transform retVal = (Transform)Activator.CreateInstance( t );
			retVal.m_matrix = (Matrix4x4f)m_matrix.Clone();
			return retVal;
		}
		#endregion

		public override string ToString()
		{
			if( m_name != null && m_name.Length > 0 )
				return m_name;
			else
				return "Custom Transformation";
		}

	}
}
