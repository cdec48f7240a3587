/*
 * Models an infinite plane through Position with a unit Normal. DoPreRenderCalculations must run
 * before tracing: it validates and normalizes the normal, builds a working copy of the transform
 * stack that includes the position as a translation, and caches the world-space normal.
 * DistanceToHit then intersects rays in that object space, where the plane passes through the
 * origin, and NormalAtPoint hands back the cached normal.
 */
using System;
using BraleLor.Raytracer;
using BraleLor.Transforms;
using System.ComponentModel;
namespace BraleLor.Primitives
{
    /// <summary>
    /// Infinitely big plane
    /// </summary>
    [Serializable]
    public class Plane : Shape
    {
        private Vector3f m_position;
        private Vector3f m_normal;
        /// <summary>
        /// Position of plane
        /// </summary>
        [Category("Plane"), Description("Origin of plane")]
        [Editable()]
        public Vector3f Position
        {
            get { return m_position;}
            set { m_position = value; }
        }

        /// <summary>
        /// Normal of plane
        /// </summary>
        [Category("Plane"), Description("Surface normal of plane")]
        [Editable()]
        public Vector3f Normal
        {
            get { return m_normal; }
            set 
            { 
                m_normal = value; 
                // Normalizes the assigned vector object itself, so the caller's instance is
                // rescaled too.
                m_normal.Normalize(); 
            } 
        }

        /// <summary>
        /// True
        /// </summary>
        public override bool Is2D
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Constructs an empty infinite plane.
        /// </summary>
        public Plane() 
        {
            m_position = new Vector3f(0, 0, 0);
            m_normal = new Vector3f(0, 1, 0);
        }
        /// <summary>
        /// Construct a plane with the given position directed upwards.
        /// </summary>
        /// <param name="Position">Position</param>
        public Plane(Vector3f Position) 
        { 
            this.Position = Position;
            this.Normal = new Vector3f(0, 1, 0);
        }
        /// <summary>
        /// Construct a plane with the given position and surface normal (surface normal should be normal);
        /// </summary>
        /// <param name="Position">Position</param>
        /// <param name="Normal">Normal</param>
        public Plane(Vector3f Position, Vector3f Normal) 
        {
            this.Position = Position;
            this.Normal = Normal; 
        }

        public override void DoPreRenderCalculations()
        {
            base.DoPreRenderCalculations();
            if (m_normal == null)
            {
                throw new BadlyFormedObjectException(m_name, "Plane has a null normal");
            }
            if (m_normal.Magnitude == 0)
            {
                throw new BadlyFormedObjectException(m_name, "Plane has a zero-length normal");
            }
            m_normal.Normalize();
            m_tTransformStack = (TransformStack)m_transformStack.Clone();
            // Because the position lives in the working stack, DistanceToHit can treat the plane
            // as passing through the object-space origin.
            m_tTransformStack.Push(new Translate(m_position));
            m_tTransformStack.CalculateComposite();

            m_tNormal = new Vector3f();
            // Computed once here, and the same vector is returned for every hit.
            m_tTransformStack.NormalToWorldSpace(m_normal, m_tNormal);
        }

        public override float DistanceToHit(Ray ray) 
        {
            m_tTransformStack.RayToObjectSpace(ray, m_tRay);
            // Solves dot(start + t*dir, n) = 0 for t. Example: start (0,5,0), direction (0,-1,0)
            // and normal (0,1,0) give 5 / 1 = 5, while a plane behind the start gives a negative
            // t.
            return Vector3f.Dot(m_tRay.Start, m_normal) / -Vector3f.Dot(m_normal, m_tRay.Direction);
        }

        public override Vector3f NormalAtPoint(Vector3f Point)
        {
            return (m_tNormal);
        }

        public override bool IsInside(Vector3f Point)
        {
            // A plane encloses no volume, so no point counts as inside.
            return false;
        }
    }
}
