/*
 * A y-z shear held in the matrix's first column. Rows 1 and 2 take a multiple of x, so a point's y
 * and z shift in proportion to its x.
 */
using System.ComponentModel;

namespace BraleLor.Transforms
{
	/// <summary>
	/// Summary description for YZShear.
	/// </summary>
	public class YZShear : Transform
	{

		/// <summary>
		/// Example: YShear 2 moves point (3,1,0) to y = 1 + 2*3 = 7.
		/// </summary>
		public float YShear
		{
			get {return m_matrix[1,0];}
			set {m_matrix[1,0] = value;}
		}
		public float ZShear
		{
			get {return m_matrix[2,0];}
			set {m_matrix[2,0] = value;}
		}

		public YZShear()
		{
			m_matrix.ClearIdentity();
		}
		/// <summary>
		/// The identity must be set first. Setting it afterwards would wipe out the shear values.
		/// </summary>
		public YZShear(float YShear,float ZShear)
		{
			m_matrix.ClearIdentity();
			this.YShear = YShear;
			this.ZShear = ZShear;
		}

		/// <summary>
		/// Uses the name when one is set, otherwise the two shear factors.
		/// </summary>
		public override string ToString()
		{
			if(m_name != null && m_name.Length > 0)
				return m_name;
			else 
				return string.Format("Y-Z Shear [{0:F2} {1:F2}]",YShear,ZShear);
		}
 
		[ReadOnly(true)]
		public override Matrix4x4f Matrix
		{
			get {return base.Matrix;}
		}
	}
}
