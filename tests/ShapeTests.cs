using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using BraleLor.Primitives;
using BraleLor.Raytracer;
using BraleLor.Transforms;
using Xunit;

namespace BraleLor.Tests
{
    /// <summary>
    /// The hit distances, normals and materials that the Tracer takes from each shape.
    /// </summary>
    public class ShapeTests
    {
        static float Hit(Shape shape, Vector3f start, Vector3f direction)
        {
            shape.DoPreRenderCalculations();
            return shape.DistanceToHit(new Ray(start, Vector3f.Normalize(direction)));
        }

        [Theory]
        // A 4-sized box, hit through its middle: the distance is along the world ray.
        [InlineData(4f, 0f, 8f)]
        // A 0.5-sized box, hit off its centre.
        [InlineData(0.5f, 0.2f, 9.75f)]
        public void ABoxIsHitAtItsWorldDistance(float size, float offset, float expected)
        {
            Box box = new Box(new Vector3f(0, 0, 0), size, size, size);
            Assert.Equal(expected, Hit(box, new Vector3f(offset, offset, -10), new Vector3f(0, 0, 1)), 3);
        }

        [Fact]
        public void ARayFromInsideABoxLeavesThroughTheNearestFace()
        {
            Box box = new Box(new Vector3f(0, 0, 0), 3, 3, 3);
            // It crosses x = 1.5 before the plane y = 1.5.
            Assert.Equal(1.677f, Hit(box, new Vector3f(0, 0, 0), new Vector3f(1, 0.5f, 0)), 3);
        }

        [Theory]
        // A cylinder whose axis lies along +Z, hit from the side.
        [InlineData(0f, 1f, 0f, 1f, 0f, 1f, 3f, 1f, -5f, 1f, 1.5f, 1f, 0f, 0f, 4f)]
        // A cone with radii 1 and 0.5, passed beside its small end and hit on its side below.
        [InlineData(0f, 0f, 0f, 1f, 0f, 2f, 0f, 0.5f, 0.6f, 5f, 0f, 0f, -1f, 0f, 3.4f)]
        public void AConeIsHitOnItsSurface(float bx, float by, float bz, float baseRadius,
            float tx, float ty, float tz, float topRadius,
            float sx, float sy, float sz, float dx, float dy, float dz, float expected)
        {
            Cone cone = new Cone(new Vector3f(bx, by, bz), baseRadius, new Vector3f(tx, ty, tz), topRadius);
            Assert.Equal(expected, Hit(cone, new Vector3f(sx, sy, sz), new Vector3f(dx, dy, dz)), 3);
        }

        [Fact]
        public void AConeMadeFromItsRadiiAndHeightIsThatHigh()
        {
            Assert.Equal(9, Hit(new Cone(1, 1, 5), new Vector3f(-10, 3, 0), new Vector3f(1, 0, 0)), 3);
        }

        [Fact]
        public void ADoubleSidedPolygonOffTheOriginFacesTheViewer()
        {
            Polygon quad = new Polygon(new Vector3f[] {
                new Vector3f(-1, -1, 3), new Vector3f(1, -1, 3), new Vector3f(1, 1, 3), new Vector3f(-1, 1, 3) });
            quad.IsDoubleSided = true;
            Assert.Equal(3, Hit(quad, new Vector3f(0.5f, -0.2f, 0), new Vector3f(0, 0, 1)), 4);

            // The Tracer asks for the normal just short of the hit, on the viewer's side.
            Assert.Equal(-1, quad.NormalAtPoint(new Vector3f(0.5f, 0.5f, 2.99f)).Z, 4);
            Assert.Equal(1, quad.NormalAtPoint(new Vector3f(0.5f, 0.5f, 3.01f)).Z, 4);
        }

        [Theory]
        [InlineData("4 2")]
        [InlineData("2DSF 4 2")]
        public void AMeshLoadsFromA2dsfFileAndFollowsItsTransforms(string header)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, header + "\n-1 -1 0\n1 -1 0\n1 1 0\n-1 1 0\n3 3 2 1\n3 4 3 1\n");
            PolygonMesh mesh = new PolygonMesh();
            mesh.OriginalFilename = file;
            mesh.Transforms.Push(new Translate(0, 0, 5));
            // The mesh is read once: it renders after its file is gone.
            File.Delete(file);

