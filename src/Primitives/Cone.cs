using System;
using BraleLor.Editors;
using BraleLor.Transforms;
using BraleLor.Raytracer;

namespace BraleLor.Primitives
{
    /// <summary>
    /// Class that can describe a cone (including a cylinder) in world space
    /// </summary>
    [Serializable]
    public class Cone : Shape
    {
        [NonSerialized]
        private Vector3f m_tBase;

        [NonSerialized]
        private Vector3f m_tTop;

        [NonSerialized]
        private float m_tTopRadius;

        [NonSerialized]
        private float m_tBaseRadius;

        /// <summary>
        /// 3D position of base of cone (or one end of cylinder)
        /// </summary>
        [System.ComponentModel.Description("Position of base of cone"), Editable, System.ComponentModel.Category("Cone")]
        public Vector3f Base
        {
            // Returns the stored vector itself, so changing its components moves the base without
            // passing through this setter.
            get { return m_base; }
            set
            {
                m_base = value;
            }
        }

        /// <summary>
        /// 3D position of top of cone (or other end of cylinder)
        /// </summary>
        [System.ComponentModel.Description("Position of top of cone"), Editable, System.ComponentModel.Category("Cone")]
        public Vector3f Top
        {
            get { return m_top; }
            set
            {
                m_top = value;
            }
        }

        /// <summary>
        /// 3D length of cone from base to apex (or one cylinder end to the other cylinder end).
        /// Setting this changes the length of the axis, and keeps the top and base radii
        /// </summary>
        [System.ComponentModel.Description("Height of the cone from the base"), Editable, System.ComponentModel.Category("Cone")]
        public float Height
        {
            get { return m_height; }
            set
            {
                // Keeps the direction from base to top but moves the top along it. For example,
                // base (0,0,0), top (0,2,0) and Height 5 give a top of (0,5,0).
                m_height = value;

                // hard-recalculate the top point...
                Vector3f axis = m_top - m_base;
                axis.Normalize();
                axis.Multiply(m_height);
                m_top = m_base + axis;
            }
        }

        /// <summary>
        /// 3D size of base of cone (or one cylinder end).  Cannot be negative.
        /// </summary>
        [Editable, System.ComponentModel.Category("Cone"), System.ComponentModel.Description("Radius of base")]
        public float BaseRadius
        {
            get { return m_baseRadius; }
            set
            {
                m_baseRadius = value;               
            }
        }

        /// <summary>
        /// 3D size of top of cone (or other cylinder end).  Cannot be negative.
        /// </summary>
        [System.ComponentModel.Description("Radius of top"), Editable, System.ComponentModel.Category("Cone")]
        public float TopRadius
        {
            get { return m_topRadius; }
            set
            {
                m_topRadius = value;
            }
        }

        /// <summary>
        /// Whether the cone has end caps or not
        /// </summary>
        [System.ComponentModel.Description("Whether the cone has end caps or not"), Editable, System.ComponentModel.Category("Cone")]
        public bool Capped
        {
            get { return m_capped; }
            set { m_capped = value; }
        }

        /// <summary>
        /// Compares the current radii on every call, unlike m_isCylinder, which is only refreshed
        /// by DoPreRenderCalculations.
        /// </summary>
        public bool IsCylinder { get { return Math.Abs(m_baseRadius - m_topRadius) < Tracer.Epsilon; } }

        private float m_height = 1;

        private float m_topRadius = 0;

        private float m_baseRadius = 2;

        private bool m_capped = true;

        /// <summary>
        /// 3D Position of base of cone
        /// </summary>
        private Vector3f m_base = null;

        /// <summary>
        /// 3D Position of top of cone
        /// </summary>
        private Vector3f m_top = null;

        [NonSerialized]
        private float m_dist = 0;

        [NonSerialized]
        private LastHitType m_lastHit = LastHitType.None;

        private enum LastHitType { Side, Top, Base, None };

        [NonSerialized]
        private bool m_isCylinder = false;

        [NonSerialized]
        private Vector3f m_axis = null;

        [NonSerialized]
        private Vector3f m_tPoint = null;

        [NonSerialized]
        private Vector3f m_tDir = null;

        /// <summary>
        /// Constructs a default cone with a base radius of 1, a top radius of 0, and a height of 1
        /// that is positioned at (0,0,0) in world space.
        /// </summary>
        public Cone()
        {
            m_base = new Vector3f(0, 0, 0);
            m_top = new Vector3f(0, 1, 0);
            m_baseRadius = 1;
            m_topRadius = 0;
        }

