namespace Intel.Overclocking.SDK.UpdateProcessing
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// Reads the local update manifest
    /// </summary>
    public interface IUpdateProcessing
    {
        /// <summary>
        /// Initialize
        /// </summary>
        /// <returns>True on success.</returns>
        bool Initialize();

        /// <summary>
        /// Tells whether a usable local Update.xml exists; a link in its place is deleted first
        /// </summary>
        /// <returns>True when the file exists.</returns>
        Boolean LocalUpdateFileExists();

        /// <summary>
        /// Date of the local manifest's UpgradePackage
        /// </summary>
        /// <returns>The date, or the DateTime default when it cannot be read.</returns>
        DateTime GetUpdateTimestamp();

        /// <summary>
        /// Loads the ISO update records of the local Update.xml
        /// </summary>
        /// <returns>The records.</returns>
        List<UpdateRecord> LoadUpdateISOValues();

        /// <summary>
        /// Parses the ISO update records of a manifest
        /// </summary>
        /// <param name="xmlDoc">Manifest document.</param>
        /// <returns>The records.</returns>
        List<UpdateRecord> ParseUpdateRecords(XmlDocument xmlDoc);
    }
}
