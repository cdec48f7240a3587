using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing.Design;

using BraleLor.Raytracer;

namespace BraleLor.Transforms
{
	/// <summary>
	/// Summary description for TransformStack.
	/// </summary>
	/// 
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[Editor(typeof(TransformStackUIEditor),typeof(UITypeEditor))]
	public class TransformStack : IList, ICloneable, ICustomTypeDescriptor
	{
		private ArrayList m_transforms = new ArrayList();
		[NonSerialized]
		private Matrix4x4f m_composite = null;
		[NonSerialized]
		private Matrix4x4f m_inverseComposite = null;

        public Matrix4x4f Composite
        {
            get { return m_composite; }
        }

        public Matrix4x4f InverseComposite
        {
            get { return m_inverseComposite; }
        }

		public TransformStack()
		{
		}

		#region Stack-like Operations
		public void Clear()
		{
			m_transforms.Clear();
		}

		/// <summary>
		/// Push and Pop work at index 0, so the most recently pushed transform is first in the
		/// list. Pop on an empty stack throws.
		/// </summary>
		public Transform Pop()
		{
			Transform T = m_transforms[0] as Transform;
			m_transforms.RemoveAt( 0 );
			return T;
		}

		public void Push( Transform T )
		{
			m_transforms.Insert(0, T);
		}
		#endregion

		#region Ray transformations
		/// <summary>
		// Transform the given ray by the current transformation stack.
		// Resulting ray is stored in the passed in Dest ray, in order
		// to save on creation overhead
		/// </summary>
		public void RayToObjectSpace( Ray Original, Ray Dest )
		{
			// With no transforms, Dest gets fresh copies. Otherwise Dest's existing vectors are
			// overwritten in place, so they must not be null. The direction is not normalised, so
			// a distance along Dest is the same distance along the world ray.
			if( m_transforms.Count <= 0 )
			{
				Dest.Start = new Vector3f( Original.Start );
				Dest.Direction = new Vector3f( Original.Direction );
			}
			else
			{
				PointToObjectSpace( Original.Start, Dest.Start );
				DirectionToObjectSpaceNoNormalize( Original.Direction, Dest.Direction );
			}
		}
		#endregion

		#region Point Transformations

		/// <summary>
        /// Translate the vector into object space, based on transform
        /// stack.  Resulting vector is stored in dest, in order to save
        /// the creation of yet another vector.
        /// NOTE: Peforms the inverse transformation of the transformation 
        /// stack!!
        /// </summary>
		public void PointToObjectSpace( Vector3f Point, Vector3f Dest )
		{
			// no transforms means original point is actually transformed already
			if( m_transforms.Count <= 0 )
			{
				Dest.X = Point.X;
				Dest.Y = Point.Y;
				Dest.Z = Point.Z;
				return;
			}

			// A full affine transform by the inverse composite, with translation taken from column
			// 3.
			float x = Point.X * m_inverseComposite.m_matrix[0,0] +
				Point.Y * m_inverseComposite.m_matrix[0,1] +
				Point.Z * m_inverseComposite.m_matrix[0,2] +
				m_inverseComposite.m_matrix[0,3];

			float y = Point.X * m_inverseComposite.m_matrix[1,0] +
				Point.Y * m_inverseComposite.m_matrix[1,1] +
				Point.Z * m_inverseComposite.m_matrix[1,2] +
				m_inverseComposite.m_matrix[1,3];

			float z = Point.X * m_inverseComposite.m_matrix[2,0] +
				Point.Y * m_inverseComposite.m_matrix[2,1] +
				Point.Z * m_inverseComposite.m_matrix[2,2] +
				m_inverseComposite.m_matrix[2,3];

			Dest.X = x;
			Dest.Y = y;
			Dest.Z = z;
		}

		/// <summary>
        /// Transform the vector into world space, based on transform
        /// stack.  Resulting vector is stored in dest, in order to save
        /// the creation of yet another vector.
        /// </summary>
		public void PointToWorldSpace( Vector3f Point, Vector3f Dest )
		{
			// no transforms means original point is actually transformed already
			if( m_transforms.Count <= 0 )
			{
				Dest.X = Point.X;
				Dest.Y = Point.Y;
				Dest.Z = Point.Z;
				return;
			}

			float x = Point.X * m_composite.m_matrix[0,0] +
				Point.Y * m_composite.m_matrix[0,1] +
				Point.Z * m_composite.m_matrix[0,2] +
				m_composite.m_matrix[0,3];

			float y = Point.X * m_composite.m_matrix[1,0] +
				Point.Y * m_composite.m_matrix[1,1] +
				Point.Z * m_composite.m_matrix[1,2] +
				m_composite.m_matrix[1,3];

			float z = Point.X * m_composite.m_matrix[2,0] +
				Point.Y * m_composite.m_matrix[2,1] +
				Point.Z * m_composite.m_matrix[2,2] +
				m_composite.m_matrix[2,3];

			Dest.X = x;
			Dest.Y = y;
			Dest.Z = z;
		}

		#endregion // Point Transformations

		#region Vector Transformations