        /// <summary>
        /// Constructs a cone with given base and top positions
        /// </summary>
        /// <param name="BasePosition">Position of base of cone in 3D world space</param>
        /// <param name="BaseRadius">Radius of base</param>
        /// <param name="TopPosition">Position of top of cone in 3D world space</param>
        /// <param name="TopRadius">Radius of top end of cone</param>
        public Cone(Vector3f BasePosition, float BaseRadius, Vector3f TopPosition, float TopRadius)
        {
            m_baseRadius = BaseRadius;
            m_topRadius = TopRadius;
            m_base = BasePosition;
            m_top = TopPosition;            
        }

        /// <summary>
        /// Constructs a cone, using preset base and top points, but this time with passed-in base radius and top radius
        /// (overall height also given).
        /// </summary>
        /// <param name="BaseRadius">Radius of base</param>
        /// <param name="TopRadius">Radius of top end of cone</param>
        /// <param name="Height">Height of cone (from position of base)</param>
        public Cone(float BaseRadius, float TopRadius, float Height)
        {
            // base at the origin, top Height above it
            m_base = new Vector3f(0, 0, 0);
            m_top = new Vector3f(0, Height, 0);

            m_baseRadius = BaseRadius;
            m_topRadius = TopRadius;
            m_height = Height;
        }

        /// <summary>
        /// Translates all cone and ray data from world space to object space so that queries will be much simpler.
        /// First, all relevant data is translated to cone space (z up, base at origin, top at (0,0,height)).
        /// Then, the cone data is normalized to the unit cone to light space (base at (0, 0, 0), top at (0, 0, 1),
        /// base radius == top radius == 1 at an arbitrary (x,y) angle).
        /// Each cone is preprocessed and calculations necessary to make queries fast are figured out
        /// </summary>
        /// <exception cref="BadlyFormedObjectException">Object not specified well enough</exception>
        public override void DoPreRenderCalculations()
        {
            // The base class runs first; the checks below then reject shapes that cannot be turned
            // into a unit cone.
            base.DoPreRenderCalculations();
            /* illegal cone check */
            if (m_baseRadius < 0.0 || m_topRadius < 0.0)
            {
                throw new BadlyFormedObjectException(m_name, "A cone cannot have a negative radius");
            }
            // Both radii zero would leave no surface, and in the cone branch would make the apex
            // shift zero divided by zero.
            if (m_baseRadius == m_topRadius && m_topRadius == 0.0)
            {
                throw new BadlyFormedObjectException(m_name, "At least one end of the cone must have a positive radius.");
            }
            if (m_base == null || m_top == null)
            {
                throw new BadlyFormedObjectException(m_name, "Serious error. Base or Top was null.");
            }

            // cone's arbitrary location and dimensions
            // make it simple to calculate xform from cone to local light space
            // first, get the top radius bigger by chopping off the top of the cone at the right height.
            // then we have simply a unit cone already normalized for its xform to local light space

            // either top and base have same size, or top and base are orderable by size
            m_isCylinder = Math.Abs(m_baseRadius - m_topRadius) < Tracer.Epsilon;

            Vector3f translateVec;
            Scale scaling;
            if (m_isCylinder)
            {
                // For a cylinder, the small-end cap sits at local z = m_dist, which is 0 here.
                m_dist = 0; // base of cylinder lies at t = 0
                m_axis = m_top - m_base;
                m_height = m_axis.Magnitude;
                m_axis.Normalize();
                translateVec = m_top;
                // Negative scales anchored at m_top put local z = 0 at the top and z = 1 at the
                // base. The "Base" cap at z = 1 is therefore m_base.
                scaling = new Scale(-m_topRadius, -m_topRadius, -m_height);
            }
            else
            {
                // Swaps ends so the t-prefixed fields always have the larger radius as "top". This
                // means the apex is always beyond the smaller end.
                if (m_topRadius < m_baseRadius)
                {
                    m_tTopRadius = m_baseRadius;
                    m_tBaseRadius = m_topRadius;
                    m_tTop = m_base;
                    m_tBase = m_top;
                }
                else
                {
                    m_tTopRadius = m_topRadius;
                    m_tBaseRadius = m_baseRadius;
                    m_tTop = m_top;
                    m_tBase = m_base;
                }

                m_axis = m_tTop - m_tBase;
                m_height = m_axis.Magnitude;
                m_axis.Normalize();

                // This is the distance from the apex to the smaller end, found by similar
                // triangles. For example, radii 1 and 2 with height 4 give shift 4, extended
                // height 8 and m_dist 0.5.
                float shift = (m_tBaseRadius * m_height) / (m_tTopRadius - m_tBaseRadius);
                translateVec = m_axis * shift;
                // The translation point is the apex, which lies shift units past the smaller end,
                // away from the larger one.
                translateVec = m_tBase - translateVec;
                float extendedHeight = shift + m_height;

                // Local z at the smaller end, and also its radius in the unit cone x²+y² = z². The
                // surface is kept only for z in [m_dist, 1].
                m_dist = shift / extendedHeight;

                // The larger end lands at local z = 1 with radius 1.
                scaling = new Scale(m_tTopRadius, m_tTopRadius, extendedHeight);
            }

            // calc angle between this and the z axis
            float cosAngle = m_axis.Z;
            Vector3f rotAxis;
            // Along ±Z the axis (-Y, X, 0) would be zero, so X is used instead; rounding can also
            // push Z just past ±1, where Acos would return NaN, so it is clamped.
            if (Math.Abs(cosAngle) >= 1)
            {
                rotAxis = new Vector3f(1, 0, 0);
                cosAngle = (cosAngle < 0) ? -1 : 1;
            }
            else
                rotAxis = new Vector3f(-m_axis.Y, m_axis.X, 0);

            Transform rotation = Transform.ComputeAxisRotationTransform(rotAxis, (float)Math.Acos(cosAngle));

            // final xform
            // (translate(scale(axisrotate(vector))))

            Matrix4x4f xform = rotation.Matrix * scaling.Matrix;
            Translate translate = new Translate(translateVec);
            xform = translate.Matrix * xform;
            Transform trans = new Transform(xform);

            // Works on a clone so the shape's own stack is left unchanged; the local-to-world step
            // is appended only to the copy.
            m_tTransformStack = (TransformStack)m_transformStack.Clone();
            m_tTransformStack.Add(trans);
            m_tTransformStack.CalculateComposite();

            // Box around the local shape, with x and y in [-1, 1] and z in [0, 1], then carried
            // into world space.
            m_boundingBox = new BoundingBox(new Vector3f(-1, 1, 0), new Vector3f(1, -1, 1));

            m_boundingBox.Transform(m_tTransformStack);

            // From here on these fields are only scratch buffers reused by each query. m_axis no
            // longer holds the axis direction.
            m_axis = new Vector3f();
            m_tPoint = new Vector3f();
            m_tDir = new Vector3f();
        }


