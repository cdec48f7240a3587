/*
 * Base for solid textures. A cube of random values is built once, sampled by trilinear
 * interpolation with wraparound, and summed over halving scales into a turbulence value that
 * subclasses turn into color. GetTexturePoint maps a world point into lattice units relative to a
 * bounding box. The base GetColorAtPoint scales the object's RGB by that turbulence.
 */
namespace BraleLor.Materials
{
	//====================================================================================
	// Solid Texture.
	//====================================================================================
    [System.Serializable]
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class SolidTexture
	{
		int m_seed;
		/// <summary>
		/// 256 cubed floats by default, about 16.8 million values or 64 MiB, each in [0, 1) from
		/// NextDouble.
		/// </summary>
		float[,,] m_lattice;					// Lattice used for turbulence
		System.Random m_randGen;
		protected int m_latticeSize;			// How big is our lattice?
        protected double m_turbulenceSize;

		[Editable]
		[System.ComponentModel.Category("Advanced")]
		public int Seed
		{
			get { return m_seed; }
			set
			{
				m_seed = value;
				// Zero selects an unseeded generator. Only the generator is replaced here; the
				// lattice is refilled from it when BuildLattice runs, as it does through Rebuild.
				if (m_seed == 0)
				{
					m_randGen = new System.Random();
				}
				else
				{
					m_randGen = new System.Random(m_seed);
				}
			}
		}

		/// <summary>
		/// Should be a small value (size of lattice).
		/// </summary>
		[System.ComponentModel.Category("Advanced")]
        [System.ComponentModel.Description("Small values lead to small patterns")]
		public double TurbulenceSize
		{
			get { return m_turbulenceSize; }
			set 
			{ 
				this.m_turbulenceSize = value;
				if (this.m_turbulenceSize < 0)
				{
					this.m_turbulenceSize = 0;
				}
			}
		}

		public SolidTexture()
		{
			m_randGen = new System.Random();
			m_latticeSize = 256;
			m_turbulenceSize = 64.0f;

			BuildLattice();
		}

		protected void BuildLattice()
		{
			m_lattice = new float[m_latticeSize, m_latticeSize, m_latticeSize];

			for(int x=0; x<m_latticeSize; x++)
				for(int y=0; y<m_latticeSize; y++)
					for(int z=0; z<m_latticeSize; z++)
					{
						m_lattice[x,y,z] = (float)m_randGen.NextDouble();
					}
		}

		protected float Interpolate(float x, float y, float z)
		{
			float fracx = x - (int)x;
			float fracy = y - (int)y;
			float fracz = z - (int)z;

			float[,,] lattice = this.m_lattice;
			int size = this.m_latticeSize;

			// Adding size before the modulo keeps indices non-negative for coordinates down to
			// -size, and x2 is the cell below x1, with 0 wrapping to size-1. For x = 3.25, x1 = 3
			// gets weight 0.25 and x2 = 2 gets 0.75.
			int x1 = ((int)x + size) % size;
			int y1 = ((int)y + size) % size;
			int z1 = ((int)z + size) % size;

			int x2 = (x1 + size - 1) % size;
			int y2 = (y1 + size - 1) % size;
			int z2 = (z1 + size - 1) % size;
			
			// The eight weights sum to 1, so the result stays within the range of the lattice
			// values.
			float value = 0;
			value += fracx		* fracy		* fracz		* (lattice[x1, y1, z1]);
			value += fracx		* (1-fracy) * fracz		* (lattice[x1, y2, z1]);
			value += (1-fracx)	* fracy		* fracz		* (lattice[x2, y1, z1]);
			value += (1-fracx)	* (1-fracy) * fracz		* (lattice[x2, y2, z1]);

			value += fracx		* fracy		* (1-fracz) * (lattice[x1, y1, z2]);
			value += fracx		* (1-fracy) * (1-fracz) * (lattice[x1, y2, z2]);
			value += (1-fracx)	* fracy		* (1-fracz) * (lattice[x2, y1, z2]);
			value += (1-fracx)	* (1-fracy) * (1-fracz) * (lattice[x2, y2, z2]);

			return value;
		}

		protected float Turbulence(float x, float y, float z, float size)
		{
			float value = 0.0f;
			float initialSize = size;
			
			// With size 64 the loop samples at 64, 32, 16, 8, 4, 2 and 1, weighting each octave by
			// its size. The weights total 127, so dividing by 64 keeps the result below about
			// 1.98. A size below 1 skips the loop and returns 0 divided by that size.
			while(size >= 1)
			{
				value += Interpolate(x/size, y/size, z/size) * size;
				size /= 2.0f;
			}
			
			return(value / initialSize);
		}
		
		public void Rebuild()
		{
            BuildLattice();
        }

		//====================================================================================
		// GetTexturePoint.
		//====================================================================================
		
		protected Vector3f GetTexturePoint(Vector3f point, BraleLor.Primitives.BoundingBox boundingBox)
		{
			// Point1 is subtracted, then each axis is divided by the box size. A point 2.5 units
			// along X in a box 10 wide maps to 0.25 × 256 = 64. Values past the lattice size wrap
			// in Interpolate.
			Vector3f p1 = point - boundingBox.Point1;
			Vector3f size = boundingBox.Size;

			// Scale point to between 0..1
			p1.X /= size.X;
			p1.Y /= size.Y;
			p1.Z /= size.Z;

			// Scale up to our texture size
			p1.Multiply(this.m_latticeSize);
			

            // Check for rounding errors on boundaries
			if (p1.X < 0) p1.X = 0;
			if (p1.Y < 0) p1.Y = 0;
			if (p1.Z < 0) p1.Z = 0;

			return p1;
		}

		//====================================================================================
		// Compute texture at a point.
		//====================================================================================
		public virtual Color4f GetColorAtPoint(Vector3f point, BraleLor.Primitives.BoundingBox boundingBox, Color4f objectColor)
		{
			Vector3f p1 = GetTexturePoint(point, boundingBox);
			float multiplier = this.Turbulence(p1.X, p1.Y, p1.Z, (float)m_turbulenceSize);

			return new Color4f(objectColor.Red * multiplier, objectColor.Green * multiplier, objectColor.Blue * multiplier);
		}
	}
}
