/*
 * Builds small scenes, prepares a Tracer for each and checks the colours it returns for chosen
 * rays. Prepare loads default settings, sets the image size, builds the Tracer and runs its
 * pre-render step; only then are rays made with GetRayFromPixel or GetRayFromPixelAA and coloured
 * with GetColorOfRay. A null colour means the ray hit nothing, and Look replaces it with the
 * scene's background. Some tests change a light or material after Prepare and look again without
 * preparing anew.
 */
using System;
using BraleLor.Materials;
using BraleLor.Primitives;
using BraleLor.Raytracer;
using BraleLor.Transforms;
using Xunit;

namespace BraleLor.Tests
{
    /// <summary>
    /// Renders small scenes through the Tracer the way a host drives it and checks the colours it
    /// computes.
    /// </summary>
    public class TracerTests
    {
        /// <summary>
        /// A scene with no lights and full ambient light shows each surface in its own colour.
        /// </summary>
        static Scene FlatScene(params Shape[] shapes)
        {
            Scene scene = new Scene();
            scene.AmbientLight = new Color4f(1, 1, 1);
            scene.Shapes.AddRange(shapes);
            return scene;
        }

        static Tracer Prepare(Scene scene, int width = 40, int height = 40)
        {
            RayTraceSettings settings = new RayTraceSettings();
            settings.LoadDefaults();
            settings.ImageWidth = width;
            settings.ImageHeight = height;
            // The float cast keeps the ratio fractional: 40 by 30 gives 1.333 rather than the
            // integer 1.
            settings.AspectRatio = width / (float)height;
            Tracer tracer = new Tracer(scene, settings);
            // The pre-render step runs once here. Later changes to lights or materials are seen by
            // the same Tracer without this being called again.
            tracer.DoPreRenderCalculations();
            return tracer;
        }

        /// <summary>
        /// Each call makes a new Material, so two shapes given colours this way never share one.
        /// </summary>
        static Material Colored(float red, float green, float blue)
        {
            Material material = new Material();
            material.Color = new Color4f(red, green, blue);
            return material;
        }

        /// <summary>
        /// The colour seen along a ray from Start towards Target, the background if it hits nothing.
        /// </summary>
        static Color4f Look(Tracer tracer, Scene scene, Vector3f start, Vector3f target)
        {
            // Only the direction is normalised; the ray still starts exactly at Start.
            Color4f color = tracer.GetColorOfRay(new Ray(start, Vector3f.Normalize(target - start)));
            return color != null ? color : scene.BackgroundColor;
        }

        static Color4f LookDown(Tracer tracer, Scene scene, float x, float z)
        {
            // Aims from one unit up and one unit back, so the ray descends at 45 degrees and meets
            // the y = 0 plane at (x, 0, z). For x = 4, z = 0 it runs from (4, 1, -1) to (4, 0, 0).
            return Look(tracer, scene, new Vector3f(x, 1, z - 1), new Vector3f(x, 0, z));
        }

        /// <summary>
        /// Only red, green and blue are compared, each to three decimal places.
        /// </summary>
        static void Near(Color4f expected, Color4f actual)
        {
            Assert.Equal(expected.Red, actual.Red, 3);
            Assert.Equal(expected.Green, actual.Green, 3);
            Assert.Equal(expected.Blue, actual.Blue, 3);
        }

        static Plane WhiteFloor()
        {
            // The floor is the plane y = 0, facing +Y towards the rays cast by LookDown.
            Plane floor = new Plane(new Vector3f(0, 0, 0), new Vector3f(0, 1, 0));
            floor.Material = Colored(1, 1, 1);
            return floor;
        }

