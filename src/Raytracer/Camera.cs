using System;
using System.ComponentModel;

using BraleLor.Transforms;

namespace BraleLor.Raytracer
{
	/// <summary>
	/// The viewpoint of a render: where the eye is, what it looks at and how wide it sees.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Camera
	{
		private Vector3f m_position = new Vector3f(0.0f,0.0f,-10.0f);
		private Vector3f m_lookAt = new Vector3f(0.0f,0.0f,0.0f);
		private Vector3f m_up = new Vector3f(0.0f,1.0f,0.0f);
		private float m_fieldOfViewRadians = (float)Math.PI / 4.0f;
		private Transform m_viewingTransform = new Transform();

		[Category("Camera")]
		[Description("Position of the eye")]
		[Editable]
		public Vector3f Position
		{
			get {return m_position;}
			set {m_position = value;}
		}
		[Category("Camera")]
		[Description("The point the camera looks at")]
		[Editable]
		public Vector3f LookAt
		{
			get {return m_lookAt;}
			set {m_lookAt = value;}
		}
		[Category("Camera")]
		[Description("Which way is up in the picture")]
		[Editable]
		public Vector3f Up
		{
			get {return m_up;}
			set {m_up = value;}
		}
		[Category("Camera")]
		[Description("Vertical field of view in radians, from the bottom of the image to the top")]
		[Editable]
		public float FieldOfViewRadians
		{
			get {return m_fieldOfViewRadians;}
			set {m_fieldOfViewRadians = value;}
		}
		/// <summary>
		/// Camera space to world space, from CalculateViewingTransform: its columns are the
		/// camera's right, up and forward unit vectors, and its translation the position.
		/// </summary>
		[Category("Camera")]
		[Description("Camera space to world space, set before each render")]
		[ReadOnly(true)]
		public Transform ViewingTransform
		{
			get {return m_viewingTransform;}
		}

		/// <summary>
		/// Builds ViewingTransform from Position, LookAt and Up. Camera space has x to the right, y
		/// up and z forward, towards LookAt.
		/// </summary>
		public void CalculateViewingTransform()
		{
			Vector3f forward = Vector3f.Normalize(m_lookAt - m_position);
			// Normal(0, A, B) is the unit cross product A x B.
			Vector3f right = Vector3f.Normal(new Vector3f(),m_up,forward);
			Vector3f up = Vector3f.Normal(new Vector3f(),forward,right);

			Matrix4x4f M = new Matrix4x4f();
			M.ClearIdentity();
			Vector3f[] columns = new Vector3f[] {right,up,forward,m_position};
			for(int j = 0;j < 4;j ++)
			{
				M[0,j] = columns[j].X;
				M[1,j] = columns[j].Y;
				M[2,j] = columns[j].Z;
			}
			m_viewingTransform = new Transform(M);
		}
	}
}
