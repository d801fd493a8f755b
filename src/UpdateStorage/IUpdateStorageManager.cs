namespace Intel.Overclocking.SDK.UpdateStorage
{
    using System;

    /// <summary>
    /// Keeps the local update manifest up to date
    /// </summary>
    public interface IUpdateStorageManager
    {
        /// <summary>
        /// Initialize
        /// </summary>
        /// <returns>True on success.</returns>
        bool Initialize();

        /// <summary>
        /// Days since the last update check, read from the local Update.xml write time
        /// </summary>
        /// <returns>The days, or 9999 without a local file.</returns>
        int DaysSinceLastUpdateCheck();

        /// <summary>
        /// Downloads the latest manifest and saves it when newer than the local one
        /// </summary>
        /// <returns>Always true.</returns>
        Boolean DownloadLatestUpdateFile();
    }
}
