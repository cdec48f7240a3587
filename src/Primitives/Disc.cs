using System;
using BraleLor.Raytracer;
using BraleLor.Transforms;

namespace BraleLor.Primitives
{
    /// <summary>
    /// A flat, circular, two-dimensional object in the 3D world.
    /// </summary>
    /// <remarks>
    /// Discs are defined by their center position and radius.
    /// Discs have no inside.
    /// </remarks>
    [Serializable]
    public class Disc : Shape
    {
        /// <summary>
        /// Radius of disc
        /// </summary>
        [Viewable, System.ComponentModel.Description("Radius of disc"), System.ComponentModel.Category("Disc")]
        public float Radius
        {
            get { return m_radius; }
            set 
            {
                // Values below zero are clamped to 0. DoPreRenderCalculations still rejects a zero
                // radius, and the constructors do not clamp at all.
                m_radius = value;
                if (m_radius < 0)
                    m_radius = 0;
            }
        }

        /// <summary>
        /// Whether the disc is view-able from both sides or not.
        /// </summary>
        [System.ComponentModel.Description("A double-sided disc has a surface normal on either side."), Editable, System.ComponentModel.Category("Disc")]
        public bool IsDoubleSided
        {
            get { return m_doubleSided; }
            set { m_doubleSided = value; }
        }

        /// <summary>
        /// Position in 3D space of the center of the disc
        /// </summary>
        [System.ComponentModel.Description("Position in world coordinates of the center of the disc"), Editable, System.ComponentModel.Category("Disc")]
        public Vector3f Position
        {
            // The stored vector is returned itself, so editing its components moves the disc.
            get { return m_position; }
            set { m_position = value; }
        }

        protected float m_radius = 1;

        /// <summary>
        /// A double-sided disc will be viewable from either side.
        /// </summary>
        protected bool m_doubleSided = false;

        protected Vector3f m_position = null;

        /// <summary>
        /// Reported as flat; IsInside is always false.
        /// </summary>
        public override bool Is2D
        {
            get { return true; }
        }


        [NonSerialized]
        private float m_radiusSquared = 1;

        [NonSerialized]
        private Vector3f m_tPoint = null;

        /// <summary>
        /// Yields a disc which is not double-sided, has a positive y normal, lies in the xz plane,
        /// has a radius of 1 and lies centered at (0,0,0).
        /// </summary>
        public Disc()
        {
            m_radius = 1;
            m_position = new Vector3f(0, 0, 0);
        }

        /// <summary>
        /// Yields a disc of the given radius centered at (0,0,0) in the xz plane with a +y normal.
        /// The disc is single-sided
        /// </summary>
        /// <param name="Radius">Radius of disc</param>
        public Disc(float Radius)
        {
            m_radius = Radius;
            m_position = new Vector3f(0, 0, 0);
        }

        /// <summary>
        /// Yields a disc with the specified position and radius
        /// </summary>
        /// <param name="Position">3D point in world space where center of disc lies</param>
        /// <param name="Radius">Radius of disc around Position</param>
        public Disc(Vector3f Position, float Radius)
        {
            m_radius = Radius;
            m_position = Position;
        }

        /// <summary>
        /// Performs calculations on surface transform necessary to perform hit queries faster
        /// </summary>
        /// <exception cref="BadlyFormedObjectException">If position is null or radius is not positive</exception>
        public override void DoPreRenderCalculations()
        {
            base.DoPreRenderCalculations();

            /* Error checking */
            if (m_radius <= 0)
            {
                throw new BadlyFormedObjectException(m_name, "A disc must have a positive radius");
            }
            if (m_position == null)
            {
                throw new BadlyFormedObjectException(m_name, "Serious error. Position is null");
            }

            // Cached so the hit test compares squared lengths without a square root.
            m_radiusSquared = m_radius * m_radius;

            m_tTransformStack = (TransformStack)m_transformStack.Clone();
            Translate translate = new Translate(m_position);
            // Only a translation is pushed, so local units equal world units relative to the
            // shape's own stack. That is why the hit test uses the real radius.
            m_tTransformStack.Push(translate);
            m_tTransformStack.CalculateComposite();

            m_tPoint = new Vector3f();

            // The box is zero-thick in y because the disc lies in the local xz plane.
            m_boundingBox = new BoundingBox(new Vector3f(-m_radius, 0, -m_radius), new Vector3f(m_radius, 0, m_radius));
            m_boundingBox.Transform(m_tTransformStack);
        }

        /// <summary>
        /// Returns the distance from the ray start to where the ray intersects the 
        /// disc.  If the ray does not
        /// intersect the disc, returns -1.
        /// </summary>
        /// <param name="ray">A ray</param>
        /// <returns>Distance t along Ray to point of contact</returns>
        public override float DistanceToHit(Ray ray)
        {
            if (!m_boundingBox.IsHit(ray))
                return -1;

            // Fills the per-instance m_tRay with the ray in disc space. The caller's ray is not
            // modified.
            m_tTransformStack.RayToObjectSpace(ray, m_tRay);

            // calculate where the ray hits the xz plane (by y = 0)
            float t = m_tRay.Start.Y / -m_tRay.Direction.Y;

            // if the ray hits behind the start of the ray we've missed
            if (t < 0)
                return -1;

            // Save space by overwriting the vector
            m_tRay.Direction.Multiply(t);
            m_tRay.Direction.Add(m_tRay.Start);

            // The local centre is at the origin, so the hit is inside when |point|² ≤ radius².
            if (m_tRay.Direction.MagnitudeSquared <= m_radiusSquared)
                return t;

            return -1;
        }

        /// <summary>
        /// Returns the normal of the surface given the point on surface (never checks
        /// if this is really a point on the surface so make sure).
        /// Disc normal is always +/-j since disc always lies on xz plane.
        /// </summary>
        /// <param name="Point">Point which lies on the surface of the disc.</param>
        /// <returns>Surface normal of the disc at the point given</returns>
        public override Vector3f NormalAtPoint(Vector3f Point)
        {
            m_tTransformStack.PointToObjectSpace(Point, m_tPoint);

            m_tNormal.X = 0;
            m_tNormal.Y = 1;
            m_tNormal.Z = 0;
            // A single-sided disc always reports +y. A double-sided one flips the normal for
            // points below the plane, so shading faces the viewer's side.
            if (m_doubleSided && m_tPoint.Y < 0)
                m_tNormal.Y = -1;

            m_tTransformStack.NormalToWorldSpace(m_tNormal, m_tNormal);
            return m_tNormal;
        }

        /// <summary>
        /// Checks if the given point is "inside" the disc.
        /// Always returns false for discs since there is no inside for discs
        /// in the BraleLor.
        /// </summary>
        /// <param name="Point">Arbitrary point in space</param>
        /// <returns>Whether or not it lies inside a disc</returns>
        public override bool IsInside(Vector3f Point)
        {
            return false;
        }
    }
}
