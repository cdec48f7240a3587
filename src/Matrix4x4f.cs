/*
 * Keeps a 4x4 float matrix as a [row,column] array and gives a transform pipeline its arithmetic:
 * element-wise sums, differences and scalar scaling, matrix products, applying the matrix to a 3D
 * point, and inversion by cofactors. The static operators and the static Invert always return a
 * new matrix, while Add, Subtract and the instance Invert overwrite this matrix's entries. A
 * matrix built with the array constructor shares that array with the caller, but Clone copies the
 * entries. The shared Identity instance is built once, in the static constructor.
 */
using System;
using BraleLor;
using System.ComponentModel;
using System.Drawing.Design;

namespace BraleLor
{
	/// <summary>
	/// Summary description for Matrix.
	/// </summary>
	[Serializable()]
	[Editor(typeof(MatrixUIEditor),typeof(UITypeEditor))]
	public class Matrix4x4f : ICloneable
	{
		/// <summary>
		/// A single shared instance. Callers that want their own identity to edit should Clone it
		/// or call ClearIdentity on a new matrix.
		/// </summary>
		public static readonly Matrix4x4f Identity;
		/// <summary>
		/// Indexed [row, column]. Every loop and formula in the class assumes exactly 4 by 4.
		/// </summary>
		public float[,] m_matrix = new float[4,4]; 
		
		/// <summary>
		/// Runs once, before the class is first used, so Identity already holds ones on the
		/// diagonal when any code reads it.
		/// </summary>
		static Matrix4x4f()
		{
			Identity = new Matrix4x4f();
			Identity.ClearIdentity();
		}
		/// <summary>
		/// Constructrs a matrix class with 0's everywhere
		/// </summary>
		public Matrix4x4f()
		{
			// The array is already zero when created, so this call only makes the starting state
			// explicit. The product operator depends on that starting state.
			ClearZero();
		}
		public Matrix4x4f(float[,] Matrix)
		{
			// Stores the reference it is given, not a copy, so later changes through either this
			// matrix or the caller's array show up in both. The array must be 4 by 4 or later
			// loops go out of range.
			m_matrix = Matrix;
		}
		/// <summary>
		/// Passes straight through to the array, with no range check beyond the array's own bounds
		/// check.
		/// </summary>
		public float this[int row,int column]
		{
			get {return m_matrix[row,column];}
			set	{ m_matrix[row,column] = value;}
		}
		