        /// <summary>
        /// Determines the distance to the first contact with a given ray
        /// </summary>
        /// <param name="ray">Any arbitrary ray</param>
        /// <returns>Found distance (t) to first contact, or -1 if there is no hit</returns>
        /// <remarks>Translates ray into cone local light space to interact with the cone.</remarks>
        public override float DistanceToHit(Ray ray)
        {
            // Cheap rejection before the object-space transform.
            if (!m_boundingBox.IsHit(ray))
                return -1;

            // Results are written into per-instance buffers. Each query overwrites the previous
            // one, and m_lastHit keeps the last side hit for NormalAtPoint.
            m_tTransformStack.PointToObjectSpace(ray.Start, m_tPoint);
            m_tRay.Start = m_tPoint;

            m_tTransformStack.DirectionToObjectSpaceNoNormalize(ray.Direction, m_tDir);

            // Sets the caller's ray.Inside as a side effect, using the local start point.
            ray.Inside = IsInsideTranslated(m_tRay.Start);

            // The direction is left unnormalised on purpose. Its length converts a local distance
            // to a world one, so local t 6 with magnitude 2 gives a returned 3.
            float magnitude = m_tDir.Magnitude;

            m_tDir.Normalize();
            m_tRay.Direction = m_tDir;

            // With a unit direction, x²+y² near zero means the ray runs along the cylinder axis
            // and can only hit the caps.
            float len = m_tRay.Direction.X * m_tRay.Direction.X + m_tRay.Direction.Y * m_tRay.Direction.Y;

            float tSide;
            float tCap;
            
            float b, a, c, cdx, relH;
            
            tSide = tCap = -1;

            if (m_isCylinder)
            {
                // if ray is not parallel to cylinder's axis
                if (len > Tracer.Epsilon)
                {
                    // Half-b form of the quadratic for x²+y² = 1. The roots are t = (-b ± sqrt(b²
                    // - len·a)) / len, and a negative c means the ray misses the side.
                    b = m_tRay.Start.X * m_tRay.Direction.X + m_tRay.Start.Y * m_tRay.Direction.Y;
                    a = m_tRay.Start.X * m_tRay.Start.X + m_tRay.Start.Y * m_tRay.Start.Y - 1.0f;
                    c = b * b - len * a;

                    if (c >= 0.0f)
                    {
                        c = (float)Math.Sqrt(c);

                        cdx = (-b + c) / len;

                        // check if t of intersection is greater than t of start of ray object,
                        // and if the height of the intersection is on the unit cone
                        relH = m_tRay.Start.Z + cdx * m_tRay.Direction.Z;
                        // Accepts only hits ahead of the start whose local height lies between the
                        // ends.
                        if (cdx > Tracer.Epsilon && relH >= 0 && relH <= 1)
                        {
                            m_lastHit = LastHitType.Side;
                            tSide = cdx/magnitude;
                        }

                        cdx = (-b - c) / len;

                        relH = m_tRay.Start.Z + cdx * m_tRay.Direction.Z;
                        if (cdx > Tracer.Epsilon && relH >= 0 && relH <= 1)
                        {
                            m_lastHit = LastHitType.Side;
                            float t = cdx / magnitude;
                            // Keeps the nearer of the two accepted roots.
                            if (tSide < 0 || (t < tSide && t >= 0))
                                tSide = t;
                        }
                    }
                }
            }
            else
            {
                // Terms of the quadratic for the double cone x²+y² = z². The z-terms enter with a
                // minus sign.
                len = m_tRay.Direction.X * m_tRay.Direction.X + m_tRay.Direction.Y * m_tRay.Direction.Y -
                    m_tRay.Direction.Z * m_tRay.Direction.Z;
                b = m_tRay.Direction.X * m_tRay.Start.X + m_tRay.Direction.Y * m_tRay.Start.Y -
                    m_tRay.Direction.Z * m_tRay.Start.Z;
                a = m_tRay.Start.X * m_tRay.Start.X + m_tRay.Start.Y * m_tRay.Start.Y -
                    m_tRay.Start.Z * m_tRay.Start.Z;

                // len ≈ 0 means the ray is parallel to a line of the cone, and the equation
                // becomes linear: 2b·t + a = 0.
                if (Math.Abs(len) < Tracer.Epsilon)
                {
                    if (Math.Abs(b) > Tracer.Epsilon)
                    {
                        cdx = -0.5f * a / b;
                        relH = m_tRay.Start.Z + cdx * m_tRay.Direction.Z;
                        // relH ≥ m_dist cuts off the apex side, which also drops the mirrored
                        // lower nappe.
                        if (cdx > Tracer.Epsilon && relH >= m_dist && relH <= 1)
                        {
                            m_lastHit = LastHitType.Side;
                            tSide = cdx/magnitude;
                        }
                    }
                }
                else
                {
                    c = b*b - len*a;
                    if (c >= 0)
                    {
                        c = (float) Math.Sqrt(c);
                        cdx = (-b - c)/len;

                        relH = m_tRay.Start.Z + cdx * m_tRay.Direction.Z;

                        if (cdx > Tracer.Epsilon && relH >= m_dist && relH <= 1)
                        {
                            m_lastHit = LastHitType.Side;
                            tSide = cdx / magnitude;                            
                        }

                        cdx = (-b + c) / len;

                        relH = m_tRay.Start.Z + cdx * m_tRay.Direction.Z;

                        // check if t of intersection is greater than t of start of ray object,
                        // and if the height of the intersection is on the unit cone
                        if (cdx > Tracer.Epsilon && relH >= m_dist && relH <= 1)
                        {
                            m_lastHit = LastHitType.Side;
                            float t = cdx / magnitude;
                            if (tSide < 0 || (t >= 0 && t < tSide))
                                tSide = t;
                        }
                    }
                }
            }

            // Caps are tested only when Capped is set. They are the planes z = 1 (the larger end,
            // "Base") and z = m_dist (the smaller end, "Top").
            if (m_capped)
            {
                // check base cap
                cdx = (1 - m_tRay.Start.Z) / m_tRay.Direction.Z;

                // calculate base cap formula x,y
                // see whether intersection falls in range
                float x, y;
                x = m_tRay.Start.X + cdx * m_tRay.Direction.X;
                y = m_tRay.Start.Y + cdx * m_tRay.Direction.Y;

                // first check if hit is on base cap
                if (x * x + y * y <= 1 && cdx > Tracer.Epsilon)
                {
                    m_lastHit = LastHitType.Base;
                    tCap = cdx / magnitude;
                }

                // then check if top cap was hit to see which is smaller
                cdx = (m_dist - m_tRay.Start.Z) / m_tRay.Direction.Z;
                x = m_tRay.Start.X + cdx * m_tRay.Direction.X;
                y = m_tRay.Start.Y + cdx * m_tRay.Direction.Y;

                // if x^2 + y^2 lies within the cap's disk, the cap was hit.
                // if distance is closer than previous base cap hit or there was no
                // base cap hit, we know top_cap_hit is the new closest cap contact
                if (x * x + y * y <= (m_isCylinder ? 1 : m_dist * m_dist) && cdx > Tracer.Epsilon)
                {
                    float t = cdx / magnitude;
                    if((t >= 0 && t < tCap) || tCap < 0)
                    {
                        tCap = t;
                        m_lastHit = LastHitType.Top;
                    }
                }

                // At this point, we know either the cone or one of its caps was hit--or none were
                if (tSide < 0 || (((tCap >= 0) && (tCap <= tSide))))
                    return tCap;
            }
            // Otherwise the side result is returned, which may be -1. m_lastHit is forced to Side
            // even on a miss.
            m_lastHit = LastHitType.Side;
            return tSide;
        }

