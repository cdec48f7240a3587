using System;
using BraleLor.Transforms;
using BraleLor.Raytracer;
using System.ComponentModel;
namespace BraleLor.Primitives
{
    /// <summary>
    /// Box shape (a rectangular prism)
    /// </summary>
    [Serializable]
    public class Box : Shape
    {
        private float m_width;
        private float m_height;
        private float m_depth;
        private Vector3f m_position;
        /// <summary>
        /// Records which face the latest DistanceToHit entered through. NormalAtPoint reads it, so
        /// it must be called after DistanceToHit for the same ray.
        /// </summary>
        private enum LastHit {Left,Right,Top,Bottom,Front,Back,None};
        [NonSerialized]
        private LastHit m_tLastHit = LastHit.None;
        [NonSerialized]
        private Vector3f m_tPoint = null;

        /// <summary>
        /// False
        /// </summary>
        public override bool Is2D
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Width of the box
        /// </summary>
        [Category("Box"), Description("Width of the box")]
        public float Width
        {
            get { return m_width; }
            set { m_width = value; }
        }
        /// <summary>
        /// Height of the box
        /// </summary>
        [Category("Box"), Description("Height of the box")]
        public float Height
        {
            get { return m_height; }
            set { m_height = value; }
        }
        /// <summary>
        /// Depth of the box
        /// </summary>
        [Category("Box"), Description("Depth of the box")]
        public float Depth
        {
            get { return m_depth; }
            set { m_depth = value; }
        }
        /// <summary>
        /// Position of the center of the box
        /// </summary>
        [Category("Box"), Description("Position of the center of the box")]
        public Vector3f Position
        {
            get { return m_position; }
            set { m_position = value; }
        }
        /// <summary>
        /// Constructs a unit cube at (0,0,0)
        /// </summary>
        public Box()
        {
            m_position = new Vector3f(0, 0, 0);
            m_width = m_height = m_depth = 1.0f; 
        }
        /// <summary>
        /// Constructs a unit sized cube at the specified position
        /// </summary>
        /// <param name="Position">pos</param>
        public Box(Vector3f Position) 
        { 
            m_position = Position;
            m_width = m_height = m_depth = 1.0f;
        }
        /// <summary>
        /// Constructs a box with the given dimensions
        /// </summary>
        /// <param name="Width">width</param>
        /// <param name="Height">height</param>
        /// <param name="Depth">depth</param>
        public Box(float Width, float Height, float Depth) 
        {
            m_position = new Vector3f(0, 0, 0);
            m_width = Width;
            m_height = Height;
            m_depth = Depth;
        }
        /// <summary>
        /// Constructs a box with the using the specified position and dimensions
        /// </summary>
        /// <param name="Position">position</param>
        /// <param name="Width">width</param>
        /// <param name="Height">height</param>
        /// <param name="Depth">depth</param>
        public Box(Vector3f Position, float Width, float Height, float Depth)
        {
            m_position = Position;
            m_width = Width;
            m_height = Height;
            m_depth = Depth;
        }

        public override void DoPreRenderCalculations()
        {
            base.DoPreRenderCalculations();
            if (m_position == null)
            {
                throw new BadlyFormedObjectException(m_name, "Position must not be null");
            }
            // Zero is allowed, which gives a flat box. Negative sizes are rejected.
            if (m_width < 0 || m_height < 0 || m_depth < 0)
            {
                throw new BadlyFormedObjectException(m_name, "Box dimensions must be non-negative");
            }
            // Object space is the unit cube from 0 to 1. The stack maps it to world space by
            // scaling and then moving the cube's centre to Position.
            Scale s = new Scale(m_width, m_height, m_depth);
            Translate t = new Translate(m_position);
            // This offset of minus half the size centres the box on Position.
            Translate offset = new Translate(new Vector3f(-m_width/2, -m_height/2, -m_depth/2));
            // The user's stack is cloned, so the added steps never build up across repeated
            // renders.
            m_tTransformStack = (TransformStack)m_transformStack.Clone();
            m_tTransformStack.Add(offset);
            m_tTransformStack.Add(s);
            m_tTransformStack.Push(t);
            m_tTransformStack.CalculateComposite();
            // The world bounds come from the transformed stack, which already scales the object
            // space unit cube to the box's size.
            m_boundingBox = new BoundingBox(new Vector3f(0, 0, 0), new Vector3f(1, 1, 1));
            m_boundingBox.Transform(m_tTransformStack);
            m_tPoint = new Vector3f();
        }