		/// <summary>
		/// Sets all 16 entries to zero in place.
		/// </summary>
		public void ClearZero()
		{
			for(int i = 0;i < 4;i ++)
			{
				for(int j = 0; j < 4;j ++)
				{
					m_matrix[i,j] = 0f;
				}
			}

		}
		/// <summary>
		/// Sets 1 on the diagonal and 0 elsewhere, overwriting any earlier values.
		/// </summary>
		public void ClearIdentity()
		{
			for(int i = 0;i < 4;i ++)
			{
				for(int j = 0;j <4 ;j ++)
				{
					if(i == j)
						m_matrix[i,j] = 1f;
					else 
						m_matrix[i,j] = 0f;
				}
			}
		}		
		/// <summary>
		/// Adds entry by entry into a fresh matrix. Neither operand is changed.
		/// </summary>
		public static Matrix4x4f operator +(Matrix4x4f M1,Matrix4x4f M2)
		{
			Matrix4x4f M3 = new Matrix4x4f();
			for(int i=0;i <4;i ++)
			{
				for(int j =0 ; j< 4;j ++)
				{
					M3.m_matrix[i,j] = M1.m_matrix[i,j] + M2.m_matrix[i,j];
				}
			}
			return M3;
		}
		public static Matrix4x4f operator -(Matrix4x4f M1,Matrix4x4f M2)
		{
			Matrix4x4f M3 = new Matrix4x4f();
			for(int i=0;i <4;i ++)
			{
				for(int j =0 ; j< 4;j ++)
				{
					M3.m_matrix[i,j] = M1.m_matrix[i,j] - M2.m_matrix[i,j];
				}
			}
			return M3;
		}
		/// <summary>
		/// Standard row-by-column product: entry [i,j] is row i of M1 dotted with column j of M2.
		/// In M1*M2*V, M2 therefore acts on the point first.
		/// </summary>
		public static Matrix4x4f operator *(Matrix4x4f M1,Matrix4x4f M2)
		{
			Matrix4x4f M3 = new Matrix4x4f();
			for(int i = 0;i < 4;i++)
			{
				for(int j = 0;j <4;j ++)
				{
					for(int k =0;k < 4;k ++)
					{
						// Accumulates with += and relies on M3 starting as all zeros from its
						// constructor.
						M3[i,j] += M1.m_matrix[i,k] * M2.m_matrix[k,j];
					}
				}
			}
			return M3;
		}
		/// <summary>
		/// Scales every entry into a new matrix. The operand is left as it is.
		/// </summary>
		public static Matrix4x4f operator *(Matrix4x4f M,float scalar)
		{
			Matrix4x4f M2 = new Matrix4x4f();
			
			for(int i =0;i <4;i ++)
			{
				for(int j=0;j <4;j ++)
				{
					M2.m_matrix[i,j] = M.m_matrix[i,j] * scalar;
				}
			}
			return M2;
		}
		/// <summary>
		/// Divides every entry. A zero scalar yields infinities or NaN under float rules and raises
		/// no exception.
		/// </summary>
		public static Matrix4x4f operator /(Matrix4x4f M,float scalar)
		{
			Matrix4x4f M2 = new Matrix4x4f();
			
			for(int i =0;i <4;i ++)
			{
				for(int j=0;j <4;j ++)
				{
					M2.m_matrix[i,j] = M.m_matrix[i,j] / scalar;
				}
			}
			return M2;
		}
		/// <summary>
		/// Treats V as a point with an implied fourth component of 1, so column 3 adds translation.
		/// Row 3 is never read and no perspective divide is done. Example: with [0,3]=5 and the
		/// rest identity, V=(1,2,3) gives X=1+5=6.
		/// </summary>
		public static Vector3f operator *(Matrix4x4f M,Vector3f V)
		{
			Vector3f V2 = new Vector3f();
			V2.X = M.m_matrix[0,0] * V.X + M.m_matrix[0,1] * V.Y + M.m_matrix[0,2] * V.Z + M.m_matrix[0,3];
			V2.Y = M.m_matrix[1,0] * V.X + M.m_matrix[1,1] * V.Y + M.m_matrix[1,2] * V.Z + M.m_matrix[1,3];
			V2.Z = M.m_matrix[2,0] * V.X + M.m_matrix[2,1] * V.Y + M.m_matrix[2,2] * V.Z + M.m_matrix[2,3];
			return V2;
		}

