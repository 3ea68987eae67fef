namespace FTouchSL
{
    /// <summary>
    /// Specifies identifiers of the different fill directions.
    /// </summary>
    public enum FillDirection
    {
        /// <summary>
        /// Fill the object horizontal
        /// </summary>
        Horizontal,
        
        /// <summary>
        /// Fill the object vertical
        /// </summary>
        Vertical
    }
}
