/*
 * A colour as ImageUtils.RGBToHSL gives it: the hue in degrees and the saturation from 0 to 1.
 */
namespace FTouchSL
{
    /// <summary>
    /// Hue and saturation of a colour.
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
    }
}
