/*
 * Builds a fixed demo scene, lets the user edit it if asked, renders it pixel by pixel and saves
 * the result as a PNG. Main parses the arguments and calls BuildScene, then Edit when --edit is
 * given. It fills a RayTraceSettings from its defaults and the optional size, and passes the scene
 * and settings to Render. Render asks a Tracer for each pixel's colour, using Trace to fall back
 * on the background colour. It records counts and times in the static Stats, which Main reads
 * afterwards for its summary line.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

using BraleLor;
using BraleLor.Materials;
using BraleLor.Primitives;
using BraleLor.Raytracer;
using BraleLor.Transforms;

namespace Render
{
	/// <summary>
	/// Plays the host program of the library: builds a demo scene, lets the user edit it in a
	/// PropertyGrid (--edit), renders it through the Tracer and writes a PNG.
	/// </summary>
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			string output = null;
			bool antiAlias = false, edit = false;
			ArrayList size = new ArrayList();
			// The first argument not starting with "-" becomes the output name, and only after
			// that are positive integers taken as the size. So "640 480 out.png" makes "640" the
			// output and 480 a size, then fails on "out.png" and prints the usage.
			foreach(string arg in args)
			{
				int n;
				if(arg == "--aa") antiAlias = true;
				else if(arg == "--edit") edit = true;
				else if(output == null && !arg.StartsWith("-")) output = arg;
				else if(output != null && int.TryParse(arg,out n) && n > 0) size.Add(n);
				else return Usage();
			}
			// The size must be given in full or not at all: one or three numbers print the usage,
			// as does a missing output name.
			if(output == null || (size.Count != 0 && size.Count != 2))
				return Usage();

			Scene scene = BuildScene();
			if(edit)
				Edit(scene);

			RayTraceSettings settings = new RayTraceSettings();
			settings.LoadDefaults();
			if(size.Count == 2)
			{
				settings.ImageWidth = (int)size[0];
				settings.ImageHeight = (int)size[1];
			}
			// The aspect ratio is derived after any size override, so it always matches the final
			// image. The float cast keeps 640 by 480 at 1.333 rather than the integer 1.
			settings.AspectRatio = settings.ImageWidth / (float)settings.ImageHeight;
			settings.AntiAlias = antiAlias;

			// Only BadlyFormedObjectException is reported and turned into exit code 1; any other
			// exception propagates out of Main.
			try
			{
				using(Bitmap bitmap = Render(scene,settings))
					bitmap.Save(output,ImageFormat.Png);
			}
			catch(BadlyFormedObjectException e)
			{
				Console.Error.WriteLine(e.Message);
				return 1;
			}
			Console.WriteLine("{0}: {1} x {2}, {3} pixels, {4} rays traced in {5:F2} s, {6:F0} rays per second",
				output,settings.ImageWidth,settings.ImageHeight,Stats.NumberOfPixels,Stats.NumberOfRaysTraced,
				Stats.ElapsedTime.TotalSeconds,Stats.RaysPerSecond);
			// Exit codes are 0 for a saved image, 1 for a shape that cannot be rendered and 2 for
			// bad arguments.
			return 0;
		}

		static int Usage()
		{
			Console.Error.WriteLine("usage: Render.exe OUT.png [WIDTH HEIGHT] [--aa] [--edit]");
			return 2;
		}

		static Bitmap Render(Scene scene,RayTraceSettings settings)
		{
			// Stats is static and shared, so it is reset before each render and the summary counts
			// this render only.
			Stats.Reset();
			Stats.StartTime = DateTime.Now;
			Tracer tracer = new Tracer(scene,settings);
			tracer.DoPreRenderCalculations();
			// sub is the truncated square root of SubPixels, giving a square grid of samples per
			// pixel. For example, 9 gives 3 by 3 samples, and 8 gives 2 by 2.
			int sub = (int)Math.Sqrt(settings.SubPixels);

			Bitmap bitmap = new Bitmap(settings.ImageWidth,settings.ImageHeight);
			for(int y = 0;y < settings.ImageHeight;y ++)
			{
				for(int x = 0;x < settings.ImageWidth;x ++)
				{
					Color4f color = new Color4f();
					if(settings.AntiAlias)
					{
						for(int subY = 0;subY < sub;subY ++)
							for(int subX = 0;subX < sub;subX ++)
								color.Add(Trace(tracer,scene,tracer.GetRayFromPixelAA(x,y,subX,subY)));
						// Averages the sub * sub samples into the pixel's colour.
						color.Divide(sub * sub);
					}
					else
						color.Add(Trace(tracer,scene,tracer.GetRayFromPixel(x,y)));
					bitmap.SetPixel(x,y,color);
				}
			}
			Stats.NumberOfPixels = settings.ImageWidth * settings.ImageHeight;
			Stats.FinishTime = DateTime.Now;
			return bitmap;
		}

		static Color4f Trace(Tracer tracer,Scene scene,Ray ray)
		{
			Color4f color = tracer.GetColorOfRay(ray);
			return color != null ? color : scene.BackgroundColor;
		}

		/// <summary>
		/// The host's part for the library's editors: a list of the scene and its shapes, and a
		/// PropertyGrid for the one selected. The render starts when the window is closed.
		/// </summary>
		static void Edit(Scene scene)
		{
			ListBox list = new ListBox();
			list.Dock = DockStyle.Left;
			list.Width = 140;
			list.FormattingEnabled = true;
			list.Items.Add(scene);
			foreach(Shape shape in scene.Shapes)
				list.Items.Add(shape);
			// The Format event only fires because FormattingEnabled is set; it shows each shape by
			// its Name and the first item as "Scene".
			list.Format += delegate(object sender,ListControlConvertEventArgs e)
				{e.Value = e.ListItem is Shape ? ((Shape)e.ListItem).Name : "Scene";};

			PropertyGrid grid = new PropertyGrid();
			grid.Dock = DockStyle.Fill;
			// The grid edits the live scene and shape objects, so every change is already in place
			// when the render starts.
			list.SelectedIndexChanged += delegate {grid.SelectedObject = list.SelectedItem;};

			Form form = new Form();
			form.Text = "BraleLor scene (close to render)";
			form.ClientSize = new Size(560,480);
			// The Fill grid is added before the Left-docked list, because WinForms docks the last
			// added control first; the list takes its strip and the grid fills the rest.
			form.Controls.Add(grid);
			form.Controls.Add(list);
			// Selecting the first item after the handler is attached makes the grid open on the
			// scene itself.
			list.SelectedIndex = 0;
			// Application.Run blocks until the window is closed, and only then does Main go on to
			// render.
			Application.Run(form);
		}

		static Material NewMaterial(float red,float green,float blue)
		{
			Material material = new Material();
			material.Color = new Color4f(red,green,blue);
			return material;
		}

		static Scene BuildScene()
		{
			Scene scene = new Scene();
			scene.Camera.Position = new Vector3f(0,3,-10);
			scene.Camera.LookAt = new Vector3f(0,1,0);
			scene.BackgroundColor = new Color4f(0.1f,0.1f,0.2f);
			scene.Lights.Add(new Light(new Vector3f(-6,10,-8),new Color4f(0.9f,0.9f,0.9f)));
			scene.Lights.Add(new Light(new Vector3f(6,6,-4),new Color4f(0.4f,0.4f,0.4f)));

			Checkerboard floor = new Checkerboard(new Vector3f(0,0,0),new Vector3f(0,1,0),2);
			floor.Name = "Floor";
			floor.Material = NewMaterial(0.9f,0.9f,0.9f);
			floor.TileMaterial = NewMaterial(0.2f,0.2f,0.2f);

			Material marble = NewMaterial(0.8f,0.2f,0.2f);
			marble.SolidTexture = new Marble();
			Box box = new Box(new Vector3f(-3,1,2),2,2,2);
			box.Name = "Marble box";
			box.Material = marble;
			box.Transforms.Push(new Rotate(30,Axis.Y));

			Material glass = NewMaterial(0.9f,1.0f,0.9f);
			glass.Opacity = 0.3f;
			glass.RefractionIndex = 1.1f;
			Disc disc = new Disc(new Vector3f(0,0,0),1.2f);
			disc.Name = "Glass disc";
			disc.Material = glass;
			disc.IsDoubleSided = true;
			disc.Transforms.Push(new Rotate(-90,Axis.X));
			disc.Transforms.Push(new Translate(-1.5f,1.3f,-3));

			Cone cone = new Cone(new Vector3f(2,0,0),1,new Vector3f(2,2,0),0.2f);
			cone.Name = "Cone";
			cone.Material = NewMaterial(0.2f,0.4f,0.9f);
			cone.Material.SpecularAmount = 0.6f;

			Material cloud = NewMaterial(0.3f,0.5f,0.9f);
			cloud.SolidTexture = new Cloud();
			Cone cylinder = new Cone(new Vector3f(4,0,4),0.7f,new Vector3f(4,3,4),0.7f);
			cylinder.Name = "Cloud cylinder";
			cylinder.Material = cloud;

			Polygon mirror = new Polygon(new Vector3f[] {
				new Vector3f(-2,0,6),new Vector3f(2,0,6),new Vector3f(2,3,6),new Vector3f(-2,3,6)});
			mirror.Name = "Mirror";
			mirror.IsDoubleSided = true;
			mirror.Material = NewMaterial(0.7f,0.7f,0.7f);
			mirror.Material.Reflectivity = 0.7f;

			PolygonMesh mesh = new PolygonMesh();
			mesh.Name = "Pyramid mesh";
			// The mesh file is looked up next to the executable rather than in the working
			// directory.
			mesh.OriginalFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"pyramid.2dsf");
			mesh.Material = NewMaterial(0.9f,0.8f,0.2f);
			mesh.Transforms.Push(new Translate(0,0,2));

			scene.Shapes.AddRange(new Shape[] {floor,box,disc,cone,cylinder,mirror,mesh});
			// This list feeds the scene's Materials, whose description says their solid textures
			// are rebuilt before each render; that covers the marble and cloud textures set above.
			scene.Materials.AddRange(new Material[] {floor.Material,floor.TileMaterial,marble,glass,
				cone.Material,cloud,mirror.Material,mesh.Material});
			return scene;
		}
	}
}
