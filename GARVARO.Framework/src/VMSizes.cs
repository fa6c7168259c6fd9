namespace GARVARO.Framework
{
    /// <summary>
    /// Azure virtual machine sizes
    /// </summary>
    public enum VMSizes
    {
        /// <summary>
        /// Each name is used as a package file suffix and as the VM size string.
        /// </summary>
        ExtraSmall,
        Small,
        Medium,
        Large,
        ExtraLarge
    }
}
