using System;
using BraleLor.Raytracer;
using System.ComponentModel;

namespace BraleLor.Primitives
{
    /// <summary>
    /// Extends the plane shape to create a checkerboard pattern.
    /// Looks remarkably like a chess board :).
    /// </summary>
    [Serializable]
    public class Checkerboard : Plane
    {
        protected float m_tileSize = 1f;
        protected Material m_tileMaterial = null;
        /// <summary>
        /// Lenth and width of tiles
        /// </summary>
        [Category("Checkerboard"), Description("Size of the tiles"), Viewable()]
        public float TileSize
        {
            
            get { return m_tileSize; }
            set 
            { 
                m_tileSize = value;
                // Negative sizes are clamped to zero, and DoPreRenderCalculations still rejects
                // zero.
                if (m_tileSize < 0)
                {
                    m_tileSize = 0;
                }
            }
        }

        /// <summary>
        /// Sets the material of the other checkerboard tiles
        /// </summary>
        [Category("Checkerboard"), Description("Material 2 (The shape's primary material is Material 1)"), Editable()]
        public Material TileMaterial
        {
            get { return m_tileMaterial; }
            set { m_tileMaterial = value; }
        }

        [NonSerialized]
        private Vector3f m_tPoint = null;

        /// <summary>
        /// Default Constructor for Checkerboard creation
        /// </summary>
        public Checkerboard() 
        {
            m_tileMaterial = Material.DefaultMaterial;
        }

        /// <summary>
        /// Constructor that takes in parameters for Position
        /// </summary>
        /// <param name="Position">Position Vector3f</param>
        public Checkerboard(Vector3f Position) : base(Position) 
        {
            m_tileMaterial = Material.DefaultMaterial;
        }

        /// <summary>
        /// Constructor that takes in parameters for Position and Normal
        /// </summary>
        /// <param name="Position">Position Vector3f</param>
        /// <param name="Normal">Normal Vector3f</param>
        public Checkerboard(Vector3f Position, Vector3f Normal) : base(Position, Normal) 
        {
            m_tileMaterial = Material.DefaultMaterial;
        }

        /// <summary>
        /// Constructor that takes in parameters for Position, Normal, and TileSize
        /// </summary>
        /// <param name="Position">Position Vector3f</param>
        /// <param name="Normal">Normal Vector3f</param>
        /// <param name="TileSize">TileSize floating point number.</param>
        public Checkerboard(Vector3f Position, Vector3f Normal, float TileSize) : base(Position, Normal) 
        {
            // This constructor sets the field directly, skipping the setter's clamping.
            m_tileSize = TileSize;
            m_tileMaterial = Material.DefaultMaterial;
        }

        public override Material GetMaterialAtPoint(Vector3f Point)
        {
            // This uses the user's stack directly, not the translated pre-render stack.
            m_transformStack.PointToObjectSpace(Point, m_tPoint);
            // Floor gives every tile its own index, also either side of zero. For example, x 0.5
            // gives 1 and x -0.5 gives 0.
            int x = (int)Math.Floor(m_tPoint.X / m_tileSize) + 1;
            int z = (int)Math.Floor(m_tPoint.Z / m_tileSize) + 1;
            // Abs keeps the parity test valid, because in C# the % of a negative number is
            // negative.
            if (x < 0)
            {
                x *= -1;
            }
            if (z < 0)
            {
                z *= -1;
            }
            // Same parity on both axes gives the primary material, which makes the alternating
            // pattern.
            if (x % 2 == z % 2)
            {
                return m_material;
            }
            else
            {
                return m_tileMaterial;
            }
        }

        public override void DoPreRenderCalculations()
        {
            base.DoPreRenderCalculations();
            // A zero tile size would make the division in GetMaterialAtPoint produce infinite cell
            // indices.
            if (m_tileSize <= 0)
            {
                throw new BadlyFormedObjectException(m_name, "A checkerboard's tile size must be positive");
            }
            if (m_tileMaterial == null)
            {
                throw new BadlyFormedObjectException(m_name, "A checkerboard must have a tile material");
            }
            // GetMaterialAtPoint maps points through the user's own stack.
            m_transformStack.CalculateComposite();
            m_tPoint = new Vector3f();
        }
    }
}