        /// <summary>
        /// Returns the surface normal of the cone at the point given
        /// </summary>
        /// <param name="Point">Point which is required to lie on surface</param>
        /// <returns>Surface normal at this point</returns>
        /// <remarks>One would think that normals would need to be normalized,
        /// but since they're taken from a unit cone and xformed, they won't be--
        /// thus the Calc'd Values from the Primitive class will hold up</remarks>
        public override Vector3f NormalAtPoint(Vector3f Point)
        {
            //No precalc values available, since the hitPoint will always be different
            //so no precalc values, because that needs to be calculated per ray

            m_tTransformStack.PointToObjectSpace(Point, m_tPoint);

            // Relies on m_lastHit from the latest DistanceToHit, so it must be called for that
            // same hit, before any other query on this cone.
            switch(m_lastHit)
            {
                case LastHitType.Side:
                    // The gradient of x²+y²-1 is (x, y, 0).
                    if (m_isCylinder)
                    {
                        m_tPoint.Z = 0;
                    }
                    else
                    {
                        // The gradient of x²+y²-z² is (x, y, -z).
                        m_tPoint.Z = -m_tPoint.Z;
                    }
                    break;
                case LastHitType.Base:
                    m_tPoint.X = 0;
                    m_tPoint.Y = 0;
                    m_tPoint.Z = 1;
                    break;
                case LastHitType.Top:
                    m_tPoint.X = 0;
                    m_tPoint.Y = 0;
                    m_tPoint.Z = -1;
                    break;
            }

            // Converted back with the normal transform, because the non-uniform scale would skew a
            // normal that was transformed as a point.
            m_tTransformStack.NormalToWorldSpace(m_tPoint, m_tNormal);
            return m_tNormal;
        }

