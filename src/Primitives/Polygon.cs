using System;
using BraleLor.Transforms;
using BraleLor.Raytracer;

namespace BraleLor.Primitives
{
    /// <summary>
    /// Coplanar set of counterclockwise vertices defining a many-sided polygone
    /// </summary>
    /// <remarks>
    /// Do not use this class with dynamically generated lists since the vertex information it contains
    /// will have already been copied.
    /// </remarks>
    [Serializable]
    public class Polygon : Shape
    {
        /// <summary>
        /// Angles in the point-in-polygon test are summed with a tolerance. Anything at or above
        /// 0.999 of a full turn counts as enclosed.
        /// </summary>
        [NonSerialized]
        private static float MATCH_FACTOR = 0.999f;

        [NonSerialized]
        private static float m_maxAngle = MATCH_FACTOR * (2 * (float)Math.PI);

        /// <summary>
        /// Set of vertices making up the polygon in counter-clockwise order.  Must have at least 3.
        /// </summary>
        [System.ComponentModel.Description("Vertices in counter-clockwise order that make up polygon"), System.ComponentModel.Category("Polygon")]
        public Vector3f[] Vertices
        {
            get { return m_vertices; }
            set { m_vertices = value; }
        }

        /// <summary>
        /// Number of vertices making up polygon
        /// </summary>
        [System.ComponentModel.Description("Number of vertices in polygon"), System.ComponentModel.Category("Polygon")]
        public int NumVertices
        {
            // An empty or null vertex array reports 0.
            get
            {
                if (m_vertices == null)
                    return 0;
                return m_vertices.Length;
            }
        }

