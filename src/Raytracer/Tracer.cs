using System;
using System.Drawing;
using System.Collections;

using BraleLor.Transforms;
using BraleLor.Materials;
using BraleLor.Primitives;

namespace BraleLor.Raytracer
{
	/// <summary>
	/// Summary description for Tracer.
	/// </summary>
	public class Tracer
	{
		private RayTraceSettings m_settings = null;
		private Scene m_scene = null;
		private int m_widthAA = 0;
		private int m_heightAA = 0;
		private int m_traceLevels = 999;
		private int m_subPixelsSqrt = 2;
		private ArrayList m_shapes = null;

		public static float Epsilon = 0.000001f;
		
		/// <summary>
		/// Sub-pixel count is truncated to a whole square root, so SubPixels 4 gives a 2x2 grid and
		/// 5 also gives 2x2. The anti-aliased grid is ImageWidth and ImageHeight times that root,
		/// e.g. 640x480 with 4 sub-pixels gives 1280x960.
		/// </summary>
		public Tracer(Scene Scene, RayTraceSettings TraceSettings)
		{
			m_scene = Scene;
			m_settings = TraceSettings;
			
			m_subPixelsSqrt =
				(int)Math.Sqrt(TraceSettings.SubPixels);
			m_widthAA = TraceSettings.ImageWidth * m_subPixelsSqrt;
			m_heightAA = TraceSettings.ImageHeight * m_subPixelsSqrt;
			m_traceLevels = TraceSettings.TraceLevels;
			// Epsilon is static, so building a Tracer changes the value seen by every other Tracer
			// and by any code that reads Tracer.Epsilon.
			Epsilon = TraceSettings.Epsilon;
		}

		/// <summary>
		/// Must run before any GetColorOfRay call, because m_shapes stays null until this runs and
		/// the ray methods read the camera's viewing transform.
		/// </summary>
		public void DoPreRenderCalculations()
		{
			// Compute viewing transform
			this.m_scene.Camera.CalculateViewingTransform();

			// cache off shapes
			m_shapes = m_scene.Shapes;

			foreach( Shape S in m_shapes )
				S.DoPreRenderCalculations();

			foreach( Material M in m_scene.Materials )
				if( M.SolidTexture != null )
					M.SolidTexture.Rebuild();
		}

		public Color4f GetColorOfRay(Ray ray)
		{
			return GetColorOfRay( ray, 0 );
		}

		/// <summary>
		/// Returns null when the ray hits nothing, so callers must substitute a background color
		/// themselves. Recursion depth is bounded only by the level checks in
		/// GetColorOfRayFromLight.
		/// </summary>
		private Color4f GetColorOfRay( Ray ray, int level )
		{
			Stats.NumberOfRaysTraced ++;
			// find nearest intersection against all shapes
			Shape	myShape = null;
			float	myDistance = float.MaxValue;
			bool	myInside = false;

			for( int i = 0; i < m_shapes.Count; i ++ )
			{
				Shape S = (Shape)m_shapes[i];

				// reset inside flag on ray
				ray.Inside = false;
                
				float dist = S.DistanceToHit( ray );
				// Zero and negative distances count as misses, so a hit exactly at the ray start
				// is ignored.
				if( dist > 0.0f && dist < myDistance )
				{
					myDistance = dist;
					myShape = S;
					myInside = ray.Inside;
				}	
			}

			if( myShape != null )
			{
				// Start point on surface
				Vector3f startPoint = (Vector3f)ray.Start.Clone();
				// The hit point is pulled back slightly toward the ray start, at 0.99999 of the
				// distance, so reflection rays start on the near side of the surface.
				startPoint.Add( ray.Direction * ( 0.99999f * myDistance ) );
					
				// The flag is restored because the loop above left it set by whichever shape was
				// tested last, not by the nearest one.
				ray.Inside = myInside;

				// 0.99 = magic number. Must be less than 1.0, greater than 0.9
				return GetColorOfRayFromLight( 
					myShape, 
					startPoint, 
					ray, 
					myDistance , 
					level );
			}

			return null;
        }

