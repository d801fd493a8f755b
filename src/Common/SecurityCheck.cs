namespace IronCity.Common
{
    using System;
    using Mono.Unix;

    /// <summary>
    /// File system security checks
    /// </summary>
    public class SecurityCheck
    {
        /// <summary>
        /// Deletes the file when it is a symbolic link or has more than one hard link; a plain
        /// file or a missing path is left alone.
        /// </summary>
        /// <param name="path"></param>
        public void RemoveFileIfSymOrHardLink(String path)
        {
            UnixFileSystemInfo entry = UnixFileSystemInfo.GetFileSystemEntry(path);
            if (entry.Exists && (entry.IsSymbolicLink || entry.LinkCount > 1))
            {
                entry.Delete();
            }
        }
    }
}