        [Fact]
        public void CameraRaysFollowTheViewDirection()
        {
            Scene scene = new Scene();
            // The camera looks along +X, so the centre pixel (20, 15) of a 40 by 30 image must
            // point along (1, 0, 0) and start at the camera.
            scene.Camera.Position = new Vector3f(1, 2, 3);
            scene.Camera.LookAt = new Vector3f(6, 2, 3);
            Tracer tracer = Prepare(scene, 40, 30);

            Ray centre = tracer.GetRayFromPixel(20, 15);
            Assert.Equal(1, Vector3f.Dot(centre.Direction, new Vector3f(1, 0, 0)), 4);
            Assert.Equal(1, centre.Start.X);

            // Looking along +X with +Y up, the picture's left is +Z: the top-left corner leans up
            // and to +Z.
            Ray corner = tracer.GetRayFromPixel(0, 0);
            Assert.True(corner.Direction.X > 0);
            Assert.True(corner.Direction.Y > 0);
            Assert.True(corner.Direction.Z > 0);
        }

        [Fact]
        public void APlaneIsLitOnlyFromItsFront()
        {
            Scene scene = new Scene();
            scene.Shapes.Add(WhiteFloor());
            Light light = new Light(new Vector3f(0, 5, 0), new Color4f(1, 1, 1));
            scene.Lights.Add(light);
            Tracer tracer = Prepare(scene);
            Color4f ambient = scene.AmbientLight;

            Color4f front = LookDown(tracer, scene, 0, 0);
            Assert.True(front.Red > ambient.Red + 0.5f);

            // Moved below the floor, the light is behind the lit side, so the point seen from
            // above gets ambient light alone.
            light.Position = new Vector3f(0, -5, 0);
            Near(ambient, LookDown(tracer, scene, 0, 0));
        }

        [Fact]
        public void ABoxCastsAShadowThatATransparentBoxLightensAndTints()
        {
            Box blocker = new Box(new Vector3f(0, 5, 0), 2, 2, 2);
            Scene scene = new Scene();
            scene.Shapes.Add(WhiteFloor());
            scene.Shapes.Add(blocker);
            scene.Lights.Add(new Light(new Vector3f(0, 10, 0), new Color4f(1, 1, 1)));
            Tracer tracer = Prepare(scene);

            // The line from the light at (0, 10, 0) to (4, 0, 0) is at x = 1.6 to 2.4 while y runs
            // from 6 down to 4, outside the box's x range of -1 to 1, so this point is lit. The
            // point (0, 0, 0) lies straight under the box.
            Color4f lit = LookDown(tracer, scene, 4, 0);
            Color4f shadow = LookDown(tracer, scene, 0, 0);
            Assert.True(lit.Red > shadow.Red + 0.5f);
            // In full shadow only ambient light remains.
            Near(scene.AmbientLight, shadow);

            // At half opacity some light passes the box, tinted by its red colour, so the shadow
            // brightens but stays darker than the open floor.
            blocker.Material = Colored(1, 0.2f, 0.2f);
            blocker.Material.Opacity = 0.5f;
            Color4f tinted = LookDown(tracer, scene, 0, 0);
            Assert.True(tinted.Red > shadow.Red + 0.1f);
            Assert.True(tinted.Red > tinted.Green + 0.1f);
            Assert.True(tinted.Red < lit.Red);
        }

        [Fact]
        public void AMirrorShowsWhatItFaces()
        {
            // The mirror at z = 5 faces -Z and the green wall at z = -5 faces +Z, with the light
            // between them at the origin.
            Plane mirror = new Plane(new Vector3f(0, 0, 5), new Vector3f(0, 0, -1));
            mirror.Material = Colored(1, 0, 0);
            mirror.Material.Reflectivity = 1;
            Plane wall = new Plane(new Vector3f(0, 0, -5), new Vector3f(0, 0, 1));
            wall.Material = Colored(0, 1, 0);
            Scene scene = new Scene();
            scene.Shapes.Add(mirror);
            scene.Shapes.Add(wall);
            scene.Lights.Add(new Light(new Vector3f(0, 0, 0), new Color4f(1, 1, 1)));
            Tracer tracer = Prepare(scene);

            Color4f direct = Look(tracer, scene, new Vector3f(), new Vector3f(0, 0, -5));
            // This ray meets the mirror at (0, 0, 5) head on and comes straight back to the same
            // wall point as the direct ray. With reflectivity 1 the mirror's own red adds nothing,
            // so both colours match.
            Color4f reflected = Look(tracer, scene, new Vector3f(), new Vector3f(0, 0, 5));
            Assert.True(direct.Green > 0.5f);
            Near(direct, reflected);
        }

