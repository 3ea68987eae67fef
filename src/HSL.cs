/*
 * A colour as ImageUtils.RGBToHSL gives it: the hue in degrees, the saturation and the lightness
 * from 0 to 1.
 */
namespace FTouchSL
{
    /// <summary>
    /// Hue, saturation and lightness of a colour.
    /// </summary>
    public class HSL
    {
        /// <summary>
        /// Hue in degrees, from 0 to 360.
        /// </summary>
        public double H;

        /// <summary>
        /// Saturation from 0 to 1.
        /// </summary>
        public double S;

        /// <summary>
        /// Lightness from 0 to 1.
        /// </summary>
        public double L;
    }
}
