using System;
using System.Xml.Serialization;
using System.ComponentModel;
using BraleLor;

namespace BraleLor.Transforms
{
	/// <summary>
	/// Summary description for Translate.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Translate : Transform	
	{
		/// <summary>
		/// The matrix is exposed read-only; X, Y and Z below are the editable view of its offset
		/// column.
		/// </summary>
		[ReadOnly(true)]
		public override Matrix4x4f Matrix
		{
			get {return m_matrix;}
		}

		[Editable]
		[Description("Translation along x-axis")]
		[Category("Translate")]
		public float X
		{
			// The offset sits in the fourth column, which Matrix4x4f * Vector3f adds unscaled. So
			// X = 2 moves (1,1,1) to (3,1,1).
			get {return m_matrix[0,3];}
			set {m_matrix[0,3] = value;}
		}
		[Category("Translate")]
			[Description("Translation along y-axis")]
			[Editable]
			public float Y
		{
			get {return m_matrix[1,3];}
			set {m_matrix[1,3] = value;}
		}
		[Category("Translate")]
			[Description("Translation along z-axis")]
			[Editable]
			public float Z
		{
			get {return m_matrix[2,3];}
			set {m_matrix[2,3] = value;}
		}

		/// <summary>
		/// Creates a translation transform with the default translation values (0,0,0)
		/// </summary>
		public Translate()
		{
			// Starts from identity, so with no offsets set, points pass through unchanged.
			m_matrix.ClearIdentity();
		}
		/// <summary>
		/// Creates a translation with the given values.
		/// </summary>
		/// <param name="X">the translation along the x-axis</param>
		/// <param name="Y">the translation along the y-axis</param>
		/// <param name="Z">the translation along the z-axis</param>
		public Translate(float X,float Y,float Z)
		{
			// Identity must be set before the offsets, or clearing would wipe them and leave the
			// zero diagonal.
			m_matrix.ClearIdentity();
			this.X = X;
			this.Y = Y;
			this.Z = Z;
		}
		/// <summary>
		/// Creates a translation with the given vector.
		/// </summary>
		/// <param name="T">the 3 element translation vector</param>
		public Translate(Vector3f T)
		{
			// The same order as above: identity first, then the vector's components into the
			// offset column.
			m_matrix.ClearIdentity();
			X = T.X;
			Y = T.Y;
			Z = T.Z;
		}
	
		public override string ToString()
		{
			// A non-empty name overrides the generated label; both null and empty fall through to
			// the formatted values.
			if(m_name != null && m_name.Length > 0)
				return m_name;
			else 
				return string.Format("Translate [{0:F2} {1:F2} {2:F2}]",X,Y,Z);
		}
	}
}
