/*
 * Gives each alert choice a fixed integer value.
 */
namespace FTouchSL
{
    public enum NotificationType
    {
        /// <summary>
        /// Zero, so an unset value means no alert.
        /// </summary>
        None = 0,
        Sound = 1,
        Visual = 2
    }
}
