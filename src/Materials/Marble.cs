/*
 * Marble texture whose brightness follows sine bands across texture space, bent by turbulence.
 * Each coordinate times its period, divided by the lattice size, plus TurbulencePower times the
 * turbulence, gives a phase. The value |sin(phase·π)| is added to Brightness. Hue comes from the
 * object and saturation is fixed at 1.
 */
using System;

namespace BraleLor.Materials
{
	//====================================================================================
	// Marble.
	//====================================================================================
    [Serializable]
	public class Marble : SolidTexture
	{
		private double m_xPeriod = 1.0;
		private double m_yPeriod = 1.0;
		private double m_zPeriod = 1.0;
		private double m_turbulencePower = 5.0;
		private double m_brightness = 0.5;


		[Editable]
		[System.ComponentModel.Description("X periodicity")]
		[System.ComponentModel.Category("Marble")]
		public double XPeriod
		{
			get { return m_xPeriod; }
			set
			{
				m_xPeriod = value;
				if (m_xPeriod < 0)
					m_xPeriod = 0;
			}
		}

		[Editable]
		[System.ComponentModel.Category("Marble")]
		[System.ComponentModel.Description("Y periodicity")]
		public double YPeriod
		{
			get { return m_yPeriod; }
			set
			{
				m_yPeriod = value;
				if (m_yPeriod < 0)
					m_yPeriod = 0;
			}
		}

		[Editable]
		[System.ComponentModel.Description("Z periodicity")]
		[System.ComponentModel.Category("Marble")]
		public double ZPeriod
		{
			get { return m_zPeriod; }
			set
			{
				m_zPeriod = value;
				if (m_zPeriod < 0)
					m_zPeriod = 0;
			}
		}

		[Editable]
		[System.ComponentModel.Description("Turbulence multiplier")]
		[System.ComponentModel.Category("Marble")]
		public double TurbulencePower
		{
			get { return m_turbulencePower; }
			set
			{
				m_turbulencePower = value;
				if (m_turbulencePower < 0)
					m_turbulencePower = 0;
			}
		}

		[Editable]
		[System.ComponentModel.Description("Determines how white marble is")]
		[System.ComponentModel.Category("Marble")]
		public double Brightness
		{
			get { return m_brightness; }
			set
			{
				m_brightness = value;
				if (m_brightness < 0)
					m_brightness = 0;

				if (m_brightness > 1)
					m_brightness = 1;
			}
		}


		/// <summary>
		/// Marble solid texture.
		/// </summary>
		public Marble() : base()
		{
		}

		//====================================================================================
		// Overriden method to compute texture that the intersected point.
		//====================================================================================
		public override Color4f GetColorAtPoint(Vector3f point, BraleLor.Primitives.BoundingBox boundingBox, Color4f objectColor)
		{
			Vector3f p1 = GetTexturePoint(point, boundingBox);

			float multiplier = this.Turbulence(p1.X, p1.Y, p1.Z, (float)this.m_turbulenceSize);

			// Texture coordinates run from 0 to the lattice size. A period of 1 therefore puts one
			// band across the box on that axis, and a period of 0 makes that axis ignored. The
			// bands repeat each time the phase rises by 1.
			double value = (p1.X * m_xPeriod) / m_latticeSize + (p1.Y * m_yPeriod) / m_latticeSize + (p1.Z * m_zPeriod) / m_latticeSize + m_turbulencePower * multiplier;
			float colorFactor = (float)Math.Abs(Math.Sin(value * Math.PI));

			// At (128, 0, 0) with zero turbulence, the phase is 0.5 and the factor is 1, so 0.5 +
			// 1 is capped at 1. Where the factor is 0, the brightness is just Brightness.
			float newBrightness = (float)m_brightness + colorFactor;
			if (newBrightness > 1.0f)
				newBrightness = 1.0f;

			// Maintain hue of object
			return Color4f.FromHSB(objectColor.Hue, 1.0f, newBrightness);
		}
	}
}
