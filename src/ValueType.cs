using System;


namespace FTouchSL
{
    /// <summary>
    /// Specifies identifiers of the different value types.
    /// </summary>
    public enum ValueType
    {
        /// <summary>
        /// None
        /// </summary>
        None,

        /// <summary>
        /// String
        /// </summary>
        String,

        /// <summary>
        /// Boolean
        /// </summary>
        Boolean,

        /// <summary>
        /// Delay
        /// </summary>
        Delay,

        /// <summary>
        /// Sound file
        /// </summary>
        Sound,

        /// <summary>
        /// Vibration pattern
        /// </summary>
        Vibration,

        /// <summary>
        /// Range
        /// </summary>
        Range,

        /// <summary>
        /// Size
        /// </summary>
        Size,

        /// <summary>
        /// Dimensions
        /// </summary>
        Dimensions,

        /// <summary>
        /// Color
        /// </summary>
        Color,

        /// <summary>
        /// Action
        /// </summary>
        Action,
        
        /// <summary>
        /// Key code
        /// </summary>
        KeyCode,

        /// <summary>
        /// Key modifiers
        /// </summary>
        KeyModifiers,

        /// <summary>
        /// Exceptions
        /// </summary>
        Exceptions,

        /// <summary>
        /// Application
        /// </summary>
        Application
    }
}
