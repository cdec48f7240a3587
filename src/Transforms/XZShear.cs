/*
 * An x-z shear held in the matrix's second column. Rows 0 and 2 take a multiple of y, so a point's
 * x and z shift in proportion to its y.
 */
using System.ComponentModel;

namespace BraleLor.Transforms
{
	/// <summary>
	/// Summary description for XZShear.
	/// </summary>
	public class XZShear : Transform
	{
	
		/// <summary>
		/// Example: XShear 2 moves point (1,3,0) to x = 1 + 2*3 = 7.
		/// </summary>
		public float XShear
		{
			get {return m_matrix[0,1];}
			set {m_matrix[0,1] = value;}
		}
		public float ZShear
		{
			get {return m_matrix[2,1];}
			set {m_matrix[2,1] = value;}
		}

		public XZShear()
		{
			m_matrix.ClearIdentity();
		}
		/// <summary>
		/// The identity must be set first. Setting it afterwards would wipe out the shear values.
		/// </summary>
		public XZShear(float XShear,float ZShear)
		{
			m_matrix.ClearIdentity();
			this.XShear = XShear;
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
				return string.Format("X-Z Shear [{0:F2} {1:F2}]",XShear,ZShear);
		}
 
		[ReadOnly(true)]
		public override Matrix4x4f Matrix
		{
			get {return base.Matrix;}
		}
	}
}