        [Fact]
        public void ACheckerboardAlternatesItsMaterials()
        {
            Checkerboard board = new Checkerboard(new Vector3f(0, 0, 0), new Vector3f(0, 1, 0), 1);
            board.Material = Colored(1, 0, 0);
            board.TileMaterial = Colored(0, 0, 1);
            Scene scene = FlatScene(board);
            Tracer tracer = Prepare(scene);

            // Tiles are one unit wide: (0.5, 0.5) and (1.5, 1.5) share a colour, while (1.5, 0.5)
            // lies in a neighbouring tile. Full ambient light makes each seen colour equal its
            // material colour.
            Near(board.Material.Color, LookDown(tracer, scene, 0.5f, 0.5f));
            Near(board.TileMaterial.Color, LookDown(tracer, scene, 1.5f, 0.5f));
            Near(board.Material.Color, LookDown(tracer, scene, 1.5f, 1.5f));
        }

        [Theory]
        [InlineData(typeof(Marble))]
        [InlineData(typeof(Cloud))]
        public void ASolidTextureVariesAcrossASurfaceOfOneColour(Type texture)
        {
            Box box = new Box(new Vector3f(0, 0, 0), 4, 4, 4);
            box.Material = Colored(0.9f, 0.1f, 0.1f);
            box.Material.SolidTexture = (SolidTexture)Activator.CreateInstance(texture);
            Scene scene = FlatScene(box);
            scene.Materials.Add(box.Material);
            Tracer tracer = Prepare(scene);

            float least = float.MaxValue, most = float.MinValue;
            for (int i = 0; i < 16; i++)
            {
                // The targets run from (-1.8, 1.5) to (1.8, -1.5) on the box's front face at z =
                // -2, and each ray travels parallel to +Z from z = -10.
                Vector3f target = new Vector3f(-1.8f + i * 0.24f, 1.5f - i * 0.2f, -2);
                Color4f color = Look(tracer, scene, new Vector3f(target.X, target.Y, -10), target);
                // The texture keeps the surface's hue.
                Assert.True(color.Red > color.Green && color.Red > color.Blue);
                least = Math.Min(least, color.Red + color.Green + color.Blue);
                most = Math.Max(most, color.Red + color.Green + color.Blue);
            }
            // The summed brightness must change across the face by more than 0.05.
            Assert.True(most - least > 0.05f);
        }

        [Fact]
        public void AntiAliasingSoftensAnEdgePixel()
        {
            // The box's left edge lies between the two sub-pixel columns of pixel column 5.
            Box box = new Box(new Vector3f(5.1f, 0, 10), 10, 10, 1);
            Scene scene = FlatScene(box);
            scene.Camera.Position = new Vector3f(0, 0, 0);
            scene.Camera.LookAt = new Vector3f(0, 0, 1);
            Tracer tracer = Prepare(scene, 10, 10);

            Color4f plain = tracer.GetColorOfRay(tracer.GetRayFromPixel(5, 5));
            // The centre ray of pixel (5, 5) misses the box.
            Assert.Null(plain);

            float sum = 0;
            for (int subY = 0; subY < 2; subY++)
                for (int subX = 0; subX < 2; subX++)
                {
                    Color4f color = tracer.GetColorOfRay(tracer.GetRayFromPixelAA(5, 5, subX, subY));
                    sum += color != null ? color.Red : scene.BackgroundColor.Red;
                }
            // Two of the four sub-pixel rays hit the box, so the mean red value falls halfway
            // between the box and the background.
            Assert.Equal(0.5f, sum / 4, 3);
        }

