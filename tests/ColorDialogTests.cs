using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace FTouchSL.Tests
{
    public class ColorDialogTests
    {
        [Theory]
        [InlineData(0x64FF64, 120, 100)]
        [InlineData(0x969696, 0, 0)]
        [InlineData(0x3366CC, 220, 60)]
        [InlineData(0xFFFF64, 60, 100)]
        public void ColorSetsPreviewSpinnersAndHueArea(int rgb, int hue, int saturation)
        {
            Color color = Color.FromArgb(rgb >> 16, (rgb >> 8) & 0xFF, rgb & 0xFF);
            using (ColorDialog dialog = new ColorDialog(color))
            {
                Assert.Equal(rgb, dialog.Color.ToArgb() & 0xFFFFFF);
                Assert.Equal(color.R, (int)Helpers.Field<NumericUpDown>(dialog, "nudR").Value);
                Assert.Equal(color.G, (int)Helpers.Field<NumericUpDown>(dialog, "nudG").Value);
                Assert.Equal(color.B, (int)Helpers.Field<NumericUpDown>(dialog, "nudB").Value);
                ColorHue hueArea = Helpers.Field<ColorHue>(dialog, "colorHue1");
                Assert.Equal(hue, hueArea.Hue);
                Assert.Equal(saturation, hueArea.Saturation);
            }
        }

        [Fact]
        public void HslSpinnersGiveTheColor()
        {
            using (ColorDialog dialog = new ColorDialog(Color.Black))
            {
                Helpers.Field<NumericUpDown>(dialog, "nudH").Value = 240;
                Helpers.Field<NumericUpDown>(dialog, "nudS").Value = 100;
                Helpers.Field<NumericUpDown>(dialog, "nudL").Value = 25;
                Helpers.Call(dialog, "UpdateColorFromHSL");

                Assert.Equal(Color.FromArgb(0, 0, 128).ToArgb(), dialog.Color.ToArgb());
                Assert.Equal(128, (int)Helpers.Field<NumericUpDown>(dialog, "nudB").Value);
                Assert.Equal(0, (int)Helpers.Field<NumericUpDown>(dialog, "nudR").Value);
            }
        }

        [Fact]
        public void LightnessStripKeepsTheHueAndSaturationOfAnRgbColor()
        {
            using (ColorDialog dialog = new ColorDialog(Color.FromArgb(0x33, 0x66, 0xCC)))
            {
                // A tap on the 158-pixel strip at Y 116 picks lightness 100 - 100 * 111 / 148 = 25.
                Helpers.Call(Helpers.Field<ColorLightness>(dialog, "colorLightness1"), "OnMouseDown",
                    new MouseEventArgs(MouseButtons.Left, 1, 20, 116, 0));

                Assert.Equal(25, (int)Helpers.Field<NumericUpDown>(dialog, "nudL").Value);
                Assert.Equal(ImageUtils.ColorFromHSL(220, 0.6, 0.25).ToArgb(), dialog.Color.ToArgb());
            }
        }

        [Fact]
        public void HueAndLightnessControlsIgnoreTheirMarginsAndSmallSizes()
        {
            using (ColorLightness strip = new ColorLightness())
            {
                bool raised = false;
                strip.ValueChanged += delegate { raised = true; };
                Helpers.Call(strip, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 20, strip.Height - 2, 0));
                Assert.Equal(50, strip.Lightness);
                Assert.False(raised);

                strip.Size = new Size(10, 10);
            }
            using (ColorHue hue = new ColorHue())
            {
                hue.Size = new Size(8, 8);
                hue.Hue = 90;
            }
        }
    }
}
