/*
 * Scales along the three axes by keeping the factors directly on the diagonal of the inherited
 * transform matrix. SX, SY and SZ have no fields of their own, so reading or writing them reads or
 * writes the matrix.
 */
using System;
using System.ComponentModel;
using BraleLor;

namespace BraleLor.Transforms
{
	/// <summary>
	/// Summary description for Scale.
	/// </summary>
	/// 
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Scale : Transform
	{
		/// <summary>
		/// Default c'tor
		/// </summary>
		public Scale()
		{
			m_matrix.ClearIdentity();
		}

		/// <summary>
		/// SX, SY and SZ must all be non-zero for the scale to make sense
		/// </summary>
		public Scale( float SX, float SY, float SZ )
		{
			m_matrix.ClearIdentity();
			this.SX = SX;
			this.SY = SY;
			this.SZ = SZ;
		}

		public Scale( Vector3f S )
		{
			m_matrix.ClearIdentity();
			SX = S.X;
			SY = S.Y;
			SZ = S.Z;
		}

		[ReadOnly(true)]
		public override Matrix4x4f Matrix
		{
			get { return base.Matrix; }
		}

		[Description("Scaling along x-axis")]
		[Category("Scale")]
		[Editable]
		public float SX
		{
			// Only entry [0,0] is touched; the other matrix entries, translation included, keep
			// whatever they held.
			get { return m_matrix[0,0]; }
			set { m_matrix[0,0] = value; }
		}

		[Description("Scaling along y-axis")]
		[Category("Scale")]
		[Editable]
		public float SY
		{
			get { return m_matrix[1,1]; }
			set { m_matrix[1,1] = value; }
		}

		[Description("Scaling along z-axis")]
		[Category("Scale")]
		[Editable]
		public float SZ
		{
			get { return m_matrix[2,2]; }
			set { m_matrix[2,2] = value; }
		}
		public override string ToString()
		{
			// A set name wins; otherwise the factors show to two decimals, e.g. "Scale [2.00 1.00
			// 0.50]".
			if( m_name != null && m_name.Length > 0 )
				return m_name;
			else
				return string.Format("Scale [{0:F2} {1:F2} {2:F2}]", SX, SY, SZ );			
		}
	}
}
