using System;
using BraleLor.Editors;
using BraleLor.Transforms;
using BraleLor.Raytracer;
using System.IO;

namespace BraleLor.Primitives
{
    /// <summary>
    /// A manifold volume defined in world with a set of polygons rather than analytically
    /// </summary>
    /// <remarks>Relatively CPU-intensive.</remarks>
    [Serializable]
    public class PolygonMesh : Shape
    {
        /// <summary>
        /// Path of 2DSF file containing original mesh data
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("Where the mesh was loaded from"), System.ComponentModel.EditorAttribute(typeof(SelectFilePropertyGridEditor),
            typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Category("Polygon Mesh")]
        public string OriginalFilename
        {
            // The setter loads immediately and ignores the returned success flag. After a failed
            // load the old filename and mesh remain.
            get { return m_originalFilename; }
            set { LoadFromFile(value); }
        }

        /// <summary>
        /// Number of polygons making up the mesh
        /// </summary>
        [System.ComponentModel.Category("Polygon Mesh"), System.ComponentModel.Description("Number of polygons in the mesh")]
        public int NumPolygons
        {
            get 
            {
                if (m_polygons == null)
                    return 0;
                return m_polygons.Length;
            }
        }

        /// <summary>
        /// Number of vertices making up all polygons in mesh
        /// </summary>
        [System.ComponentModel.Category("Polygon Mesh"), System.ComponentModel.Description("Number of vertices in the mesh")]
        public int NumVertices
        {
            get 
            {
                if (m_vertices == null)
                    return 0;
                return m_vertices.Length;
            }
        }

        [NonSerialized]
        private Polygon[] m_polygons = null;

        [NonSerialized]
        private Vector3f[] m_vertices = null;

        [NonSerialized]
        private bool m_loaded = false;

        [NonSerialized]
        private Polygon m_closestPolygon = null;

        private string m_originalFilename = null;

        public PolygonMesh()
        {
        }

        /// <summary>
        /// Loads all vertices and polygons of the mesh from a 2DSF file
        /// </summary>
        /// <param name="filename">file path of 2DSF</param>
        /// <returns>Whether was able to load</returns>
        public bool LoadFromFile(string filename)
        {
            // The first line holds counts. Two tokens mean "vertices polygons"; with three tokens,
            // the counts are the second and third.
            FileStream filestream = File.OpenRead(filename);
            if (filestream == null)
                return false;
            
            StreamReader reader = new StreamReader(filestream);
            try
            {
                string line = reader.ReadLine();

                // separate on spaces or tabs
                string[] strs = line.Split(' ', '\t');
                // Split yields empty entries for repeated spaces or tabs, so these are removed before
                // indexing.
                strs = RemoveEmpty(strs);


                // default values
                int numVerts = 0;
                int numPolys = 0;
            
                // accounts for legacy format
                if (strs.Length == 2)
                {
                    numVerts = int.Parse(strs[0]);
                    numPolys = int.Parse(strs[1]);
                }
                else if (strs.Length == 3)
                {
                    numVerts = int.Parse(strs[1]);
                    numPolys = int.Parse(strs[2]);
                }
                else
                {
                    return false;
                }

                // Each following line gives x y z for one vertex. A parse error or short line is
                // caught below and returns false. The mesh is read into new arrays, so it keeps
                // what it had until the whole file has parsed.
                Vector3f[] vertices = new Vector3f[numVerts];
                Vector3f vertex;
                int i;
                for (i = 0; i < numVerts; i++)
                {
                    line = reader.ReadLine();
                    strs = line.Split(' ', '\t');
                    strs = RemoveEmpty(strs);

                    vertex = new Vector3f();
                    vertex.X = float.Parse(strs[0]);
                    vertex.Y = float.Parse(strs[1]);
                    vertex.Z = float.Parse(strs[2]);

                    vertices[i] = vertex;
                }
                Polygon[] polygons = new Polygon[numPolys];

                int numPolyVerts;
                Vector3f[] polygonVertices;
                int j, index;
                Polygon polygon;
                for (i = 0; i < numPolys; i++)
                {
                    line = reader.ReadLine();
                    strs = line.Split(' ', '\t');
                    strs = RemoveEmpty(strs);

                    // first token in 2DSF is # of vertices
                    numPolyVerts = int.Parse(strs[0]);

                    polygonVertices = new Vector3f[numPolyVerts];
                    // Indices are read from the last token backwards, stopping before the count
                    // token, which reverses the listed order. For example, "3 1 2 3" gives
                    // vertices 3, 2, 1.
                    for (j = 0, index = strs.Length-1; j < numPolyVerts && index > 0; j++, index--)
                    {
                        // Converts from 1-based indices. The polygons share these vertex objects
                        // rather than copies.
                        polygonVertices[j] = vertices[int.Parse(strs[index]) - 1];
                    }

                    polygon = new Polygon(polygonVertices);

                    polygons[i] = polygon;
                }

                // The mesh and its filename are recorded only after a complete parse.
                m_vertices = vertices;
                m_polygons = polygons;
                m_originalFilename = filename;
                m_loaded = true;

                return true;
            }
            catch(Exception)
            {
                return false;
            }
            finally
            {
                // Closes the reader on every path, including the early return values inside try.
                reader.Close();
            }
        }

