namespace IntelOverclockingSDK.Common
{
    using System;

    /// <summary>
    /// Constants shared by the tuning code
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Marks a tuning value that is not defined
        /// </summary>
        public const UInt32 TuningControlUndefinedValue = UInt32.MaxValue;

        /// <summary>
        /// IsoType
        /// </summary>
        public enum IsoType
        {
            /// <summary>
            /// None
            /// </summary>
            None
        }
    }
}
