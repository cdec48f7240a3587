/*
 * An x-y shear held in the matrix's third column. Rows 0 and 1 take a multiple of z, so a point's
 * x and y shift in proportion to its z.
 */
using System.ComponentModel;

namespace BraleLor.Transforms
{
	/// <summary>
	/// Summary description for XYShear.
	/// </summary>
	public class XYShear : Transform
	{
		/// <summary>
		/// Example: XShear 2 moves point (1,0,3) to x = 1 + 2*3 = 7.
		/// </summary>
		public float XShear
		{
			get {return m_matrix[0,2];}
			set {m_matrix[0,2] = value;}
		}
		public float YShear
		{
			get {return m_matrix[1,2];}
			set {m_matrix[1,2] = value;}
		}
		
		public XYShear()
		{
			m_matrix.ClearIdentity();
		}
		/// <summary>
		/// The identity must be set first. Setting it afterwards would wipe out the shear values.
		/// </summary>
		public XYShear(float XShear,float YShear)
		{
			m_matrix.ClearIdentity();
			this.XShear = XShear;
			this.YShear = YShear;
		}

		/// <summary>
		/// Uses the name when one is set, otherwise the two shear factors.
		/// </summary>
		public override string ToString()
		{
			if(m_name != null && m_name.Length > 0)
				return m_name;
			else 
				return string.Format("X-Y Shear [{0:F2} {1:F2}]",XShear,YShear);
		}
 
		[ReadOnly(true)]
		public override Matrix4x4f Matrix
		{
			get {return base.Matrix;}
		}
	}
}
