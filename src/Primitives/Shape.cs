using System;
using BraleLor.Transforms;
using BraleLor.Raytracer;
using System.ComponentModel;

namespace BraleLor.Primitives
{
    /// <summary>
    /// Abstract class that all shapes derive from
    /// </summary>
    [Serializable]
    public abstract class Shape
    {
        protected string m_folder = "";
        protected string m_name = "";
        protected Material m_material;
        protected TransformStack m_transformStack = new TransformStack();
        protected bool m_hollow = false;
        /// <summary>
        /// Stays null until a subclass builds it in its pre-render step. Shapes that never build it
        /// return null from BoundBox.
        /// </summary>
        protected BoundingBox m_boundingBox = null;
        /// <summary>
        /// Scratch objects used during rendering. They are not serialized and are rebuilt in
        /// DoPreRenderCalculations, so a deserialized shape must run that method before tracing.
        /// </summary>
        [NonSerialized]
        protected TransformStack m_tTransformStack = new TransformStack();
        [NonSerialized]
        protected Ray m_tRay = null;
        [NonSerialized]
        protected Vector3f m_tNormal = null;
        /// <summary>
        /// Deafult constructor
        /// </summary>
        protected Shape()
        {
            // Every new shape starts with the default material, so Material is non-null unless a
            // caller sets it to null.
            m_material = Material.DefaultMaterial;
        }

        #region Properties
        /// <summary>
        /// Folder of the shape
        /// </summary>
        [Category("General")]
        public string Folder
        {
            get { return m_folder; }
            set { m_folder = value; }
        }

        /// <summary>
        /// Name of the shape
        /// </summary>
        [Category("General")]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// The shape's material properties
        /// </summary>
        [Category("General"),Description("The material properties such as transparency and color"), Editable()]
        public Material Material
        {
            get { return m_material; }
            set { m_material = value; }
        }

        /// <summary>
        /// The shape's transformation stack
        /// </summary>
        [Category("General"),Description("The transformation stack"), Editable()]
        public TransformStack Transforms
        {
            get { return m_transformStack; }
            set { m_transformStack = value; }
        }

        /// <summary>
        /// If true, the shape is hollow (meaning you don't have to hit the shape with an odd number of 
        /// shape rays to be able to shoot out of it like a solid).
        /// For best results, simple shapes such as spheres or ellipses should be solid while the more
        /// complicated solids like the donut shape should be hollow.
        /// </summary>
        [Category("General"), Description("Hollowness of shape"), Editable()]
        public bool Hollow
        {
            get { return m_hollow; }
            set { m_hollow = value; }
        }

        /// <summary>
        /// True if the shape is a 2-dimensional shape
        /// </summary>
        public virtual bool Is2D
        {
            get { return false; }
        }

        /// <summary>
        /// Returns the shape's boundingbox
        /// </summary>
        public BoundingBox BoundBox
        {
            get { return m_boundingBox; }
        }
        #endregion
        
        #region Methods
        /// <summary>
        /// Gets the material of the shape at the specified point.
        /// </summary>
        /// <param name="Point">point</param>
        /// <returns>Material</returns>
        public virtual Material GetMaterialAtPoint(Vector3f Point)
        {
            return m_material;
        }

        /// <summary>
        /// Called before the ray-tracing process starts
        /// </summary>
        public virtual void DoPreRenderCalculations()
        {
            // Failing here, before rendering starts, avoids a null reference part-way through
            // tracing.
            if (m_material == null)
            {
                throw new BadlyFormedObjectException(m_name, "Material is null");
            }
            if (m_transformStack == null)
            {
                throw new BadlyFormedObjectException(m_name, "TransformStack is null");
            }
            // These are fresh per render and are overwritten on every hit test, so one shape
            // instance must not be traced from several threads at once.
            m_tNormal = new Vector3f();
            m_tRay = new Ray();
        }

        /// <summary>
        /// Calculates the distance to the point where the specified ray hits the shape.
        /// Returns -1 if ray doesn't hit shape.
        /// </summary>
        /// <param name="ray">the ray</param>
        /// <returns>distance</returns>
        public abstract float DistanceToHit(Ray ray);

        /// <summary>
        /// Returns the surface normal (pointing outwards) at the specified point
        /// </summary>
        /// <param name="Point">point on surface</param>
        /// <returns>surface normal</returns>
        public abstract Vector3f NormalAtPoint(Vector3f Point);

        /// <summary>
        /// True if the point is inside the shape
        /// </summary>
        /// <param name="Point">point</param>
        /// <returns>True if point is inside shape</returns>
        public virtual bool IsInside(Vector3f Point)
        {
            // The base class treats every shape as having no interior; solid shapes override this.
            return false;
        }

        #endregion
        
    }
}