        /// <summary>
        /// Removes empty strings from string array
        /// </summary>
        /// <param name="strs">array of strings</param>
        /// <returns>new array not containing empty strings</returns>
        private string[] RemoveEmpty(string[] strs)
        {
            int length = 0;
            for (int i = 0; i < strs.Length; i++)
            {
                if (strs[i] != null && strs[i].Length > 0)
                    length++;
            }

            string[] newStrs = new string[length];

            int counter = 0;
            // Here i counts written entries and counter scans the input, so the order of the
            // non-empty tokens is kept.
            for (int i = 0; counter < strs.Length; counter++)
            {
                if (strs[counter] != null && strs[counter].Length > 0)
                {
                    newStrs[i] = strs[counter];
                    i++;
                }
            }

            return newStrs;
        }

        public override void DoPreRenderCalculations()
        {
            base.DoPreRenderCalculations();

            // The mesh cannot be rebuilt without a source file, because polygons and vertices are
            // not serialised.
            if (m_originalFilename == null || m_originalFilename.Length == 0)
            {
                throw new BadlyFormedObjectException(m_name, "There is no file associated with this mesh");
            }

            if (!m_loaded && !LoadFromFile(m_originalFilename))
            {
                throw new BadlyFormedObjectException(m_name, "The mesh file could not be read");
            }

            // DistanceToHit and NormalAtPoint map through the mesh's own stack.
            m_transformStack.CalculateComposite();

            // Each polygon prepares its own box, normal and transforms from its own stack.
            foreach (Polygon poly in m_polygons)
                poly.DoPreRenderCalculations();
        }

        public override float DistanceToHit(Ray ray)
        {
            // The ray is moved into mesh space once; each polygon then tests that copy against its
            // own transforms.
            m_transformStack.RayToObjectSpace(ray, m_tRay);

            Polygon closestPoly = null;
            float closestDist = float.MaxValue;

            // check all polygons to find the closest intersection
            for (int i = 0; i < m_polygons.Length; i++)
            {
                Polygon polygon = m_polygons[i];
                float dist = polygon.DistanceToHit(m_tRay);
                // Strictly positive distances only, so a hit at the exact start is ignored here
                // even though Polygon accepts it.
                if (dist > 0 && dist < closestDist)
                {
                    closestDist = dist;
                    closestPoly = polygon;
                }
            }

            // if closestPoly == null, we missed the mesh
            if (closestPoly != null)
            {
                // The nearest polygon is remembered for NormalAtPoint. The field is kept from the
                // last hit and is not cleared on a miss.
                m_closestPolygon = closestPoly;
                return closestDist;
            }
            return -1;
        }

        /// <summary>
        /// Returns the normal of the polygon from the polygon that the ray struck
        /// </summary>
        /// <param name="Point">A point on the mesh</param>
        /// <returns>The normal to the polygon struck by the last call to Hit</returns>
        public override Vector3f NormalAtPoint(Vector3f Point)
        {
            // no ray has hit any polygon in the mesh
            if (m_closestPolygon != null)
            {
                // The polygon's normal is passed through the mesh's transform into world space.
                m_transformStack.NormalToWorldSpace(m_closestPolygon.NormalAtPoint(Point), m_tNormal);
                return m_tNormal;
            }
            // null means no polygon has been hit on this mesh yet, so callers must check for it.
            return null;
        }

        public override bool IsInside(Vector3f Point)
        {
            return false;
        }
    }
}
