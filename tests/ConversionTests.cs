using System;
using System.ComponentModel;
using System.Threading.Tasks;
using BraleLor.Transforms;
using Xunit;

namespace BraleLor.Tests
{
    /// <summary>
    /// What a user types into a property grid for a vector or an angle, and the colours the textures
    /// build.
    /// </summary>
    public class ConversionTests
    {
        [Theory]
        [InlineData("{1.7, -1.0, 3.3}", 1.7f, -1f, 3.3f)]
        [InlineData("1 2 3", 1f, 2f, 3f)]
        public void AVectorIsTypedIntoTheGrid(string text, float x, float y, float z)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Vector3f));
            Vector3f vector = (Vector3f)converter.ConvertFromString(text);
            Assert.Equal(new[] { x, y, z }, new[] { vector.X, vector.Y, vector.Z });

            // The grid shows ToString, which reads back as the same vector.
            Vector3f again = (Vector3f)converter.ConvertFromString(converter.ConvertToString(vector));
            Assert.Equal(new[] { x, y, z }, new[] { again.X, again.Y, again.Z });
        }

        [Fact]
        public void AVectorThatIsNotThreeNumbersIsRejected()
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Vector3f));
            ArgumentException error = Assert.Throws<ArgumentException>(() => converter.ConvertFromString("1 2 x"));
            Assert.Contains("1 2 x", error.Message);
        }

        [Fact]
        public async Task AnAngleOfAnySizeIsWrappedIntoOneTurn()
        {
            Rotate rotate = new Rotate();
            // 1e10 degrees is 27777777 turns and 280 degrees; a turn less at a time never gets there.
            Task set = Task.Run(() => rotate.Degrees = 1e10f);
            Assert.Same(set, await Task.WhenAny(set, Task.Delay(5000)));
            Assert.Equal(280, rotate.Degrees);
            set = Task.Run(() => rotate.Radians = -1e10f);
            Assert.Same(set, await Task.WhenAny(set, Task.Delay(5000)));
            Assert.InRange(rotate.Radians, 0, 2 * (float)Math.PI);
        }

        [Theory]
        // A hue of 1 wraps round to red.
        [InlineData(1f, 1f, 1f, 1f, 0f, 0f)]
        [InlineData(1 / 3f, 1f, 1f, 0f, 1f, 0f)]
        [InlineData(2 / 3f, 1f, 1f, 0f, 0f, 1f)]
        [InlineData(1 / 12f, 1f, 1f, 1f, 0.5f, 0f)]
        [InlineData(0.5f, 0.5f, 0.8f, 0.4f, 0.8f, 0.8f)]
        [InlineData(0.9f, 0f, 0.3f, 0.3f, 0.3f, 0.3f)]
        public void HueSaturationAndBrightnessGiveTheirColour(float hue, float saturation, float brightness,
            float red, float green, float blue)
        {
            Color4f color = Color4f.FromHSB(hue, saturation, brightness);
            Assert.Equal(red, color.Red, 4);
            Assert.Equal(green, color.Green, 4);
            Assert.Equal(blue, color.Blue, 4);
        }
    }
}