        public override float DistanceToHit(Ray ray) 
        {
            // The cheap world-space box test rejects most rays before the object-space transform.
            if (!m_boundingBox.IsHit(ray))
            {
                return -1;
            }
            m_tTransformStack.RayToObjectSpace(ray, m_tRay);

            float tNear = float.MinValue, tFar = float.MaxValue, t1, t2;
            LastHit t;
            float epsilon = Raytracer.Tracer.Epsilon;
            // Inside is written back onto the caller's ray so the tracer knows the hit is an exit.
            bool inside = IsInsideTranslated(m_tRay.Start);
            ray.Inside = inside;
            // A ray from inside leaves through the nearest of the exit planes ahead of it.
            if (inside) { tNear = float.MaxValue; }

            // Reset before each test, so a miss or a ray that never crosses a slab leaves no face,
            // and the normal is then zero.
            m_tLastHit = LastHit.None;
            // x axis
            if (m_tRay.Direction.X < epsilon && m_tRay.Direction.X > -epsilon)
            {
                // Parallel rays must already lie within the slab from 0 to 1 on that axis, or they
                // can never hit.
                if (m_tRay.Start.X + epsilon < 0 || m_tRay.Start.X - epsilon > 1)
                {
                    return -1.0f;
                }
            }
            else
            {
                t1 = (0 - m_tRay.Start.X) / m_tRay.Direction.X;
                t2 = (1 - m_tRay.Start.X) / m_tRay.Direction.X;
                if (!inside)
                {
                    // For an outside ray, the entry plane sets the face. Crossing x = 1 first (t1
                    // > t2 before the swap) means entering through Right.
                    if (t1 > t2) { float ta = t1; t1 = t2; t2 = ta; t = LastHit.Right; }
                    else { t = LastHit.Left; } // we have to know which plane the ray hits last so as to be able to find the normal at that face; but only the set the LastHit variable, if t1>tNear and if it's outside the box, that's the normal to return; otherwise we have to
                    // Only the slab entered last decides the hit face, because that entry is the
                    // true surface point.
                    if (t1 > tNear)            // keep looking
                    {
                        tNear = t1;
                        m_tLastHit = t;
                    }
                    if (t2 < tFar) { tFar = t2; }
                    if (tNear > tFar)
                    {
                        return -1.0f;
                    }
                }
                else
                {
                    // For a ray starting inside, the plane behind the start (negative t) is
                    // ignored. The exit plane ahead becomes t1 so it can set the face.
                    if (t2 >= 0 && (t1 > t2 || t1 < 0)) { float ta = t1; t1 = t2; t2 = ta; t = LastHit.Right; }
                    else { t = LastHit.Left; }
                    if (t1 < tNear && t1 >= 0) 
                    { 
                        tNear = t1; 
                        m_tLastHit = t; 
                    }
                    if (t2 < tFar && t2 >= 0) { tFar = t2; }
                    if ((tNear > tFar) || (tFar < 0))
                    {
                        return -1.0f;
                    }
                }
            }
            // y axis
            if (m_tRay.Direction.Y < epsilon && m_tRay.Direction.Y > -epsilon)
            {
                if (m_tRay.Start.Y < 0 || m_tRay.Start.Y > 1)
                {
                    return -1.0f;
                }
            }
            else
            {
                t1 = (0 - m_tRay.Start.Y) / m_tRay.Direction.Y;
                t2 = (1 - m_tRay.Start.Y) / m_tRay.Direction.Y;
                if (!inside)
                {
                    if (t1 > t2) { float ta = t1; t1 = t2; t2 = ta; t = LastHit.Top; }
                    else { t = LastHit.Bottom; }
                    if (t1 > tNear) 
                    { 
                        tNear = t1; 
                        m_tLastHit = t; 
                    }
                    if (t2 < tFar) { tFar = t2; }
                    if (tNear > tFar)
                    {
                        return -1.0f;
                    }
                }
                else
                {
                    if (t2 >= 0 && (t1 > t2 || t1 < 0)) { float ta = t1; t1 = t2; t2 = ta; t = LastHit.Top; }
                    else { t = LastHit.Bottom; }
                    if (t1 < tNear && t1 >= 0)
                    {
                        tNear = t1;
                        m_tLastHit = t;
                    }
                    if (t2 < tFar && t2 >= 0) { tFar = t2; }
                    if ((tNear > tFar) || (tFar < 0))
                    {
                        return -1.0f;
                    }
                }
            }
            // z axis
            if (m_tRay.Direction.Z < epsilon && m_tRay.Direction.Z > -epsilon)
            {
                if (m_tRay.Start.Z < 0 || m_tRay.Start.Z > 1)
                {
                    return -1.0f;
                }
            }
            else
            {
                t1 = (0 - m_tRay.Start.Z) / m_tRay.Direction.Z;
                t2 = (1 - m_tRay.Start.Z) / m_tRay.Direction.Z;
                if (!inside)
                {
                    if (t1 > t2) { float ta = t1; t1 = t2; t2 = ta; t = LastHit.Back; }
                    else { t = LastHit.Front; }
                    if (t1 > tNear)
                    {
                        tNear = t1;
                        m_tLastHit = t;
                    }
                    if (t2 < tFar) { tFar = t2; }
                    if (tNear > tFar)
                    {
                        m_tLastHit = LastHit.None;
                        return -1.0f;
                    }
                }
                else
                {
                    if (t2 >= 0 && (t1 > t2 || t1 < 0)) { float ta = t1; t1 = t2; t2 = ta; t = LastHit.Back; }
                    else { t = LastHit.Front; }
                    if (t1 < tNear && t1 >= 0)
                    {
                        tNear = t1;
                        m_tLastHit = t;
                    }
                    if (t2 < tFar && t2 >= 0) { tFar = t2; }
                    if ((tNear > tFar) || (tFar < 0))
                    {
                        m_tLastHit = LastHit.None;
                        return -1.0f;
                    }
                }
            }
            // This is the parameter in object space. RayToObjectSpace keeps the parameterisation,
            // so it is also the distance along the world ray, though the scale changes lengths.
            return tNear;
        }