        /// <summary>
        /// Verifies that all vertices are coplanar
        /// </summary>
        [System.ComponentModel.Category("Polygon"), System.ComponentModel.Description("Indicates if set of vertices are coplanar")]
        public bool IsPlanar
        {
            get
            {
                if (m_vertices == null)
                    return false;
                // Three or fewer points are always coplanar.
                if (m_vertices.Length <= 3)
                    return true;

                Vector3f normal = Vector3f.Normal(m_vertices[0], m_vertices[1], m_vertices[2]);
                // The normals of consecutive vertex triples must lie along the same line. Either
                // direction will do, since a concave polygon turns the other way at a reflex
                // vertex, and a difference below Epsilon is rounding.
                for (int i = 1; i < m_vertices.Length - 2; i++)
                {
                    Vector3f newNormal = Vector3f.Normal(m_vertices[i], m_vertices[i + 1], m_vertices[i + 2]);
                    if (Math.Abs(Vector3f.Dot(newNormal, normal)) < 1 - Tracer.Epsilon)
                        return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Whether or not the polygon is visible from both sides
        /// </summary>
        [Editable, System.ComponentModel.Category("Polygon")]
        [System.ComponentModel.Description("A flag indicating whether the polygon is viewable from both sides")]
        public bool IsDoubleSided
        {
            get { return m_doubleSided; }
            set { m_doubleSided = value; }
        }

        public override bool Is2D
        {
            get { return true; }
        }

        private Vector3f[] m_vertices = new Vector3f[0];

        private Vector3f m_normal = null;

        /// <summary>
        /// Is it visible from either the top or the bottom?
        /// </summary>
        private bool m_doubleSided = false;

        /// <summary>
        /// Distance component d along vn for plane equation
        /// </summary>
        [NonSerialized]
        private float m_distance = 0;

        [NonSerialized]
        private Vector3f m_tPoint = null;

        /// <summary>
        /// Creates an uninitialized polygon
        /// </summary>
        public Polygon()
        {
        }

        /// <summary>
        /// Creates a new polygon with Vertices vertices
        /// </summary>
        /// <param name="Vertices">Counterclockwise set of vertices</param>
        public Polygon(Vector3f[] Vertices)
        {
            m_vertices = Vertices;
        }

        public override void DoPreRenderCalculations()
        {
            base.DoPreRenderCalculations();

            // Fewer than three vertices cannot define a plane or a normal.
            if (m_vertices == null || m_vertices.Length < 3)
            {
                throw new BadlyFormedObjectException(m_name, "Polygons must have at least 3 vertices.");
            }
            if (!IsPlanar)
            {
                throw new BadlyFormedObjectException(m_name, "All vertices in a polygon must be coplanar");
            }

            CalcNormal();

            // Collinear first vertices give a zero normal, and the plane would then be undefined.
            if (m_normal.Magnitude == 0)
            {
                throw new BadlyFormedObjectException(m_name, "Polygon has a zero-length normal");
            }

            // Plane equation n·p = d, taken from the first vertex.
            m_distance = Vector3f.Dot(m_vertices[0], m_normal);

            m_transformStack.CalculateComposite();

            // Computed once here. NormalAtPoint returns this same vector for every point.
            m_transformStack.NormalToWorldSpace(m_normal, m_tNormal);

            m_tPoint = new Vector3f();

            // Seeded from vertex 0, so the else-if below cannot miss a maximum: a value cannot be
            // both below the minimum and above the maximum.
            float xMin = m_vertices[0].X;
            float yMin = m_vertices[0].Y;
            float zMin = m_vertices[0].Z;
            float xMax = m_vertices[0].X;
            float yMax = m_vertices[0].Y;
            float zMax = m_vertices[0].Z;

            for (int i = 0; i < m_vertices.Length; i++)
            {
                if(m_vertices[i].X < xMin)
                {
                    xMin = m_vertices[i].X;
                }
                else if(m_vertices[i].X > xMax)
                {
                    xMax = m_vertices[i].X;
                }
                if(m_vertices[i].Y < yMin)
                {
                    yMin = m_vertices[i].Y;
                }
                else if(m_vertices[i].Y > yMax)
                {
                    yMax = m_vertices[i].Y;
                }
                if(m_vertices[i].Z < zMin)
                {
                    zMin = m_vertices[i].Z;
                }
                else if (m_vertices[i].Z > zMax)
                {
                    zMax = m_vertices[i].Z;
                }
            }

            // An axis-aligned box in object space, carried into world space.
            m_boundingBox = new BoundingBox(new Vector3f(xMin, yMin, zMin), new Vector3f(xMax, yMax, zMax));
            m_boundingBox.Transform(m_transformStack);
        }

        public override float DistanceToHit(Ray ray)
        {
            if (!m_boundingBox.IsHit(ray))
                return -1;

            m_transformStack.RayToObjectSpace(ray, m_tRay);

            // solve for t in the recast ray, then see if the contact point lies in the polygon
            float t = (Vector3f.Dot(m_tRay.Start, m_normal) - m_distance) / -Vector3f.Dot(m_normal, m_tRay.Direction);

            // Rejects hits behind the start, matching the other shapes' -1 miss value.
            if (t < 0)
                return -1;

            // Save space by overwriting the vector
            m_tRay.Direction.Multiply(t);
            m_tRay.Direction.Add(m_tRay.Start);
            
            if (PointIsInPolygon(m_tRay.Direction))
			{
                /**
                 * If we don't reattach the vector we'll completely destroy the ray that got 
                 * passed in.
                 */
				m_tRay.Direction.Subtract(m_tRay.Start);
				m_tRay.Direction.Divide(t);
				return t;
			} 
			else 
			{
				// Both branches undo the overwrite, so m_tRay.Direction is left as it was given.
				// This matters when another caller reads it afterwards.
				m_tRay.Direction.Subtract(m_tRay.Start);
				m_tRay.Direction.Divide(t);
				return -1;
			}
        }

        /// <summary>
        /// Calculates the normal at the given point on the polygon
        /// </summary>
        /// <param name="Point">Point on the polygon</param>
        /// <returns>Normal vector</returns>
        /// <remarks>
        /// One would think that the normals would need to be normalized, but no.
        /// The transformed normal obtained in CalcXForms is already normalized
        /// (and also transformed)
        /// </remarks>
        public override Vector3f NormalAtPoint(Vector3f Point)
        {
            // A single-sided polygon always returns the shared normal. Callers must not modify it.
            if (m_doubleSided)
            {
                m_transformStack.PointToObjectSpace(Point, m_tPoint);
                // The side is judged against the polygon's own plane n·p = d, in object space.
                if (Vector3f.Dot(m_tPoint, m_normal) - m_distance < 0)
                    return -m_tNormal;
            }
            return m_tNormal;
        }

        /// <summary>
        /// Calculates the normal by finding the cross product of the first 3 vertices.
        /// Normally, it is not a good idea to assume polygons are coplanar, but since this type of
        /// object checks for coplanarity when CalcXForms is called, we are at least
        /// insured that the first 3 points are coplanar
        /// </summary>
        private void CalcNormal()
        {
            m_normal = Vector3f.Normal(m_vertices[0], m_vertices[1], m_vertices[2]);
        }

        /// <summary>
        /// Determines whether the passed-in point lies on the polygon whose local normal has just been passed in.
        /// </summary>
        /// <param name="point">Point which is coplanar with polygon</param>
        /// <returns>Whether the point lies inside or on the polygon</returns>
        private bool PointIsInPolygon(Vector3f point)
        {
            // Winding-angle test: the angles subtended at the point by each edge, signed by their
            // turn about the normal, add up to about ±2π when the point is inside, and cancel out
            // when it is outside, also in the notch of a concave polygon.
            double angle = 0;
            Vector3f v0 = m_vertices[0];
            // The vertices are shifted in place to be relative to the point, then shifted back by
            // the Add calls below.
            v0.Subtract(point);
            Vector3f vEnd = v0;

            for (int i = 0; i < m_vertices.Length; i++)
			{
                // The modulo wraps the last edge back to vertex 0.
                vEnd = m_vertices[(i + 1) % m_vertices.Length];

				// get vectors used for angle subtended - shift points to 
				// satisfy the requirements in the Vector3f Angle method
                vEnd.Subtract(point);
				float turn = Vector3f.AngleRadians(v0, vEnd);
				angle += Vector3f.Dot(Vector3f.Normal(new Vector3f(), v0, vEnd), m_normal) < 0 ? -turn : turn;
                v0.Add(point);

                // make next vector start point of last vector
                v0 = vEnd;
			}
            // Restores the final vertex, whose shift the loop does not undo.
            vEnd.Add(point);

			// The sum is -2π where the normal, taken from the first three vertices, points against
			// the winding, as it does at a reflex second vertex.
			if(Math.Abs(angle) >= m_maxAngle) 
                return true;
            else 
                return false;
        }

        public override bool IsInside(Vector3f Point)
        {
            return false;
        }
    }
}
