/*
 * Runs the update flow once from the console. An optional first argument is stored as the update
 * URL in the current user's registry. The storage manager then reports the check age and downloads
 * the manifest. The processing singleton reads the local copy back and prints each ISO record. The
 * download comes before the reads so they see any file it saved.
 */
namespace UpdateExample
{
    using System;
    using System.Diagnostics;
    using Intel.Overclocking.SDK.UpdateProcessing;
    using Intel.Overclocking.SDK.UpdateStorage;
    using Microsoft.Win32;

    /// <summary>
    /// Runs the update jobs as a caller of the library does
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Main
        /// </summary>
        /// <param name="args">Optional URL of the manifest to download.</param>
        public static void Main(String[] args)
        {
            // Sends Trace output, including everything Log writes, to the console.
            Trace.Listeners.Add(new ConsoleTraceListener());
            if (args.Length > 0)
            {
                using (RegistryKey applicationKey = Registry.CurrentUser.CreateSubKey("Software\\Intel\\XTU"))
                {
                    applicationKey.SetValue("SoftwareUpdateUrl", args[0]);
                }
            }

            Console.WriteLine("Days since last update check: " + UpdateStorageManager.Instance.DaysSinceLastUpdateCheck());
            UpdateStorageManager.Instance.DownloadLatestUpdateFile();

            Console.WriteLine("Local update file exists: " + UpdateProcessing.Instance.LocalUpdateFileExists());
            Console.WriteLine("Update timestamp: " + UpdateProcessing.Instance.GetUpdateTimestamp());
            foreach (UpdateRecord record in UpdateProcessing.Instance.LoadUpdateISOValues())
            {
                // The cast throws InvalidCastException for any record that does not implement
                // IISOUpdateRecord1.
                IISOUpdateRecord1 isoRecord = (IISOUpdateRecord1)record;
                Console.WriteLine("{0} EntryVersion {1}: {2}, {3}, {4}, TargetPL1 {5}, TargetPL2 {6}", record.GetType().Name, isoRecord.EntryVersion, isoRecord.BrandString, isoRecord.ProcessorNumber, isoRecord.SkuType, isoRecord.TargetPL1, isoRecord.TargetPL2);
            }
        }
    }
}