        public override Vector3f NormalAtPoint(Vector3f Point)
        {
            // The axis normal is built in object space and then mapped with the box's stack. A
            // fresh vector is returned so the caller may keep it.
            m_tNormal.X = m_tNormal.Y = m_tNormal.Z = 0;
            switch (m_tLastHit)
            {
                case LastHit.Left:
                    m_tNormal.X = -1.0f;
                    break;
                case LastHit.Right:
                    m_tNormal.X = 1.0f;
                    break;
                case LastHit.Top:
                    m_tNormal.Y = 1.0f;
                    break;
                case LastHit.Bottom:
                    m_tNormal.Y = -1.0f;
                    break;
                case LastHit.Front:
                    m_tNormal.Z = -1.0f;
                    break;
                case LastHit.Back:
                    m_tNormal.Z = 1.0f;
                    break;
            }
            Vector3f temp = new Vector3f();
            m_tTransformStack.NormalToWorldSpace(m_tNormal, temp);
            return temp;
        }

        /// <summary>
        /// Determines whether a point is inside this object or not.
        /// </summary>
        /// <param name="Point">Point to test</param>
        /// <returns>True if point is inside</returns>
        public override bool IsInside(Vector3f Point)
        {
            // This reuses the m_tPoint scratch vector, which is null until DoPreRenderCalculations
            // has run.
            m_tTransformStack.PointToObjectSpace(Point, m_tPoint);
            return IsInsideTranslated(m_tPoint);
        }

        private bool IsInsideTranslated(Vector3f tPoint)
        {
            // The bounds are inclusive, so points on a face count as inside.
            return (tPoint.X >= 0 && tPoint.X <= 1 && tPoint.Y >= 0 && tPoint.Y <= 1 && tPoint.Z >= 0 && tPoint.Z <= 1);
        }
    }
} 
