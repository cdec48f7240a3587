using System;
using BraleLor;
using BraleLor.Transforms;
using BraleLor.Raytracer;

namespace BraleLor.Primitives
{
    /// <summary>
    /// Axis-aligned bounding box
    /// </summary>
    [Serializable]
    public class BoundingBox 
    {
        private Vector3f m_pt1 = null;
        private Vector3f m_pt2 = null;

        /// <summary>
        /// Point 1
        /// </summary>
        public Vector3f Point1
        {
            get { return m_pt1; }
            set { m_pt1 = value; }
        }
        /// <summary>
        /// Point 2
        /// </summary>
        public Vector3f Point2
        {
            get { return m_pt2; }
            set { m_pt2 = value; }
        }
        /// <summary>
        /// Returns the size of the box
        /// </summary>
        public Vector3f Size
        {
            get
            {
                return (m_pt2 - m_pt1);
            }
        }

        /// <summary>
        /// Constructs an empty box
        /// </summary>
        public BoundingBox()
        {
            m_pt1 = new Vector3f();
            m_pt2 = new Vector3f();
        }
        /// <summary>
        /// Constructs a box with the given points
        /// </summary>
        /// <param name="Pt1">minimum point</param>
        /// <param name="Pt2">maximum point</param>
        public BoundingBox(Vector3f Pt1, Vector3f Pt2)
        {
            m_pt1 = Pt1;
            m_pt2 = Pt2;
        }

        /// <summary>
        /// Checks if the box is hit by a ray
        /// </summary>
        /// <param name="ray">the ray</param>
        /// <returns>True if the ray hits the box</returns>
        public bool IsHit(Ray ray)
        {
            // A ray starting inside the box always hits it, so the slab test is skipped for that
            // case.
            if (IsInside(ray.Start))
            {
                return true;
            }
            // Slab test: tNear and tFar bracket the ray parameter range that lies inside every
            // slab seen so far; any empty range means a miss.
            float tNear = float.MinValue, tFar = float.MaxValue, t1, t2;
            float epsilon = Tracer.Epsilon;

            // x value
            if (ray.Direction.X < epsilon && ray.Direction.X > -epsilon)
            {
                // The x check widens the box by epsilon, while the y and z checks below compare
                // exactly.
                if ((ray.Start.X + epsilon<m_pt1.X) || (ray.Start.X - epsilon>m_pt2.X))
                {
                    return false;
                }
            }
            else
            {
                t1 = (m_pt1.X - ray.Start.X) / ray.Direction.X;
                t2 = (m_pt2.X - ray.Start.X) / ray.Direction.X;
                // Swap so t1 is the entry distance and t2 the exit, whatever the sign of the
                // direction. For example, start x 5, box 0 to 2, direction -1 gives t1 5 and t2 3,
                // which become 3 and 5.
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tNear) { tNear = t1; }
                if (t2 < tFar) { tFar = t2; }
                // tFar below zero means the whole slab lies behind the ray start.
                if ((tNear > tFar) || (tFar < 0))
                {
                    return false;
                }
            }
            // y value
            if (ray.Direction.Y < epsilon && ray.Direction.Y > -epsilon)
            {
                if (ray.Start.Y< m_pt1.Y || ray.Start.Y > m_pt2.Y)
                {
                    return false;
                }
            }
            else
            {
                t1 = (m_pt1.Y - ray.Start.Y) / ray.Direction.Y;
                t2 = (m_pt2.Y - ray.Start.Y) / ray.Direction.Y;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tNear) { tNear = t1; }
                if (t2 < tFar) { tFar = t2; }
                if ((tNear > tFar) || (tFar < 0))
                {
                    return false;
                }
            }
            // z value
            if (ray.Direction.Z < epsilon && ray.Direction.Z > -epsilon)
            {
                if (ray.Start.Z < m_pt1.Z || ray.Start.Z > m_pt2.Z)
                {
                    return false;
                }
            }
            else
            {
                t1 = (m_pt1.Z - ray.Start.Z) / ray.Direction.Z;
                t2 = (m_pt2.Z - ray.Start.Z) / ray.Direction.Z;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tNear) { tNear = t1; }
                if (t2 < tFar) { tFar = t2; }
                if ((tNear > tFar) || (tFar < 0))
                {
                    return false;
                }
            }
            // A hit counts only when the entry point lies ahead of the start. A start inside the
            // box was already accepted above.
            if (tNear >= 0.0f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if point is inside box
        /// </summary>
        /// <param name="Point">the point</param>
        /// <returns>True if the point is inside the box</returns>
        public bool IsInside(Vector3f Point)
        {
            return ((Point.X >= m_pt1.X) && (Point.X <= m_pt2.X) && (Point.Y >= m_pt1.Y) && (Point.Y <= m_pt2.Y) &&
                (Point.Z >= m_pt1.Z) && (Point.Z <= m_pt2.Z));
        }

        /// <summary>
        /// Transform the box's points by a certain TransformStack
        /// The transformed box will be axis-aligned, but often much larger than the actual box. The speed-increasing value from
        /// bounding boxes will be lost if the box is just transformed.
        /// </summary>
        /// <param name="T">the transform to tramsform by</param>
        public void Transform(TransformStack T)
        {
            // All eight corners are transformed, because rotation can move any corner to an
            // extreme. Transforming only the two stored points would not give a box that encloses
            // the result.
            Vector3f[] temp = new Vector3f[8];
            temp[0] = new Vector3f(m_pt1.X, m_pt2.Y, m_pt1.Z);
            temp[1] = new Vector3f(m_pt2.X, m_pt2.Y, m_pt1.Z);
            temp[2] = new Vector3f(m_pt2.X, m_pt2.Y, m_pt2.Z);
            temp[3] = new Vector3f(m_pt1.X, m_pt2.Y, m_pt2.Z);
            temp[4] = new Vector3f(m_pt1.X, m_pt1.Y, m_pt1.Z);
            temp[5] = new Vector3f(m_pt2.X, m_pt1.Y, m_pt1.Z);
            temp[6] = new Vector3f(m_pt2.X, m_pt1.Y, m_pt2.Z);
            temp[7] = new Vector3f(m_pt1.X, m_pt1.Y, m_pt2.Z);
            for(int i=0;i<8;i++)
            {
                // The same vector is passed as input and output, so each corner is overwritten in
                // place.
                T.TransformPoint(temp[i],temp[i]);
            }
            // The extremes start at opposite limits, so the first corner always sets both the min
            // and the max.
            float newxmin = float.MaxValue;
            float newymin = float.MaxValue;
            float newzmin = float.MaxValue;
            float newxmax = float.MinValue;
            float newymax = float.MinValue;
            float newzmax = float.MinValue;
            for (int i = 0; i < 8; i++)
            {
                if (temp[i].X < newxmin)
                {
                    newxmin = temp[i].X;
                }
                if (temp[i].X > newxmax)
                {
                    newxmax = temp[i].X;
                }
                if (temp[i].Y < newymin)
                {
                    newymin = temp[i].Y;
                }
                if (temp[i].Y > newymax)
                {
                    newymax = temp[i].Y;
                }
                if (temp[i].Z < newzmin)
                {
                    newzmin = temp[i].Z;
                }
                if (temp[i].Z > newzmax)
                {
                    newzmax = temp[i].Z;
                }
            }
            // Point1 always ends as the componentwise minimum and Point2 as the maximum, which
            // IsInside and IsHit rely on.
            m_pt1 = new Vector3f(newxmin, newymin, newzmin);
            m_pt2 = new Vector3f(newxmax, newymax, newzmax);
        }
    }
}
