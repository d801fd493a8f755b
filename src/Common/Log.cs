namespace IronCity.Common
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Application log, written through the trace listeners
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// LogError
        /// </summary>
        /// <param name="message"></param>
        public static void LogError(String message)
        {
            Trace.TraceError(message);
        }

        /// <summary>
        /// LogWarning
        /// </summary>
        /// <param name="message"></param>
        public static void LogWarning(String message)
        {
            Trace.TraceWarning(message);
        }

        /// <summary>
        /// LogInformation
        /// </summary>
        /// <param name="message"></param>
        public static void LogInformation(String message)
        {
            Trace.TraceInformation(message);
        }
    }
}