            Assert.Equal(2, mesh.NumPolygons);
            Assert.Equal(5, Hit(mesh, new Vector3f(0.5f, -0.2f, 0), new Vector3f(0, 0, 1)), 4);
            Assert.Equal(-1, Hit(mesh, new Vector3f(1.5f, 0.5f, 0), new Vector3f(0, 0, 1)));
        }

        [Fact]
        public void AFlatPolygonRendersWhateverItsOutline()
        {
            // An L: its turn at the reflex corner (1, 1) goes the other way.
            Polygon l = new Polygon(new Vector3f[] { new Vector3f(0, 0, 0), new Vector3f(2, 0, 0),
                new Vector3f(2, 1, 0), new Vector3f(1, 1, 0), new Vector3f(1, 2, 0), new Vector3f(0, 2, 0) });
            Assert.Equal(5, Hit(l, new Vector3f(0.5f, 1.5f, -5), new Vector3f(0, 0, 1)), 4);
            // The notch between the arms is not part of it.
            Assert.Equal(-1, l.DistanceToHit(new Ray(new Vector3f(1.5f, 1.2f, -5), new Vector3f(0, 0, 1))));

            // A pentagon on a tilted plane, whose vertex triples differ only by rounding.
            Vector3f[] pentagon = new Vector3f[5];
            for (int i = 0; i < 5; i++)
            {
                double turn = i * 2 * Math.PI / 5;
                pentagon[i] = new Vector3f((float)Math.Cos(turn), (float)(Math.Sin(turn) * Math.Cos(0.7)), (float)(Math.Sin(turn) * Math.Sin(0.7)));
            }
            Assert.True(new Polygon(pentagon).IsPlanar);

            Polygon bent = new Polygon(new Vector3f[] {
                new Vector3f(0, 0, 0), new Vector3f(1, 0, 0), new Vector3f(1, 1, 0), new Vector3f(0, 1, 0.01f) });
            Assert.Throws<BadlyFormedObjectException>(() => bent.DoPreRenderCalculations());
        }

        [Fact]
        public void AMeshKeepsWhatItHasWhenItsFileIsMalformed()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "4 2\n-1 -1 0\n1 -1 0\n1 1 0\n-1 1 0\n3 3 2 1\n3 4 3 1\n");
            PolygonMesh mesh = new PolygonMesh();
            mesh.Name = "Pyramid";
            mesh.OriginalFilename = file;
            // Saved with the scene, it is read again from its file when next rendered.
            MemoryStream saved = new MemoryStream();
            new BinaryFormatter().Serialize(saved, mesh);

            string malformed = Path.GetTempFileName();
            File.WriteAllText(malformed, "4 2\n-1 -1 0\n1 -1 0\n1 1 0\n-1 1 0\n3 3 2 1\n3 4 x 1\n");
            mesh.OriginalFilename = malformed;
            Assert.Equal(file, mesh.OriginalFilename);
            Assert.Equal(5, Hit(mesh, new Vector3f(0.5f, -0.2f, -5), new Vector3f(0, 0, 1)), 4);

            File.Copy(malformed, file, true);
            saved.Position = 0;
            PolygonMesh reloaded = (PolygonMesh)new BinaryFormatter().Deserialize(saved);
            Exception error = Assert.Throws<BadlyFormedObjectException>(() => reloaded.DoPreRenderCalculations());
            Assert.Contains("Pyramid", error.Message);
            File.Delete(file);
            File.Delete(malformed);
        }

        [Fact]
        public void ACheckerboardGivesEachTileItsOwnMaterial()
        {
            Checkerboard board = new Checkerboard(new Vector3f(0, 0, 0), new Vector3f(0, 1, 0), 1);
            board.DoPreRenderCalculations();
            // Tiles either side of the origin differ.
            Assert.NotSame(board.GetMaterialAtPoint(new Vector3f(0.5f, 0, 0.5f)),
                board.GetMaterialAtPoint(new Vector3f(-0.5f, 0, 0.5f)));

            // Turned 45 degrees, the tiles meet on the diagonals.
            board.Transforms.Push(new Rotate(45, Axis.Y));
            board.DoPreRenderCalculations();
            Assert.NotSame(board.GetMaterialAtPoint(new Vector3f(0.7f, 0, 0)),
                board.GetMaterialAtPoint(new Vector3f(0, 0, 0.7f)));
        }

        [Fact]
        public void EachShapeGetsADefaultMaterialOfItsOwn()
        {
            Checkerboard board = new Checkerboard();
            Assert.NotSame(board.Material, board.TileMaterial);
            Assert.NotSame(new Box().Material, new Disc().Material);
        }

        [Fact]
        public void AShapeThatCannotBeRenderedIsNamedInTheError()
        {
            Disc disc = new Disc(new Vector3f(0, 0, 0), 0);
            disc.Name = "Lid";
            Exception error = Assert.Throws<BadlyFormedObjectException>(() => disc.DoPreRenderCalculations());
            Assert.Contains("Lid", error.Message);
            Assert.Contains("radius", error.Message);
        }
    }
}
