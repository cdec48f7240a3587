/*
 * Pairs a shape with a float distance so both can be stored and passed around as a single value.
 */
using BraleLor.Primitives;

namespace BraleLor
{
	/// <summary>
	/// Summary description for ShapeDistance.
	/// </summary>
	internal struct ShapeDistance
	{
		private Shape m_shape;
		private float m_distance;
		public Shape Shape
		{
			get {return m_shape;}
			set {m_shape = value;}
		}
		public float Distance
		{
			get {return m_distance;}
			set {m_distance = value;}
		}
	}
}
