namespace IronCity.Common
{
    using System;
    using System.IO;

    /// <summary>
    /// Folders of the application
    /// </summary>
    public static class FileSystemCommon
    {
        private static String xtuDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "IronCity");

        /// <summary>
        /// The application's data folder, which holds the local Update.xml; created when missing
        /// </summary>
        public static String XtuDataDirectory
        {
            get
            {
                Directory.CreateDirectory(xtuDataDirectory);
                return xtuDataDirectory;
            }
            set
            {
                xtuDataDirectory = value;
            }
        }
    }
}