        [Fact]
        public void AClearDiscOfIndexOneLeavesThePictureAsItIs()
        {
            Checkerboard board = new Checkerboard(new Vector3f(0, 0, 0), new Vector3f(0, 1, 0), 1);
            board.Material = Colored(1, 1, 1);
            board.TileMaterial = Colored(0, 0, 0);
            // Turned -90 degrees about X, the disc of radius 2 stands in the camera's view of the
            // board.
            Disc disc = new Disc(new Vector3f(0, 1.5f, -7), 2);
            disc.Transforms.Push(new Rotate(-90, Axis.X));
            disc.Material.Opacity = 0;
            Scene scene = FlatScene(board);
            scene.Camera.Position = new Vector3f(0, 3, -10);
            Tracer without = Prepare(scene);
            // Only rows 20 to 39 are recorded and compared; the array is indexed by x then y.
            Color4f[,] expected = new Color4f[40, 40];
            for (int y = 20; y < 40; y++)
                for (int x = 0; x < 40; x++)
                    expected[x, y] = without.GetColorOfRay(without.GetRayFromPixel(x, y));

            scene.Shapes.Add(disc);
            // The same scene, now holding the disc, gets a fresh Tracer so the disc is prepared
            // with it.
            Tracer with = Prepare(scene);
            for (int y = 20; y < 40; y++)
                for (int x = 0; x < 40; x++)
                    Near(expected[x, y], with.GetColorOfRay(with.GetRayFromPixel(x, y)));
        }

        [Fact]
        public void AClearSolidOfIndexOneShowsTheWallBehindIt()
        {
            Plane wall = new Plane(new Vector3f(0, 0, 5), new Vector3f(0, 0, -1));
            // Rays leave the tilted cylinder through its side and its caps.
            Cone cylinder = new Cone(new Vector3f(0, -1.5f, 0), 1.5f, new Vector3f(0, 1.5f, 0), 1.5f);
            cylinder.Material = Colored(1, 0, 0);
            cylinder.Material.Opacity = 0;
            cylinder.Material.RefractionIndex = 1;
            cylinder.Transforms.Push(new Rotate(25, Axis.Y));
            cylinder.Transforms.Push(new Rotate(15, Axis.X));
            Scene scene = FlatScene(wall, cylinder);
            Tracer tracer = Prepare(scene);
            for (int y = 0; y < 40; y++)
                for (int x = 0; x < 40; x++)
                    Near(wall.Material.Color, tracer.GetColorOfRay(tracer.GetRayFromPixel(x, y)));
        }

        [Fact]
        public void AGlassPlaneBendsTheRayTowardsItsNormal()
        {
            Plane glass = new Plane(new Vector3f(0, 0, 0), new Vector3f(0, 1, 0));
            glass.Material.Opacity = 0;
            glass.Material.RefractionIndex = 1.5f;
            Plane floor = new Plane(new Vector3f(0, -5, 0), new Vector3f(0, 1, 0));
            floor.Material = Colored(0, 1, 0);
            Plane wall = new Plane(new Vector3f(14, 0, 0), new Vector3f(-1, 0, 0));
            wall.Material = Colored(1, 0, 0);
            Scene scene = FlatScene(glass, floor, wall);
            Tracer tracer = Prepare(scene);
            // At 45 degrees in, 28 out: the ray meets the floor at x = 12.7, short of the wall it
            // would reach if it went on straight.
            Near(floor.Material.Color, Look(tracer, scene, new Vector3f(0, 10, 0), new Vector3f(10, 0, 0)));
        }

        [Fact]
        public void AClearPlaneSeenFromBehindKeepsItsNormal()
        {
            Plane plane = new Plane(new Vector3f(0, 0, 0), new Vector3f(0, 0, 1));
            plane.Material.Opacity = 0.5f;
            plane.Material.RefractionIndex = 1;
            Scene scene = FlatScene(plane);
            Tracer tracer = Prepare(scene);
            // The viewer at z = -10 is on the side opposite the plane's +Z normal. The colour is
            // ignored; only the normal afterwards is checked.
            Look(tracer, scene, new Vector3f(0, 0, -10), new Vector3f(1, 1, 0));
            Assert.Equal(1, plane.NormalAtPoint(new Vector3f(0, 0, 0)).Z);
        }
    }
}