		/// <summary>
		/// Mixes reflection, ambient plus per-light diffuse and specular, and refraction. The
		/// surface color is scaled by (1 - Reflectivity), and the result is blended by Opacity with
		/// the transmitted color.
		/// </summary>
		private Color4f GetColorOfRayFromLight( 
			Shape S,		// Shape the ray hit
			Vector3f Point,	// Point where the ray hit the shape
			Ray ray,		// Original ray
			float shapeDist,// The distance the ray traveled before hitting the object
			int level )			// Level of trace calls
		{
			// ray info
			Vector3f rayDir = new Vector3f( ray.Direction );

			Material material = S.GetMaterialAtPoint( Point );

			Color4f final = new Color4f( 0.0f, 0.0f, 0.0f );
            
			// light, reflections and refraction
			bool myInside = ray.Inside;

			// calculate ave reflection direction
			Vector3f normal = S.NormalAtPoint( Point );
			// rayDir and reflectionDirection are copies, so building the reflection below changes
			// neither ray.Direction nor rayDir, which the refraction reads.
			float cosineTheta = - Vector3f.Dot( rayDir, normal );
			Vector3f reflectionDirection = new Vector3f( rayDir );
			// This builds the reflection direction as R = D + 2(-D·N)N. The normal is scaled in
			// place and then divided back afterwards. When cosineTheta is 0, the divide yields NaN
			// components.
			normal.Multiply( 2.0f * cosineTheta ); 
			reflectionDirection.Add( normal );
			normal.Divide( 2.0f * cosineTheta ); // prepare for refraction direction

			// reflection
			if( material.Reflectivity != 0.0f )
			{
				if( level < m_traceLevels )
				{
					// Reflection is traced only from outside a surface, unless the shape is
					// hollow.
					if( S.Hollow || ( ! myInside ) )
					{
						// create new ray
						Ray RefRay = new Ray( Point, reflectionDirection );
						Color4f reflection = GetColorOfRay( RefRay, level + 1 );
						if( reflection != null )
						{
							// The result is cloned before it is scaled, so the returned color
							// object is never modified here.
							reflection = (Color4f)reflection.Clone();
							reflection.Multiply( material.Reflectivity );
							final.Add( reflection );
						}
					}
				}
			}

			// the surface's own colour: ambient plus each light
			Color4f objColor = new Color4f();
			if( ! myInside )
			{
				if( material.SolidTexture != null )
				{
					objColor.Add( material.SolidTexture.GetColorAtPoint(
						Point,
						S.BoundBox,
						material.Color ) );
				}
				else
				{
					objColor.Add( material.Color );
				}

				// The ambient term scales the base color. Per-light contributions are added on top
				// of it below.
				objColor.Multiply( m_scene.AmbientLight );
				
				Color4f lightColor = new Color4f();
				foreach( Light l in m_scene.Lights )
				{
					// One color object is reused for every light, so it is zeroed at the start of
					// each pass.
					lightColor.Red = 0.0f;
					lightColor.Green = 0.0f;
					lightColor.Blue = 0.0f;

					// direction vector from point back to light
					Vector3f objToLight = l.Position - Point;
					float cosineLightNormal = Vector3f.Dot( objToLight, normal );

					// Lights behind the surface, where the dot product with the normal is
					// negative, add nothing.
					if( cosineLightNormal >= 0.0f )// light is on the outside surface
					{
						float distanceToLight = objToLight.Magnitude;
						objToLight.Normalize();

						// The ammount by which each dimension of the light is attenuated as it
						// interacts with the object
						Color4f lightObjectIntensity = CalculateObjectToLightIntensity( 
							new Ray( Point, objToLight ), 
							l,
							distanceToLight );
                    
						// Calculate the diffuse intensity on the material for this light
						float lambertIntensity =
							l.GetDiffuseIntensity( objToLight, normal, distanceToLight );

						// Diffuse uses material.Color, not the texture color computed above.
						lightColor.Red = material.Color.Red * lambertIntensity;
						lightColor.Green = material.Color.Green * lambertIntensity;
						lightColor.Blue = material.Color.Blue * lambertIntensity;

						// specular intensity
						float specIntensity = 0.0f;
						if( material.SpecularAmount > 0.0f )
							specIntensity = l.GetSpecularIntensity( 
								objToLight, reflectionDirection, normal, distanceToLight, material);
						lightColor.Add( specIntensity );

						// multiply calculated light color by the obj/light intensity
						lightColor.Multiply( lightObjectIntensity );
						objColor.Add( lightColor );
					}
				}
			}

			// This runs even when the point is inside a shape, where objColor is still black.
			objColor.Multiply( ( 1.0f - material.Reflectivity ) );

			// add final objColor to light
			final.Add( objColor );

			// transparency / refraction
			if( material.Opacity < 1.0 )
			{
				if( level < m_traceLevels )
				{
					// index of refraction of the medium we are passing through
					float indexFrom = ray.RefractionIndex;
					float indexTo = 1.0f;
					// A ray leaving the shape it entered through goes back to index 1.0. Otherwise
					// it takes the hit shape's index.
					if( S != ray.PreviousShape )
						// Hollow objects should have refraction index zero
						// since we should consider the interior as a vacuum
						indexTo = S.Material.RefractionIndex;

					float cosI = Vector3f.Dot( normal, rayDir );
					// The formula below wants the normal facing the incoming ray. A ray leaving a
					// solid meets the outward normal on its own side, so that one is turned round,
					// in a new vector: a plane or polygon hands out its own stored normal.
					if( cosI > 0.0f )
					{
						normal = -normal;
						cosI = -cosI;
					}
					// If (n1/n2)²(1 - cos²) is greater than 1, Math.Sqrt returns NaN and the
					// refracted direction becomes NaN. No total internal reflection branch exists.
					float refTerm =
						(float)Math.Sqrt( 1.0f - 
						( ( indexFrom/indexTo ) * 
						( indexFrom/indexTo ) * 
						( 1.0f - cosI * cosI ) ) );
					Vector3f transparencyDirection =
						ray.Direction * ( indexFrom / indexTo ) - 
						( normal * ( refTerm + ( indexFrom/indexTo ) * cosI ) ) ;
					transparencyDirection.Normalize();

					// Start point just inside the hit surface along the tracedir
					Vector3f transparentStart = 
						ray.Start + ( ray.Direction * ( shapeDist * 1.0001f ) );

					// Create the new refractive ray, tag it with the proper information
					Ray transparentRay = new Ray( transparentStart, transparencyDirection );
					transparentRay.PreviousShape = S;

					// NOTE!!!
					// Right now this only handles ALWAYS moving into another solid, not
					// taking in account any nested objects. The trace level shouldn't be
					// manipulated here, since this "really" isn't another trace level
					if( S.Is2D )
						transparentRay.RefractionIndex = indexFrom;
					else
						transparentRay.RefractionIndex = indexTo;
					Color4f transColor = GetColorOfRay( transparentRay, level + 1 );
					if( transColor == null )
					{
						transColor = (Color4f)m_scene.BackgroundColor.Clone();
					}

					// Apply the color modulation of the refraction
					if( ! myInside )
					{
						// Transmitted light is scaled by transparency only when entering. Inside a
						// shape it passes unscaled.
						transColor.Multiply( 1.0f - material.Opacity );
					}

					// reverse the equation and let things decay
					final = ( final * material.Opacity ) + transColor;
				}
			}

			return final;
        }
		  