		/// <summary>
		/// Inverts a matrix.
		/// </summary>
		/// <param name="M"></param>
		/// <returns></returns>
		public static Matrix4x4f Invert(Matrix4x4f M)
		{
			// Builds the result as the adjugate divided by the determinant. Each AExp value is the
			// 3x3 minor left when one row and one column are deleted.
			float AExp11, AExp21, AExp31, AExp41;
			float AExp12, AExp22, AExp32, AExp42;
			float AExp13, AExp23, AExp33, AExp43;
			float AExp14, AExp24, AExp34, AExp44;
			float m11=M[0,0],m12=M[0,1],m13=M[0,2],m14=M[0,3];
			float m21=M[1,0],m22=M[1,1],m23=M[1,2],m24=M[1,3];
			float m31=M[2,0],m32=M[2,1],m33=M[2,2],m34=M[2,3];
			float m41=M[3,0],m42=M[3,1],m43=M[3,2],m44=M[3,3];

			// AExp11 uses rows 2-4 and columns 2-4. The other AExp values each delete a different
			// row and column. Alternating signs are applied when the result is filled in.
			AExp11 = m22 * m33 * m44 + m23 * m34 * m42 + m24 * m32 * m43 - m42 * m33 * m24 - m43 * m34 * m22 - m44 * m32 * m23;
			AExp12 = m12 * m33 * m44 + m13 * m34 * m42 + m14 * m32 * m43 - m42 * m33 * m14 - m43 * m34 * m12 - m44 * m32 * m13;
			AExp13 = m12 * m23 * m44 + m13 * m24 * m42 + m14 * m22 * m43 - m42 * m23 * m14 - m43 * m24 * m12 - m44 * m22 * m13;
			AExp14 = m12 * m23 * m34 + m13 * m24 * m32 + m14 * m22 * m33 - m32 * m23 * m14 - m33 * m24 * m12 - m34 * m22 * m13;
			AExp21 = m21 * m33 * m44 + m23 * m34 * m41 + m24 * m31 * m43 - m41 * m33 * m24 - m43 * m34 * m21 - m44 * m31 * m23;
			AExp22 = m11 * m33 * m44 + m13 * m34 * m41 + m14 * m31 * m43 - m41 * m33 * m14 - m43 * m34 * m11 - m44 * m31 * m13;
			AExp23 = m11 * m23 * m44 + m13 * m24 * m41 + m14 * m21 * m43 - m41 * m23 * m14 - m43 * m24 * m11 - m44 * m21 * m13;
			AExp24 = m11 * m23 * m34 + m13 * m24 * m31 + m14 * m21 * m33 - m31 * m23 * m14 - m33 * m24 * m11 - m34 * m21 * m13;
			AExp31 = m21 * m32 * m44 + m22 * m34 * m41 + m24 * m31 * m42 - m41 * m32 * m24 - m42 * m34 * m21 - m44 * m31 * m22;
			AExp32 = m11 * m32 * m44 + m12 * m34 * m41 + m14 * m31 * m42 - m41 * m32 * m14 - m42 * m34 * m11 - m44 * m31 * m12;
			AExp33 = m11 * m22 * m44 + m12 * m24 * m41 + m14 * m21 * m42 - m41 * m22 * m14 - m42 * m24 * m11 - m44 * m21 * m12;
			AExp34 = m11 * m22 * m34 + m12 * m24 * m31 + m14 * m21 * m32 - m31 * m22 * m14 - m32 * m24 * m11 - m34 * m21 * m12;
			AExp41 = m21 * m32 * m43 + m22 * m33 * m41 + m23 * m31 * m42 - m41 * m32 * m23 - m42 * m33 * m21 - m43 * m31 * m22;
			AExp42 = m11 * m32 * m43 + m12 * m33 * m41 + m13 * m31 * m42 - m41 * m32 * m13 - m42 * m33 * m11 - m43 * m31 * m12;
			AExp43 = m11 * m22 * m43 + m12 * m23 * m41 + m13 * m21 * m42 - m41 * m22 * m13 - m42 * m23 * m11 - m43 * m21 * m12;
			AExp44 = m11 * m22 * m33 + m12 * m23 * m31 + m13 * m21 * m32 - m31 * m22 * m13 - m32 * m23 * m11 - m33 * m21 * m12;

			
			//finally we arrive at the determinant
			float Determinant = m11 * AExp11 - m12 * AExp21 + m13 * AExp31 - m14 * AExp41;

			// Only an exact zero is rejected. A nearly singular matrix passes the check and gives
			// very large entries. Example: diag(2,2,2,1) has determinant 8, AExp11=4, so
			// Result[0,0]=0.5.
			if(Determinant == 0.0f)
				throw new InvalidOperationException("Cannot invert a singular matrix");

			//create a new object
			Matrix4x4f Result = new Matrix4x4f();

			// Entry [i,j] takes the minor that deletes row j and column i, with sign (-1)^(i+j).
			// That transposes the cofactors into the adjugate.
			Result.m_matrix[0,0] = AExp11 / Determinant;
			Result.m_matrix[0,1] = -AExp12 / Determinant;
			Result.m_matrix[0,2] = AExp13 / Determinant;
			Result.m_matrix[0,3] = -AExp14 / Determinant;
					
			Result.m_matrix[1,0] = -AExp21 / Determinant;
			Result.m_matrix[1,1] = AExp22 / Determinant;
			Result.m_matrix[1,2] = -AExp23 / Determinant;
			Result.m_matrix[1,3] = AExp24 / Determinant;
					
			
			Result.m_matrix[2,0] = AExp31 / Determinant;
			Result.m_matrix[2,1] = -AExp32 / Determinant;
			Result.m_matrix[2,2] = AExp33 / Determinant;
			Result.m_matrix[2,3] = -AExp34 / Determinant;
		
			Result.m_matrix[3,0] = -AExp41 / Determinant;
			Result.m_matrix[3,1] = AExp42 / Determinant;
			Result.m_matrix[3,2] = -AExp43 / Determinant;
			Result.m_matrix[3,3] = AExp44 / Determinant;

			return Result;

		}

