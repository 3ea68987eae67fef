namespace FTouchSL
{
    /// <summary>
    /// Specifies identifiers of the different action types
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// None
        /// </summary>
        None,

        /// <summary>
        /// Launch an application
        /// </summary>
        LaunchApplication,

        /// <summary>
        /// Send one or more keys to another application
        /// </summary>
        SendKey,

        /// <summary>
        /// Execute the action of a plugin
        /// </summary>
        ExecutePlugin
    }
}