		/// <summary>
		/// This reads m_scene.Shapes directly rather than the cached list, and unlike the main loop
		/// it counts distance 0 as a hit.
		/// </summary>
		private bool RaySegmentHitsAnything( Ray ray, float Distance )
		{
			ArrayList shapes = m_scene.Shapes;

			for( int i = 0; i < shapes.Count; ++ i ) 
			{
			
				Shape S = (Shape)shapes[i];
                
				float dist = S.DistanceToHit( ray );
                
				if( dist >= 0.0f && dist < Distance  )
					return true;

			}
            
			return false;
		}

		/// <summary>
		/// Returns the light color filtered by every shape between the point and the light. Any
		/// fully opaque blocker gives black at once. A translucent one multiplies in its color and
		/// its transparency, so two blockers with Opacity 0.5 leave a quarter of the light.
		/// </summary>
		private Color4f CalculateObjectToLightIntensity( Ray ray, Light L, float Distance )
		{
			Color4f color = new Color4f( (Color)L.Color );
			float dist;

			for( int i = 0; i < m_shapes.Count; ++ i ) 
			{
			
				Shape S = (Shape)m_shapes[i];
                
				dist = S.DistanceToHit( ray );
                
				if( dist >= 0.0f && dist < Distance  )
				{
					if( S.Material.Opacity >= 1.0f )
						// if object is totally opaque, don't light it
						return Color.Black;
					else
					{
						color.Multiply( S.Material.Color );

						color.Multiply( ( 1.0f - S.Material.Opacity ) );
					}
				}
			}
            
			return color;
		}