		/// <summary>
		/// Changes this matrix in place. M is read only.
		/// </summary>
		public void Add(Matrix4x4f M)
		{
			for(int i=0;i <4;i ++)
			{
				for(int j =0 ; j< 4;j ++)
				{
					m_matrix[i,j] = m_matrix[i,j]+ M.m_matrix[i,j];
				}
			}
		}

		/// <summary>
		/// Changes this matrix in place, subtracting M entry by entry.
		/// </summary>
		public void Subtract(Matrix4x4f M)
		{
			for(int i=0;i <4;i ++)
			{
				for(int j =0 ; j< 4;j ++)
				{
					m_matrix[i,j] = m_matrix[i,j] - M.m_matrix[i,j];
				}
			}
		}
		
		/// <summary>
		/// modifies the current matrix into its inverse
		/// </summary>
		public void Invert()
		{
			// Same arithmetic as the static Invert, but it writes the result back into this
			// matrix.
			float AExp11, AExp21, AExp31, AExp41;
			float AExp12, AExp22, AExp32, AExp42;
			float AExp13, AExp23, AExp33, AExp43;
			float AExp14, AExp24, AExp34, AExp44;
			// All 16 entries are copied into locals before any are overwritten. Writing the first
			// result would otherwise corrupt the minors still to be computed.
			float m11=m_matrix[0,0],m12=m_matrix[0,1],m13=m_matrix[0,2],m14=m_matrix[0,3];
			float m21=m_matrix[1,0],m22=m_matrix[1,1],m23=m_matrix[1,2],m24=m_matrix[1,3];
			float m31=m_matrix[2,0],m32=m_matrix[2,1],m33=m_matrix[2,2],m34=m_matrix[2,3];
			float m41=m_matrix[3,0],m42=m_matrix[3,1],m43=m_matrix[3,2],m44=m_matrix[3,3];

			AExp11 = m22 * m33 * m44 + m23 * m34 * m42 + m24 * m32 * m43 - m42 * m33 * m24 - m43 * m34 * m22 - m44 * m32 * m23;
			AExp12 = m12 * m33 * m44 + m13 * m34 * m42 + m14 * m32 * m43 - m42 * m33 * m14 - m43 * m34 * m12 - m44 * m32 * m13;
			AExp13 = m12 * m23 * m44 + m13 * m24 * m42 + m14 * m22 * m43 - m42 * m23 * m14 - m43 * m24 * m12 - m44 * m22 * m13;
			AExp14 = m12 * m23 * m34 + m13 * m24 * m32 + m14 * m22 * m33 - m32 * m23 * m14 - m33 * m24 * m12 - m34 * m22 * m13;
			AExp21 = m21 * m33 * m44 + m23 * m34 * m41 + m24 * m31 * m43 - m41 * m33 * m24 - m43 * m34 * m21 - m44 * m31 * m23;
			AExp22 = m11 * m33 * m44 + m13 * m34 * m41 + m14 * m31 * m43 - m41 * m33 * m14 - m43 * m34 * m11 - m44 * m31 * m13;
			AExp23 = m11 * m23 * m44 + m13 * m24 * m41 + m14 * m21 * m43 - m41 * m23 * m14 - m43 * m24 * m11 - m44 * m21 * m13;
			AExp24 = m11 * m23 * m34 + m13 * m24 * m31 + m14 * m21 * m33 - m31 * m23 * m14 - m33 * m24 * m11 - m34 * m21 * m13;
			AExp31 = m21 * m32 * m44 + m22 * m34 * m41 + m24 * m31 * m42 - m41 * m32 * m24 - m42 * m34 * m21 - m44 * m31 * m22;
			AExp32 = m11 * m32 * m44 + m12 * m34 * m41 + m14 * m31 * m42 - m41 * m32 * m14 - m42 * m34 * m11 - m44 * m31 * m12;
			AExp33 = m11 * m22 * m44 + m12 * m24 * m41 + m14 * m21 * m42 - m41 * m22 * m14 - m42 * m24 * m11 - m44 * m21 * m12;
			AExp34 = m11 * m22 * m34 + m12 * m24 * m31 + m14 * m21 * m32 - m31 * m22 * m14 - m32 * m24 * m11 - m34 * m21 * m12;
			AExp41 = m21 * m32 * m43 + m22 * m33 * m41 + m23 * m31 * m42 - m41 * m32 * m23 - m42 * m33 * m21 - m43 * m31 * m22;
			AExp42 = m11 * m32 * m43 + m12 * m33 * m41 + m13 * m31 * m42 - m41 * m32 * m13 - m42 * m33 * m11 - m43 * m31 * m12;
			AExp43 = m11 * m22 * m43 + m12 * m23 * m41 + m13 * m21 * m42 - m41 * m22 * m13 - m42 * m23 * m11 - m43 * m21 * m12;
			AExp44 = m11 * m22 * m33 + m12 * m23 * m31 + m13 * m21 * m32 - m31 * m22 * m13 - m32 * m23 * m11 - m33 * m21 * m12;

			
			//finally we arrive at the determinant
			float Determinant = m11 * AExp11 - m12 * AExp21 + m13 * AExp31 - m14 * AExp41;

			// If the throw happens, the matrix is left unchanged, because no entry has been
			// written yet.
			if(Determinant == 0.0)
				throw new InvalidOperationException("Cannot invert a singular matrix");

			//modify the current object
			m_matrix[0,0] = AExp11 / Determinant;
			m_matrix[0,1] = -AExp12 / Determinant;
			m_matrix[0,2] = AExp13 / Determinant;
			m_matrix[0,3] = -AExp14 / Determinant;
					
			m_matrix[1,0] = -AExp21 / Determinant;
			m_matrix[1,1] = AExp22 / Determinant;
			m_matrix[1,2] = -AExp23 / Determinant;
			m_matrix[1,3] = AExp24 / Determinant;
					
			m_matrix[2,0] = AExp31 / Determinant;
			m_matrix[2,1] = -AExp32 / Determinant;
			m_matrix[2,2] = AExp33 / Determinant;
			m_matrix[2,3] = -AExp34 / Determinant;
		
			m_matrix[3,0] = -AExp41 / Determinant;
			m_matrix[3,1] = AExp42 / Determinant;
			m_matrix[3,2] = -AExp43 / Determinant;
			m_matrix[3,3] = AExp44 / Determinant;
		}
		/// <summary>
		/// Formats four bracketed rows, one per line, each entry with two decimals.
		/// </summary>
		public override string ToString()
		{
			string Format = "[[{0:F2} {1:F2} {2:F2} {3:F2}]\n [{4:F2} {5:F2} {6:F2} {7:F2}]\n [{8:F2} {9:F2} {10:F2} {11:F2}]\n [{12:F2} {13:F2} {14:F2} {15:F2}]]";
			object[] Args = new object[16];
			Args[0] = m_matrix[0,0];
			Args[1] = m_matrix[0,1];
			Args[2] = m_matrix[0,2];
			Args[3] = m_matrix[0,3];
			Args[4] = m_matrix[1,0];
			Args[5] = m_matrix[1,1];
			Args[6] = m_matrix[1,2];
			Args[7] = m_matrix[1,3];
			Args[8] = m_matrix[2,0];
			Args[9] = m_matrix[2,1];
			Args[10] = m_matrix[2,2];
			Args[11] = m_matrix[2,3];
			Args[12] = m_matrix[3,0];
			Args[13] = m_matrix[3,1];
			Args[14] = m_matrix[3,2];
			Args[15] = m_matrix[3,3];

			return string.Format(Format,Args);
		}
 
		#region ICloneable Members

		/// <summary>
		/// Copies into a new array, so the clone and the original can be changed independently,
		/// unlike the array constructor.
		/// </summary>
		public object Clone()
		{
			float[,] M = new float[4,4];
			for(int i =0;i<4;i ++)
			{
				for(int j =0;j < 4;j ++)
				{
					M[i,j] = m_matrix[i,j];
				}
			}

			return new Matrix4x4f(M);
		}

		#endregion
	}
}
