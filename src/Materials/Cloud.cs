/*
 * Cloud texture that keeps the object's hue and lightens it by turbulence. Brightness is
 * MinimumBrightnessForCloud plus the turbulence divided by CloudSize, capped at 1, and saturation
 * comes from Saturation.
 */
namespace BraleLor.Materials
{
	public class Cloud : SolidTexture
	{
		private float m_hue;
		private float m_brightness;
		private float m_saturation;
		private float m_cloudSize;

		[System.ComponentModel.Description("Hue value (0.0 - 1.0)")]
		[Editable]
		[System.ComponentModel.Category("Cloud")]
		public float SkyHue
		{
			get { return this.m_hue; }
			set
			{
				this.m_hue = value;
				if (this.m_hue < 0) this.m_hue = 0;
				if (this.m_hue > 1) this.m_hue = 1;
			}
		}

		[System.ComponentModel.Description("Minimum brightness for clouds (0.0 - 1.0)")]
		[Editable]
		[System.ComponentModel.Category("Cloud")]
		public float MinimumBrightnessForCloud
		{
			get { return this.m_brightness; }
			set { this.m_brightness = value; }
		}

		[System.ComponentModel.Category("Cloud")]
		[System.ComponentModel.Description("Saturation of color (0.0 - 1.0)")]
		[Editable]
		public float Saturation
		{
			get { return this.m_saturation; }
			set { this.m_saturation = value; }
		}

		[System.ComponentModel.Category("Cloud")]
		[Editable]
		[System.ComponentModel.Description("Size of cloud")]
		public float CloudSize
		{
			get { return this.m_cloudSize; }
			set
			{
				this.m_cloudSize = value;
				// The floor of 1 keeps the divisor in GetColorAtPoint away from zero, so the added
				// brightness never exceeds the raw turbulence.
				if (this.m_cloudSize < 1) this.m_cloudSize = 1;
			}
		}

		public Cloud()
		{
			this.m_hue = 0.6627451f;
			this.m_saturation = 1.0f;
			this.m_brightness = 0.59607846f;
			this.m_cloudSize = 3.0f;
		}

		public override Color4f GetColorAtPoint(Vector3f point, BraleLor.Primitives.BoundingBox boundingBox, Color4f objectColor)
		{
			Vector3f p1 = GetTexturePoint(point, boundingBox);
			float cloudValue = this.Turbulence(p1.X, p1.Y, p1.Z, (float)this.m_turbulenceSize);
			
			// With the defaults, a turbulence of 1.2 gives 0.596 + 1.2/3 = 0.996; a larger
			// CloudSize flattens the contrast.
			float newBrightness = this.m_brightness + cloudValue/this.m_cloudSize;
			if (newBrightness > 1.0f)
				newBrightness = 1.0f;

			// Maintain hue of object
			return Color4f.FromHSB(objectColor.Hue, this.m_saturation, newBrightness);
		}
	}
}
