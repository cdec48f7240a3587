using System;
using System.ComponentModel;
using BraleLor;

namespace BraleLor.Transforms
{
	/// <summary>
	/// Summary description for Rotate.
	/// </summary>
	/// 
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Rotate : Transform, ICloneable 
	{
		private const float PI2 = (float)System.Math.PI * 2.0f;

		private float m_degrees = 0.0f;
		private float m_radians = 0.0f;
		private Axis m_axis = Axis.Z;

		/// <summary>
		/// Default c'tor
		/// </summary>
		public Rotate()
		{
			m_axis = Axis.Z;
			ComputeMatrix();
		}

		/// <summary>
		/// Rotate given amount along the z axis
		/// </summary>
		public Rotate( float Degree )
		{
			m_degrees = Degree;
			m_radians = m_degrees * PI2 / 360.0f ;
			m_axis = Axis.Z;
			ComputeMatrix();
		}

		/// <summary>
		/// Rotate given amount along a given axis
		/// </summary>
		public Rotate( float Degree, Axis Axis )
		{
			m_axis = Axis;
			m_degrees = Degree;
			m_radians = m_degrees * PI2 / 360.0f ;
			ComputeMatrix();
		}

		/// <summary>
		/// The matrix is read-only in the property grid because it is derived from the axis and the
		/// angle.
		/// </summary>
		[ReadOnly(true)]
		public override Matrix4x4f Matrix
		{
			get { return base.Matrix; }
		}

		[Description("Axis around which to rotate")]
		[Category("Rotate")]
		[Editable]
		public Axis RotationAxis
		{
			get { return m_axis; }
			set 
			{ 
				m_axis = value; 
				ComputeMatrix();
			}
		}

		[Editable]
		[Category("Rotate")]
		[Description("Amount of rotation in radians")]
		public float Radians
		{
			get { return m_radians; }
			// Wraps the angle into [0, 2π) and then keeps degrees in sync. The remainder takes any
			// size of angle in one step; an infinite one gives NaN.
			set
			{
				m_radians = value;

				// yes this is "more correct", however it looks really dumb in the
				// property grid when it goes more than 360.0 or less than 0.0
				m_radians %= PI2;
				while( m_radians < 0 )
					m_radians += PI2;

				m_degrees = m_radians * ( 180.0f / (float)System.Math.PI );
				ComputeMatrix();
			}
		}

		[Category("Rotate")]
		[Description("Amount of rotation in degrees")]
		[Editable]
		public float Degrees
		{
			get { return m_degrees; }
			set
			{
				// Wraps the angle into [0, 360). For example, -90 becomes 270, which is 3π/2
				// radians.
				m_degrees = value;

				m_degrees %= 360.0f;
				while( m_degrees < 0 )
					m_degrees += 360.0f;

				m_radians = m_degrees * PI2 / 360.0f ;
				ComputeMatrix();
			}
		}

		#region Helper Functions

		/// <summary>
		/// Starts from identity and fills only the 2x2 block for the chosen axis. For Axis.Z at
		/// 90°, the result maps (1,0,0) to (0,1,0).
		/// </summary>
		private void ComputeMatrix()
		{
			m_matrix.ClearIdentity();

			float cs = (float)System.Math.Cos( m_radians );
			float sn = (float)System.Math.Sin( m_radians );

			switch( m_axis )
			{
			case Axis.X:
				m_matrix[1,1] = cs;
				m_matrix[1,2] = -sn;
				m_matrix[2,1] = sn;
				m_matrix[2,2] = cs;
				break;
			case Axis.Y:
				m_matrix[0,0] = cs;
				m_matrix[0,2] = sn;
				m_matrix[2,0] = -sn;
				m_matrix[2,2] = cs;
				break;
			case Axis.Z:
				m_matrix[0,0] = cs;
				m_matrix[0,1] = -sn;
				m_matrix[1,0] = sn;
				m_matrix[1,1] = cs;
				break;
			}
		}

		#endregion // Helper Functions

		public override string ToString()
		{
			if( m_name != null && m_name.Length > 0 )
				return m_name;
			else
				return string.Format("Rotate {0:F2} deg {1}",m_degrees,m_axis.ToString());			
		}

		#region ICloneable Members

		/// <summary>
		/// The constructor already rebuilds the matrix. Copying it afterwards also carries over any
		/// direct edits. The name is not copied.
		/// </summary>
		public override object Clone()
		{
			Rotate R = new Rotate( m_degrees, m_axis );
			R.m_matrix = (Matrix4x4f)m_matrix.Clone();
			return R;
		}
		#endregion
	}
}
