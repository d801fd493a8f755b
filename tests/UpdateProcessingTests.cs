/*
 * Exercises the UpdateProcessing singleton against manifests in the temporary data folder or built
 * in memory. It covers link handling of the local file, the package date, the typed records for
 * entry versions one to four, and how parsing rejects records, blocks and values.
 */
namespace UpdateLibrary.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using Intel.Overclocking.SDK.UpdateProcessing;
    using IntelOverclockingSDK.Common;
    using IronCity.XtuApplication;
    using Mono.Unix.Native;
    using Xunit;

    public class UpdateProcessingTests : TemporaryDataFolder
    {
        /// <summary>
        /// Wraps record elements in PlatformUpdateInfo blocks inside one UpgradePackage so
        /// ParseUpdateRecords runs without a file; platformUpdateInfoBlocks repeats the same block,
        /// so 2 gives two identical blocks.
        /// </summary>
        private static List<UpdateRecord> Parse(String records, Int32 platformUpdateInfoBlocks = 1)
        {
            XmlDocument xmlDoc = new XmlDocument();
            String block = "<PlatformUpdateInfo>" + records + "</PlatformUpdateInfo>";
            xmlDoc.LoadXml("<UpgradePackage Date=\"2026-11-30\">" + String.Concat(Enumerable.Repeat(block, platformUpdateInfoBlocks)) + "</UpgradePackage>");
            return UpdateProcessing.Instance.ParseUpdateRecords(xmlDoc);
        }

        [Fact]
        public void LocalUpdateFileExists_DeletesSymbolicAndHardLinks()
        {
            Assert.False(UpdateProcessing.Instance.LocalUpdateFileExists());
            File.Copy(SampleManifest, LocalUpdateFile);
            Assert.True(UpdateProcessing.Instance.LocalUpdateFileExists());

            String target = Path.Combine(DataFolder, "target.xml");
            // Moving the real file aside lets the symbolic link take its name while target stays
            // readable.
            File.Move(LocalUpdateFile, target);
            Syscall.symlink(target, LocalUpdateFile);
            // The symbolic link must be reported as absent and deleted from the folder.
            Assert.False(UpdateProcessing.Instance.LocalUpdateFileExists());
            Assert.False(File.Exists(LocalUpdateFile));

            // A hard link raises target's link count to two, so this name is expected to be
            // deleted too while target itself survives.
            Syscall.link(target, LocalUpdateFile);
            Assert.False(UpdateProcessing.Instance.LocalUpdateFileExists());
            Assert.False(File.Exists(LocalUpdateFile));
            Assert.True(File.Exists(target));
        }

        [Fact]
        public void GetUpdateTimestamp_ReadsPackageDate()
        {
            File.Copy(SampleManifest, LocalUpdateFile);
            Assert.Equal(new DateTime(2026, 11, 30), UpdateProcessing.Instance.GetUpdateTimestamp());
        }

        [Fact]
        public void LoadUpdateISOValues_ReadsEntryVersionsOneToFour()
        {
            File.Copy(SampleManifest, LocalUpdateFile);
            List<UpdateRecord> records = UpdateProcessing.Instance.LoadUpdateISOValues();

            // Versions one and two both map to ISOUpdateRecord1, while three and four each have
            // their own class.
            Assert.Equal(new[] { typeof(ISOUpdateRecord1), typeof(ISOUpdateRecord1), typeof(ISOUpdateRecord3), typeof(ISOUpdateRecord4) }, records.Select(r => r.GetType()));
            ISOUpdateRecord1 one = (ISOUpdateRecord1)records[0];
            Assert.Equal(new Object[] { 1u, "S-1100", SKU_TYPE.DESKTOP, 125u, 253u, 3u, true }, new Object[] { one.EntryVersion, one.ProcessorNumber, one.SkuType, one.TargetPL1, one.TargetPL2, one.AVX512Offset, one.IsOptimizedProcessor });
            ISOUpdateRecord1 two = (ISOUpdateRecord1)records[1];
            // The second record's AVX512Offset is expected to be TuningControlUndefinedValue, the
            // marker for a value that is not defined.
            Assert.Equal(new Object[] { 2u, new DateTime(2026, 11, 2), "Sample Mobile Processor", SKU_TYPE.MOBILE, 48u, 115u, Constants.TuningControlUndefinedValue }, new Object[] { two.EntryVersion, two.Timestamp, two.BrandString, two.SkuType, two.PerformanceCoreRatioTarget, two.TargetPL2, two.AVX512Offset });
            ISOUpdateRecord3 three = (ISOUpdateRecord3)records[2];
            Assert.Equal(new Object[] { 3u, false, true }, new Object[] { three.EntryVersion, three.ETVBDisable, three.TVBEnabled });
            Assert.Equal(new[] { new uint[] { 55, 54, 53 }, new uint[] { 70, 80 }, new uint[] { 1, 2 }, new uint[] { 90, 95 }, new uint[] { 3, 4 } }, new[] { three.ActivePCoreTargetSet, three.TvbTargetTemp1Set, three.TvbTargetOffset1Set, three.TvbTargetTemp2Set, three.TvbTargetOffset2Set }.Select(l => l.ToArray()));
            ISOUpdateRecord4 four = (ISOUpdateRecord4)records[3];
            Assert.Equal(new Object[] { 4u, SKU_TYPE.WORKSTATION, 300u, Constants.IsoType.None }, new Object[] { four.EntryVersion, four.SkuType, four.TargetPL2, four.IsoType });
        }

        [Fact]
        public void LoadUpdateISOValues_EmptyFileGivesNoRecords()
        {
            // An empty file is not loadable XML, yet the call is expected to return an empty list
            // rather than throw.
            File.WriteAllText(LocalUpdateFile, String.Empty);
            Assert.Empty(UpdateProcessing.Instance.LoadUpdateISOValues());
        }

        [Fact]
        public void ParseUpdateRecords_DiscardsRecordsWithoutKeyInfoAndSkipsUnknownVersions()
        {
            // Of the five elements, only the last is expected to survive: the first lacks l, the
            // second lacks m, the third has o set to 9, and the fourth has EntryVersion 7.
            List<UpdateRecord> records = Parse(
                "<R EntryVersion=\"1\" ProcessorNumber=\"A\" SkuType=\"MOBILE\" />" +
                "<R EntryVersion=\"2\" l=\"Brand\" o=\"1\" />" +
                "<R EntryVersion=\"3\" l=\"Brand\" m=\"B\" o=\"9\" />" +
                "<R EntryVersion=\"7\" l=\"Brand\" m=\"C\" o=\"1\" />" +
                "<R EntryVersion=\"2\" l=\"Brand\" m=\"D\" o=\"1\" />");

            Assert.Equal(new[] { "D" }, records.Cast<ISOUpdateRecord1>().Select(r => r.ProcessorNumber));
        }

        [Fact]
        public void ParseUpdateRecords_TwoPlatformUpdateInfoBlocksGiveNoRecords()
        {
            // Two PlatformUpdateInfo blocks give no records at all, even though each block alone
            // holds a valid record.
            Assert.Empty(Parse("<R EntryVersion=\"2\" l=\"Brand\" m=\"A\" o=\"1\" />", 2));
        }

        [Fact]
        public void ParseUpdateRecords_UnreadableValuesAreUndefinedAndOneBadElementEmptiesList()
        {
            // Values that are not an unsigned 32-bit number are expected to become
            // TuningControlUndefinedValue; such values include the constant's own name, -5, abc,
            // an empty string and 4294967296, one past UInt32.MaxValue. Only h=7 parses.
            ISOUpdateRecord3 record = (ISOUpdateRecord3)Parse("<R EntryVersion=\"3\" l=\"Brand\" m=\"A\" o=\"1\" c=\"TuningControlUndefinedValue\" d=\"-5\" e=\"abc\" f=\"\" g=\"4294967296\" h=\"7\" r=\"10,x,30\" s=\"\" />").Single();

            Assert.Equal(new[] { Constants.TuningControlUndefinedValue, Constants.TuningControlUndefinedValue, Constants.TuningControlUndefinedValue, Constants.TuningControlUndefinedValue, Constants.TuningControlUndefinedValue, 7u }, new[] { record.PerformanceCoreRatioTarget, record.EfficientCoreRatioTarget, record.FusedPL1Max, record.TargetPL1, record.TargetPL2, record.FusedIccMax });
            // The single unreadable entry x empties the whole list rather than dropping only that
            // entry.
            Assert.Empty(record.ActivePCoreTargetSet);
            Assert.Empty(record.TvbTargetTemp1Set);
        }
    }
}
