/*
 * Gives each test a fresh temporary data folder by overriding the static
 * FileSystemCommon.XtuDataDirectory, and deletes the folder on Dispose. That setting is
 * process-wide, so parallel runs are disabled to stop tests from swapping it under one another.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace UpdateLibrary.Tests
{
    using System;
    using System.IO;
    using IronCity.Common;

    /// <summary>
    /// Points the application's data folder at a new temporary folder for each test
    /// </summary>
    public abstract class TemporaryDataFolder : IDisposable
    {
        protected readonly String DataFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        /// <summary>
        /// The sample Update.xml is read from the folder the test binaries run from.
        /// </summary>
        protected readonly String SampleManifest = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update.xml");

        protected TemporaryDataFolder()
        {
            FileSystemCommon.XtuDataDirectory = DataFolder;
            Directory.CreateDirectory(DataFolder);
        }

        protected String LocalUpdateFile
        {
            get { return Path.Combine(DataFolder, "Update.xml"); }
        }

        public void Dispose()
        {
            Directory.Delete(DataFolder, true);
        }
    }
}