        /// <summary>
        /// Returns whether a point lies inside or on the edge of the cone
        /// </summary>
        /// <param name="Point">Arbitrary point</param>
        /// <returns>Whether it lies inside or on the boundary</returns>
        public override bool IsInside(Vector3f Point)
        {
            m_tTransformStack.PointToObjectSpace(Point, m_tPoint);
            return IsInsideTranslated(m_tPoint);
        }

        /// <summary>
        /// Returns whether a passed-in point is inside or on the edge of the cone
        /// </summary>
        /// <param name="tPoint">Arbitrary point</param>
        /// <returns>Whether it lies inside or on the boundary</returns>
        private bool IsInsideTranslated(Vector3f tPoint)
        {
            // prelim - radius squared
            // be more permissive for capped cones, since the user will be viewing from the outside, and
            // everything will be translated from the outside to inside X limited view
            float xy = tPoint.X * tPoint.X + tPoint.Y * tPoint.Y;
            // When capped, a negative epsilon shrinks the test so points on the surface count as
            // outside. Otherwise the test grows by epsilon.
            float epsilon = m_capped ? -Tracer.Epsilon : Tracer.Epsilon;
            if (m_isCylinder)
            {
                // trivially check outside first
                if (xy > 1 + epsilon || tPoint.Z < 0 - epsilon || tPoint.Z > 1 + epsilon)
                    return false;
                return true;
            }

            float z2 = tPoint.Z * tPoint.Z;

            // Inside the cone means radius² ≤ z² and local height between m_dist and 1.
            if (xy > z2 + epsilon || tPoint.Z < m_dist - epsilon || tPoint.Z > 1 + epsilon)
                return false;

            // otherwise, we are ensured that it is within the cone

            return true;
        }
    }
}