		/// <summary>
		/// 1x4 direction vector to object space
		/// NOTE: Peforms the inverse transformation of the transformation 
		/// stack!!
		/// </summary>
		public void DirectionToObjectSpace( Vector3f Dir, Vector3f Dest )
		{
			// no transforms means original vector is actually transformed already
			if( m_transforms.Count <= 0 )
			{
				Dest.X = Dir.X;
				Dest.Y = Dir.Y;
				Dest.Z = Dir.Z;
				Dest.Normalize();
				return;
			}

			// A direction ignores translation, so only the 3x3 part is used.
			float x = Dir.X * m_inverseComposite.m_matrix[0,0] +
				Dir.Y * m_inverseComposite.m_matrix[0,1] +
				Dir.Z * m_inverseComposite.m_matrix[0,2];

			float y = Dir.X * m_inverseComposite.m_matrix[1,0] +
				Dir.Y * m_inverseComposite.m_matrix[1,1] +
				Dir.Z * m_inverseComposite.m_matrix[1,2];

			float z = Dir.X * m_inverseComposite.m_matrix[2,0] +
				Dir.Y * m_inverseComposite.m_matrix[2,1] +
				Dir.Z * m_inverseComposite.m_matrix[2,2];
            
			Dest.X = x;
			Dest.Y = y;
			Dest.Z = z;
			Dest.Normalize();
		}

		/// <summary>
		/// 1x4 direction vector to object space
		/// NOTE: Peforms the inverse transformation of the transformation 
		/// stack!!
		/// </summary>
		public void DirectionToObjectSpaceNoNormalize( Vector3f Dir, Vector3f Dest )
		{
			// no transforms means original vector is actually transformed already
			if( m_transforms.Count <= 0 )
			{
				Dest.X = Dir.X;
				Dest.Y = Dir.Y;
				Dest.Z = Dir.Z;
				return;
			}

			float x = Dir.X * m_inverseComposite.m_matrix[0,0] +
				Dir.Y * m_inverseComposite.m_matrix[0,1] +
				Dir.Z * m_inverseComposite.m_matrix[0,2];

			float y = Dir.X * m_inverseComposite.m_matrix[1,0] +
				Dir.Y * m_inverseComposite.m_matrix[1,1] +
				Dir.Z * m_inverseComposite.m_matrix[1,2];

			float z = Dir.X * m_inverseComposite.m_matrix[2,0] +
				Dir.Y * m_inverseComposite.m_matrix[2,1] +
				Dir.Z * m_inverseComposite.m_matrix[2,2];
            
			Dest.X = x;
			Dest.Y = y;
			Dest.Z = z;
		}

		/// <summary>
		/// 1x4 direction vector to world space
		/// </summary>
		public void DirectionToWorldSpace( Vector3f Dir, Vector3f Dest )
		{
			// no transforms means original vector is actually transformed already
			if( m_transforms.Count <= 0 )
			{
				Dest.X = Dir.X;
				Dest.Y = Dir.Y;
				Dest.Z = Dir.Z;
				Dest.Normalize();
				return;
			}

			float x = Dir.X * m_composite.m_matrix[0,0] +
				Dir.Y * m_composite.m_matrix[0,1] +
				Dir.Z * m_composite.m_matrix[0,2];

			float y = Dir.X * m_composite.m_matrix[1,0] +
				Dir.Y * m_composite.m_matrix[1,1] +
				Dir.Z * m_composite.m_matrix[1,2];

			float z = Dir.X * m_composite.m_matrix[2,0] +
				Dir.Y * m_composite.m_matrix[2,1] +
				Dir.Z * m_composite.m_matrix[2,2];
            
			Dest.X = x;
			Dest.Y = y;
			Dest.Z = z;
			Dest.Normalize();
		}

		/// <summary>
		/// 1x4 normal vector to world space
		/// </summary>
		public void NormalToWorldSpace( Vector3f Normal, Vector3f Dest )
		{
			// no transforms means original normal is actually transformed already
			if( m_transforms.Count <= 0 )
			{
				Dest.X = Normal.X;
				Dest.Y = Normal.Y;
				Dest.Z = Normal.Z;
				Dest.Normalize();
				return;
			}

			// Normals use the transpose of the inverse. The indices are swapped on purpose, which
			// keeps normals perpendicular under non-uniform scale.
			float x = Normal.X * m_inverseComposite.m_matrix[0,0] +
				Normal.Y * m_inverseComposite.m_matrix[1,0] +
				Normal.Z * m_inverseComposite.m_matrix[2,0];

			float y = Normal.X * m_inverseComposite.m_matrix[0,1] +
				Normal.Y * m_inverseComposite.m_matrix[1,1] +
				Normal.Z * m_inverseComposite.m_matrix[2,1];

			float z = Normal.X * m_inverseComposite.m_matrix[0,2] +
				Normal.Y * m_inverseComposite.m_matrix[1,2] +
				Normal.Z * m_inverseComposite.m_matrix[2,2];
            
			Dest.X = x;
			Dest.Y = y;
			Dest.Z = z;
			Dest.Normalize();
		}