		public Ray GetRayFromPixel( int X, int Y )
		{
			// Compute the raw ray direction without regarding camera position/orientation
			float fov = m_scene.Camera.FieldOfViewRadians;
			// Maps the pixel to the range [-0.5, 0.5). The Y axis is flipped so that row 0 is at
			// the top. X is stretched by the aspect ratio.
			float xcord = ( (float)X / (float)m_settings.ImageWidth) - 0.5f;
			float ycord = (-( (float)Y / (float)m_settings.ImageHeight) + 0.5f );
			float xvect = (float)Math.Tan( xcord * fov * m_settings.AspectRatio );
			float yvect = (float)Math.Tan( ycord * fov );
			
			Vector3f direction = new Vector3f( xvect, yvect, 1.0f );
			direction.Normalize();

			// Use the viewing transform to find the proper orientation
            Matrix4x4f inv = m_scene.Camera.ViewingTransform.Matrix;
			// Only the 3x3 rotation part is applied, because this is a direction. The ray origin
			// is taken from Camera.Position.
			float newX = direction.X * inv.m_matrix[0,0] +
						 direction.Y * inv.m_matrix[0,1] +
						 direction.Z * inv.m_matrix[0,2]; 

            float newY = direction.X * inv.m_matrix[1,0] +
						 direction.Y * inv.m_matrix[1,1] +
						 direction.Z * inv.m_matrix[1,2]; 

            float newZ = direction.X * inv.m_matrix[2,0] +
						 direction.Y * inv.m_matrix[2,1] +
						 direction.Z * inv.m_matrix[2,2]; 
            
            direction.X = newX;
            direction.Y = newY;
            direction.Z = newZ;
            
            direction.Normalize();

			return new Ray( m_scene.Camera.Position, direction );
		}

		public Ray GetRayFromPixelAA( int X, int Y, int subX, int subY )
		{
			// Compute the first part, minus rotation and translation
			float fov = m_scene.Camera.FieldOfViewRadians;
			// Sub-pixel (subX, subY) of pixel (X, Y) maps to a cell on the finer grid. For
			// example, with a root of 2, pixel 3 sub 1 is column 7 of the anti-aliased width. subX
			// and subY should be below m_subPixelsSqrt.
			float xcord = ( (float)(X * m_subPixelsSqrt + subX) / (float)m_widthAA) - 0.5f;
			float ycord = (-( (float)(Y * m_subPixelsSqrt + subY ) / (float)m_heightAA) + 0.5f );
			float xvect = (float)Math.Tan( xcord * fov * m_settings.AspectRatio );
			float yvect = (float)Math.Tan( ycord * fov );
			
			Vector3f direction = new Vector3f( xvect, yvect, 1.0f );
			direction.Normalize();

			// Apply the viewing transform to this ray
			Matrix4x4f inv = m_scene.Camera.ViewingTransform.Matrix;
			float newX = direction.X * inv.m_matrix[0,0] +
						 direction.Y * inv.m_matrix[0,1] +
						 direction.Z * inv.m_matrix[0,2]; 

			float newY = direction.X * inv.m_matrix[1,0] +
						 direction.Y * inv.m_matrix[1,1] +
						 direction.Z * inv.m_matrix[1,2]; 

			float newZ = direction.X * inv.m_matrix[2,0] +
						 direction.Y * inv.m_matrix[2,1] +
						 direction.Z * inv.m_matrix[2,2]; 
            
			direction.X = newX;
			direction.Y = newY;
			direction.Z = newZ;
            
			direction.Normalize();

			return new Ray( m_scene.Camera.Position, direction );
		}

		/// <summary>
		/// Keeps the anti-aliased grid size in step with the image size.
		/// </summary>
		private void m_settings_ImageSizeChanged(object sender, System.EventArgs e)
		{
			m_widthAA = m_settings.ImageWidth * m_subPixelsSqrt;
			m_heightAA = m_settings.ImageHeight * m_subPixelsSqrt;
		}

		private void m_settings_TraceLevelsChanged(object sender, System.EventArgs e)
		{
			m_traceLevels = m_settings.TraceLevels;
		}

		/// <summary>
		/// The grid must be recomputed along with the root, or GetRayFromPixelAA would use stale
		/// cell sizes.
		/// </summary>
		private void m_settings_SubPixelsChanged(object sender, System.EventArgs e)
		{
			m_subPixelsSqrt = (int)Math.Sqrt( m_settings.SubPixels );
			m_widthAA = m_settings.ImageWidth * m_subPixelsSqrt;
			m_heightAA = m_settings.ImageHeight * m_subPixelsSqrt;
		}
	}
}
