namespace IronCity.XtuApplication
{
    /// <summary>
    /// Processor SKU type
    /// </summary>
    public enum SKU_TYPE
    {
        /// <summary>
        /// DESKTOP
        /// </summary>
        DESKTOP,

        /// <summary>
        /// MOBILE
        /// </summary>
        MOBILE,

        /// <summary>
        /// WORKSTATION
        /// </summary>
        WORKSTATION
    }
}