		/// <summary>
		/// Calculate the current composite matrix based on adding the
		/// transformation matrices of each element
		/// </summary>
		public void CalculateComposite()
		{
			// Multiplies in list order. Because Push puts the newest transform at index 0, the
			// newest one is leftmost and is applied last to points. A singular composite, such as
			// one with a zero scale, cannot be inverted.
			int count = m_transforms.Count;
			
			m_composite = new Matrix4x4f();
			m_composite.ClearIdentity();

			for( int i = 0; i < count; i ++ )
			{
				m_composite *= ((Transform)m_transforms[i]).Matrix;
			}

			m_inverseComposite = Matrix4x4f.Invert( m_composite );
		}

		public void TransformPoint( Vector3f Point, Vector3f Dest )
		{
			PointToWorldSpace( Point, Dest );
		}
		
		#endregion // Vector Transformations

		#region IList Members

		public bool IsSynchronized
		{
			get { return m_transforms.IsSynchronized; }
		}

		public int Count
		{
			get { return m_transforms.Count; }
		}

		public void CopyTo(Array array, int index)
		{
			m_transforms.CopyTo( array, index );
		}

		public object SyncRoot
		{
			get { return m_transforms.SyncRoot; }
		}

		public IEnumerator GetEnumerator()
		{
			return m_transforms.GetEnumerator();
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Edits through IList do not update the cached composite.
		/// </summary>
		public object this[int index]
		{
			get { return m_transforms[index]; }
			set { m_transforms[index] = value; }
		}

		public void RemoveAt(int index)
		{
			m_transforms.RemoveAt( index );
		}

		public void Insert(int index, object value)
		{
			m_transforms.Insert( index, value );
		}

		public void Remove(object value)
		{
			m_transforms.Remove( value );
		}

		public bool Contains(object value)
		{
			return m_transforms.Contains( value );
		}

		public int IndexOf(object value)
		{
			return m_transforms.IndexOf( value );
		}

		public int Add(object value)
		{
			return m_transforms.Add( value );
		}

		public bool IsFixedSize
		{
			get { return false; }
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Transforms are deep cloned, but the caches are left null, so the clone needs
		/// CalculateComposite before use.
		/// </summary>
		public object Clone()
		{
			TransformStack retVal = new TransformStack();

			foreach( Transform T in m_transforms )
				retVal.m_transforms.Add( T.Clone() );

			return retVal;
		}

		#endregion

		#region ICustomTypeDescriptor Members

		public TypeConverter GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}

		public EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		public string GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}

		public object GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		public AttributeCollection GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}

		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			return GetProperties();
		}

		/// <summary>
		/// Exposes each transform as a property named "#index" so a property grid lists the stack
		/// entries.
		/// </summary>
		public PropertyDescriptorCollection GetProperties()
		{
			PropertyDescriptorCollection descriptors = new PropertyDescriptorCollection(null);

			for( int i = 0; i < m_transforms.Count; i ++ )
			{
				TransformStackPropertyDescriptor desc = new TransformStackPropertyDescriptor( this, i );
				descriptors.Add( desc );
			}

			return descriptors;
		}

		public object GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor( this, editorBaseType, true );
		}

		public PropertyDescriptor GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}

		public EventDescriptor GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		public string GetClassName()
		{
			return TypeDescriptor.GetClassName( this, true );
		}

		#endregion

		public override string ToString()
		{
			return string.Format("{0} transformations",m_transforms.Count);
		}
	}

	/// <summary>
	/// Summary description for TransformStackPropertyDescriptor.
	/// </summary>
	internal class TransformStackPropertyDescriptor : PropertyDescriptor							
	{
		/// <summary>
		/// Reads the stack live by index. If the stack shrinks after this is created, the accessors
		/// throw.
		/// </summary>
		private TransformStack m_stack = null;
		private int m_idx = -1;

		public TransformStackPropertyDescriptor( TransformStack stack, int idx )
			: base( "#" + idx.ToString(), null )
		{
			m_stack = stack;
			m_idx = idx;
		}

		#region PropertyDescriptor Members

		public override AttributeCollection Attributes
		{
			get
			{
				return new AttributeCollection(null);
			}
		}

		public override bool CanResetValue(object component)
		{
			return true;
		}

		public override Type ComponentType
		{
			get { return m_stack.GetType(); }
		}

		public override string DisplayName
		{
			get { 
				return m_stack[m_idx].GetType().Name; }
		}

		public override string Description
		{
			get {
				return (m_stack[m_idx] as Transform).Matrix.ToString();
			}
		}

		public override object GetValue(object component)
		{
			
			return m_stack[m_idx];
		}

		public override bool IsReadOnly
		{
			get 
			{
				return false;
			}
		}

		public override Type PropertyType
		{
			get
			{
				return m_stack[m_idx].GetType();
			}
		}

		public override void ResetValue(object component)
		{}

		public override bool ShouldSerializeValue(object component)
		{
			return true;
		}

		/// <summary>
		/// A no-op. Changes are made by editing the returned transform object in place.
		/// </summary>
		public override void SetValue(object component, object value)
		{}

		#endregion
	}
}
