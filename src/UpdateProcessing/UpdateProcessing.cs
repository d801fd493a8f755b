namespace Intel.Overclocking.SDK.UpdateProcessing
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using IntelOverclockingSDK.Common;
    using IronCity.Common;
    using IronCity.XtuApplication;
    using Constants = IntelOverclockingSDK.Common.Constants;

    /// <summary>
    /// The record format for ISO update records
    /// </summary>
    public class ISOUpdateRecord1 : UpdateRecord, IISOUpdateRecord1
    {
        /// <inheritdoc />
        public ISOUpdateRecord1()
        {
            // Tuning values start as TuningControlUndefinedValue so a field missing from the
            // manifest stays distinguishable from a real zero.
            EntryVersion = 0x0;
            Timestamp = DateTime.MinValue;
            BrandString = string.Empty;
            ProcessorNumber = string.Empty;
            PerformanceCoreRatioTarget = Constants.TuningControlUndefinedValue;
            EfficientCoreRatioTarget = Constants.TuningControlUndefinedValue;
            FusedPL1Max = Constants.TuningControlUndefinedValue;
            TargetPL1 = Constants.TuningControlUndefinedValue; 
            TargetPL2 = Constants.TuningControlUndefinedValue; 
            FusedIccMax = Constants.TuningControlUndefinedValue; 
            VoltageOffset = Constants.TuningControlUndefinedValue;
            // The AVX offsets start at zero rather than undefined, but the parsers overwrite them
            // with the undefined value when the attribute is absent.
            AVX2Offset = 0x0;
            AVX512Offset = 0x0;
            IsOptimizedProcessor = false;
            SkuType = SKU_TYPE.DESKTOP; 
        }

        /// <inheritdoc />
        public uint EntryVersion
        {
            get;
            set;
        }

        /// <inheritdoc />
        public DateTime Timestamp
        {
            get;
            set;
        }

        /// <inheritdoc />
        public string BrandString
        {
            get;
            set;
        }

        /// <inheritdoc />
        public string ProcessorNumber
        {
            get;
            set;
        }

        /// <inheritdoc />
        public uint PerformanceCoreRatioTarget
        {
            get;
            set;
        }

        /// <inheritdoc />
        public uint EfficientCoreRatioTarget
        {
            get;
            set;
        }

        /// <inheritdoc />
        public uint FusedPL1Max
        {
            get;
            set;
        }

        /// <inheritdoc />
        public uint TargetPL1
        {
            get;
            set;
        }

        /// <inheritdoc />
        public uint TargetPL2
        {
            get;
            set;
        }

        /// <inheritdoc />
        public uint FusedIccMax
        {
            get;
            set;
        }

        /// <inheritdoc />
        public uint VoltageOffset
        {
            get;
            set;
        }

        /// <inheritdoc />
        public uint AVX2Offset
        {
            get;
            set;
        }

        /// <inheritdoc />
        public uint AVX512Offset
        {
            get;
            set;
        }

        /// <inheritdoc />
        public bool IsOptimizedProcessor
        {
            get;
            set;
        }

        /// <inheritdoc />
        public SKU_TYPE SkuType
        {
            get;
            set;
        }
    }

    /// <summary>
    /// The record format for ISO update records supporting XTU3
    /// </summary>
    public class ISOUpdateRecord3 : ISOUpdateRecord1, IISOUpdateRecord3
    {
        /// <inheritdoc />
        public ISOUpdateRecord3()
        {
            // These defaults apply only until UpdateRecordValuesVersion3 runs, which replaces
            // every one with the parsed or fallback result.
            ETVBDisable = true;
            TVBEnabled = false;
            ActivePCoreTargetSet = new List<uint>();
            TvbTargetOffset1Set = new List<uint>();
            TvbTargetOffset2Set = new List<uint>();
            TvbTargetTemp1Set = new List<uint>();
            TvbTargetTemp2Set = new List<uint>();
        }

        /// <inheritdoc />
        public bool ETVBDisable
        {
            get;
            set;
        }

        /// <inheritdoc />
        public bool TVBEnabled
        {
            get;
            set;
        }

        /// <inheritdoc />
        public List<uint> ActivePCoreTargetSet
        {
            get;
            set;
        }

        /// <inheritdoc />
        public List<uint> TvbTargetTemp1Set
        {
            get;
            set;
        }

        /// <inheritdoc />
        public List<uint> TvbTargetOffset1Set
        {
            get;
            set;
        }

        /// <inheritdoc />
        public List<uint> TvbTargetTemp2Set
        {
            get;
            set;
        }

        /// <inheritdoc />
        public List<uint> TvbTargetOffset2Set
        {
            get;
            set;
        }
    }

    /// <summary>
    /// The record format for ISO update records supporting XTU3
    /// </summary>
    public class ISOUpdateRecord4 : ISOUpdateRecord3, IISOUpdateRecord4
    {
        /// <inheritdoc />
        public ISOUpdateRecord4()
        {
            IsoType = Constants.IsoType.None;
        }

        /// <inheritdoc />
        public Constants.IsoType IsoType
        {
            get;
            set;
        }
    }
    /// <summary>
    /// 
    /// </summary>
    public sealed class UpdateProcessing : IUpdateProcessing
    {
        private String updateFilename = "Update.xml";
        #region Singleton related...

        /// <summary>
        /// </summary>
        private static object instanceLock = new object();

        /// <summary>
        /// </summary>
        private static IUpdateProcessing instance;

        /// <summary>
        /// Singleton instances of IUpdateProcessing.
        /// </summary>        
        public static IUpdateProcessing Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new UpdateProcessing();
                        instance.Initialize();
                    }

                    return instance;
                }
            }
        }
        #endregion Singleton related...
        /// <summary>
        /// </summary>
        public UpdateProcessing()
        {
        }

        #region IUpdateProcessing Interface Methods

        /// <inheritdoc />
        public bool Initialize()
        {
            //No initialization needed at this time
            return true;
        }


        /// <inheritdoc />
        public Boolean LocalUpdateFileExists()
        {
            
            string localUpdateFile = Path.Combine(FileSystemCommon.XtuDataDirectory, updateFilename);
            // FileCheck deletes the file if it is a symbolic or hard link, so this check can
            // remove the file it reports on.
            return FileCheck(localUpdateFile);

        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="attributeValue"></param>
        /// <returns></returns>
        private UInt32 ParseValue(XAttribute attributeValue)
        {
            uint returnValue = 0;

            if (attributeValue == null)
            {
                return Constants.TuningControlUndefinedValue;
            }
            else
            {
                String value = attributeValue.Value;

                if (!string.IsNullOrEmpty(value))
                {
                    // The literal text "TuningControlUndefinedValue" is accepted as an explicit
                    // way to mark a value as undefined.
                    if (value.Equals("TuningControlUndefinedValue", StringComparison.OrdinalIgnoreCase))
                    {
                        return Constants.TuningControlUndefinedValue;
                    }
                    else
                    {
                        // Negative numbers, decimals and values above UInt32.MaxValue all fail
                        // TryParse and become undefined rather than zero.
                        var parsed = UInt32.TryParse(value, out returnValue);
                        if (!parsed)
                        {
                            return Constants.TuningControlUndefinedValue;
                        }

                        return returnValue;
                    }

                }
                return Constants.TuningControlUndefinedValue;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="attributeValue"></param>
        /// <returns></returns>
        private DateTime ParseDate(XAttribute attributeValue)
        {
            if (attributeValue == null)
            {
                // A missing or unreadable record date falls back to the current time, so such
                // records look freshly issued.
                return DateTime.Now;
            }
            else
            {
                String value = attributeValue.Value;
                DateTime dtRecordParsed;

                // Parsed with the invariant culture, like the package date.
                var parsed = DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtRecordParsed);
                if (!parsed)
                {
                    return DateTime.Now;
                }

                return dtRecordParsed;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="attributeValue"></param>
        /// <returns></returns>
        private bool ParseBool(XAttribute attributeValue)
        {
            if (attributeValue == null)
            {
                return false;
            }
            else
            {
                String value = attributeValue.Value;
                bool parsedResult;

                bool parsed = bool.TryParse(value, out parsedResult);
                // Only a literal "true" (any case) gives true; anything unparsable counts as
                // false.
                return parsed && parsedResult;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="attributeValue"></param>
        /// <returns></returns>
        private List<UInt32> ParseUintList(XAttribute attributeValue)
        {
            List<UInt32> values = new List<uint>();
           if (attributeValue != null)
            {
                string[] segments = attributeValue.Value.Split(',');
                foreach (string s in segments)
                {
                    UInt32 temp;
                    if (UInt32.TryParse(s, out temp))
                    {
                        values.Add(temp);
                    }
                    else
                    {
                        // One bad element discards the whole list: "10,x,30" yields an empty list,
                        // not [10, 30]; an empty attribute also fails and yields empty.
                        return new List<uint>();
                    }
                }
            }
            return values;
         }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="attributeValue"></param>
        /// <returns></returns>
        private String ParseString(XAttribute attributeValue)
        {
            if (attributeValue != null)
            {
                return attributeValue.Value;
            }
            else
                return string.Empty;
        }
        
        /// <summary>
        /// 
        /// </summary>
        /// <param name="fullFilePath"></param>
        /// <returns></returns>
        private Boolean FileCheck(string fullFilePath)
        {
            try
            {
                SecurityCheck sc = new SecurityCheck();
                sc.RemoveFileIfSymOrHardLink(fullFilePath);

                if (File.Exists(fullFilePath))
                    return true;
            }
            catch (Exception exAnyFile)
            {
                Log.LogError("Local Update.xml file check error: " + exAnyFile.ToString());
            }
            return false;

        }
        /// <inheritdoc />
        public DateTime GetUpdateTimestamp()
        {

            DateTime platformDate = new DateTime();

            string localUpdateFile = Path.Combine(FileSystemCommon.XtuDataDirectory, updateFilename);
            FileCheck(localUpdateFile);
            try
            { 
                if (File.Exists(localUpdateFile))
                {
                    Log.LogInformation("UpdateStorageManager: local update.xml file located.");
                    try
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.PreserveWhitespace = true;
                        xmlDoc.Load(localUpdateFile);


                        using (XmlNodeReader nodeReader = new XmlNodeReader(xmlDoc))
                        {
                            nodeReader.MoveToContent();
                            XDocument xdoc = XDocument.Load(nodeReader);

                            var xelem = xdoc.XPathSelectElements("/UpgradePackage");
                            var el = xelem.First();
                            // Same date read as the storage manager's local check; failures leave
                            // the DateTime default.
                            platformDate = DateTime.Parse(el.Attribute("Date").Value, CultureInfo.InvariantCulture);

                        }
                    }
                    catch(Exception exParse)
                    {
                        Log.LogError("UpdateStorageManager: Exception occurred parsing manifest: " + exParse.ToString());
                    }
                }
            }
            catch(Exception exAnyFile)
            {
                Log.LogError("Exception occurred: " + exAnyFile.ToString());
            }
            return platformDate;
        }


        /// <inheritdoc />
        public List<UpdateRecord> LoadUpdateISOValues()
        {
            List<UpdateRecord> tempUpdateRecords = new List<UpdateRecord>();

            string localUpdateFile = Path.Combine(FileSystemCommon.XtuDataDirectory, updateFilename);
            FileCheck(localUpdateFile);

            try
            { 
                if (File.Exists(localUpdateFile))
                {
                    Log.LogInformation("UpdateStorageManager: local update.xml file located.");
                    // A zero-length file returns no records without attempting to parse it.
                    if (new System.IO.FileInfo(localUpdateFile).Length == 0)
                    {
                        return tempUpdateRecords;
                    }
                    try
                    {
                        // Load local file
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.PreserveWhitespace = true;
                        xmlDoc.Load(localUpdateFile);

                        tempUpdateRecords = ParseUpdateRecords(xmlDoc);
                    }
                    catch(Exception exLocal)
                    {
                        Log.LogError("UpdateStorageManager: Exception in LoadLocalUpdateXML : " + exLocal.ToString());
                    }
                }
            }
            catch(Exception exLocalFromManifest)
            {
                Log.LogError("UpdateStorageManager: Exception in LoadLocalUpdateXML : " + exLocalFromManifest.ToString());
            }
            return tempUpdateRecords;
        }

        /// <inheritdoc />
        public List<UpdateRecord> ParseUpdateRecords(XmlDocument xmlDoc)
        {
            List<UpdateRecord> updateISORecords = new List<UpdateRecord>();

                using (XmlNodeReader nodeReader = new XmlNodeReader(xmlDoc))
                {
                    nodeReader.MoveToContent();
                    XDocument xdoc = XDocument.Load(nodeReader);
                    var xelem = xdoc.XPathSelectElements("/UpgradePackage/PlatformUpdateInfo");

                    // We should see one matching section in the XTU manifest
                    // Since the upgrade manifest includes all platform's PlatformUpdateInfo we need to iterate
                    // through the blocks contained in PlatformUpdateInfo
                    if (1 != xelem.Count())
                    {
                        Log.LogInformation("UpdateProcessing: Incorrect number of PlatformUpdateInfo blocks in the update.xml. Aborting update");
                        return updateISORecords;
                    }

                    var el = xelem.First();
                // This catch covers the whole loop, so one record that throws drops it and every
                // record after it, keeping those already added.
                try
                {                   
                    // Enumerate the platform blocks contained in the PlatformUpdateInfo block
                    foreach (var platformBlock in el.Elements())
                    {
                            // Record matches our platform or XTU manifest version
                            if (platformBlock.Attribute("EntryVersion") != null)
                            {
                                // A non-numeric EntryVersion leaves 0, which the default case
                                // logs and skips.
                                int entryVersion;
                                int.TryParse(platformBlock.Attribute("EntryVersion").Value, out entryVersion);
                                bool hasKeyInfo = false;

                                switch (entryVersion)
                                {
                                    case 1:
                                        ISOUpdateRecord1 updateRecordOne = new ISOUpdateRecord1();
                                        updateRecordOne.EntryVersion = (uint)entryVersion;
                                        updateRecordOne.Timestamp = ParseDate(platformBlock.Attribute("Date"));

                                        updateRecordOne.PerformanceCoreRatioTarget = ParseValue(platformBlock.Attribute("PerformanceCoreRatioTarget"));
                                        updateRecordOne.EfficientCoreRatioTarget = ParseValue(platformBlock.Attribute("EfficientCoreRatioTarget"));
                                        updateRecordOne.FusedPL1Max = ParseValue(platformBlock.Attribute("FusedPL1Max"));
                                        updateRecordOne.TargetPL1 = ParseValue(platformBlock.Attribute("TargetPL1"));
                                        updateRecordOne.TargetPL2 = ParseValue(platformBlock.Attribute("TargetPL2"));
                                        updateRecordOne.FusedIccMax = ParseValue(platformBlock.Attribute("FusedIccMax"));
                                        updateRecordOne.VoltageOffset = ParseValue(platformBlock.Attribute("VoltageOffset"));
                                        updateRecordOne.AVX2Offset = ParseValue(platformBlock.Attribute("AVX2Offset"));
                                        updateRecordOne.AVX512Offset = ParseValue(platformBlock.Attribute("AVX512Offset"));

                                        updateRecordOne.BrandString = ParseString(platformBlock.Attribute("BrandString"));
                                        updateRecordOne.ProcessorNumber = ParseString(platformBlock.Attribute("ProcessorNumber"));

                                        if (platformBlock.Attribute("IsOptimizedProcessor") != null)
                                        {
                                            bool isOptimizedValue;
                                            bool parseSuccessForIsOptimized = bool.TryParse(platformBlock.Attribute("IsOptimizedProcessor").Value, out isOptimizedValue);
                                            if (!parseSuccessForIsOptimized)
                                            {
                                                updateRecordOne.IsOptimizedProcessor = false;
                                            }
                                            else
                                            {
                                                updateRecordOne.IsOptimizedProcessor = isOptimizedValue;
                                            }
                                        }
                                        
                                        bool isValidSkuType = false;
                                        if (platformBlock.Attribute("SkuType") != null)
                                        {
                                            String skuTypeString = ParseString(platformBlock.Attribute("SkuType"));
                                            // Matching is by substring, checked in order DESKTOP,
                                            // MOBILE, WORKSTATION, so a value containing more than
                                            // one name takes the first match.
                                            if (skuTypeString.IndexOf("DESKTOP", StringComparison.OrdinalIgnoreCase) >= 0)
                                            {
                                                updateRecordOne.SkuType = SKU_TYPE.DESKTOP;
                                                isValidSkuType = true;
                                            }
                                            else if (skuTypeString.IndexOf("MOBILE", StringComparison.OrdinalIgnoreCase) >= 0)
                                            {
                                                updateRecordOne.SkuType = SKU_TYPE.MOBILE;
                                                isValidSkuType = true;
                                            }
                                            else if (skuTypeString.IndexOf("WORKSTATION", StringComparison.OrdinalIgnoreCase) >= 0)
                                            {
                                                updateRecordOne.SkuType = SKU_TYPE.WORKSTATION;
                                                isValidSkuType = true;
                                            }
                                        }
                                                                            
                                        // A record is kept only with a brand string, a processor
                                        // number and a recognised SKU type; without them it is
                                        // logged and skipped.
                                        hasKeyInfo = (!string.IsNullOrEmpty(updateRecordOne.BrandString) &&
                                           !string.IsNullOrEmpty(updateRecordOne.ProcessorNumber)) &&
                                           isValidSkuType;
                                        if (hasKeyInfo && updateRecordOne != null)
                                        {
                                            updateISORecords.Add(updateRecordOne);
                                        }
                                        else
                                        {
                                            Log.LogError("LoadUpdateISOValues: Record is missing key information. Discarding update record.");
                                        }

                                        break;
                                    // Version 2 reuses the version 1 record type but reads the
                                    // short single-letter attribute names.
                                    case 2:

                                        updateRecordOne = new ISOUpdateRecord1();

                                        hasKeyInfo = UpdateRecordValuesVersion2(platformBlock, entryVersion, updateRecordOne);

                                        if (hasKeyInfo == true && updateRecordOne != null)
                                        {
                                            updateISORecords.Add(updateRecordOne);
                                        }
                                        else
                                        {
                                            Log.LogError("LoadUpdateISOValues: Record is missing key information. Discarding update record.");
                                        }

                                        break;

                                    case 3:
                                        ISOUpdateRecord3 updateRecordThree = new ISOUpdateRecord3();

                                        hasKeyInfo = UpdateRecordValuesVersion2(platformBlock, entryVersion, updateRecordThree);
                                        // The &= keeps a false from the version 2 key check; the
                                        // version 3 step itself always returns true.
                                        hasKeyInfo &= UpdateRecordValuesVersion3(platformBlock, updateRecordThree);
                                        if (hasKeyInfo == true && updateRecordThree != null)
                                        {
                                            updateISORecords.Add(updateRecordThree);
                                        }
                                        else
                                        {
                                            Log.LogError("LoadUpdateISOValues: Record is missing key information. Discarding update record.");
                                        }

                                        break;

                                    case 4:
                                        ISOUpdateRecord4 updateRecordFour = new ISOUpdateRecord4();

                                        hasKeyInfo = UpdateRecordValuesVersion2(platformBlock, entryVersion, updateRecordFour);
                                        hasKeyInfo &= UpdateRecordValuesVersion3(platformBlock, updateRecordFour);
                                        hasKeyInfo &= UpdateRecordValuesVersion4(platformBlock, updateRecordFour);
                                        if (hasKeyInfo == true && updateRecordFour != null)
                                        {
                                            updateISORecords.Add(updateRecordFour);
                                        }
                                        else
                                        {
                                            Log.LogError("LoadUpdateISOValues: Record is missing key information. Discarding update record.");
                                        }

                                        break;

                                    default:
                                        // Unknown versions are logged and skipped, so newer record
                                        // types do not stop older ones being read.
                                        Log.LogWarning($"UpdateProcessing: Encountered unknown ISO record type: {entryVersion}");

                                        break;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Log.LogError("UpdateStorageManager: cannot parse local update.xml file: " + e.ToString());
                    }
            }
            
            return updateISORecords;
        }

        /// <summary>
        /// Retrieves the Update.xml entry version 4
        /// </summary>
        /// <param name="platformBlock">Xml element to be updated.</param>
        /// <param name="updateRecord">Updated ISO record</param>
        /// <returns>True on success. False on failure.</returns>
        private bool UpdateRecordValuesVersion4(XElement platformBlock, ISOUpdateRecord4 updateRecord)
        {
            // A missing attribute gives an empty string, which fails like any unknown name and
            // discards the record.
            Constants.IsoType isoType;
            bool parsed = Enum.TryParse(ParseString(platformBlock.Attribute("w")), out isoType);
            updateRecord.IsoType = isoType;

            return parsed;
        }

        /// <summary>
        /// Retrieves the Update.xml entry version 3
        /// </summary>
        /// <param name="platformBlock">Xml element to be updated.</param>
        /// <param name="updateRecord">Updated ISO record</param>
        /// <returns>True on success. False on failure.</returns>
        private bool UpdateRecordValuesVersion3(XElement platformBlock, IISOUpdateRecord3 updateRecord)
        {
            updateRecord.ETVBDisable = ParseBool(platformBlock.Attribute("p"));
            updateRecord.TVBEnabled = ParseBool(platformBlock.Attribute("q"));
            updateRecord.ActivePCoreTargetSet = ParseUintList(platformBlock.Attribute("r"));
            updateRecord.TvbTargetTemp1Set = ParseUintList(platformBlock.Attribute("s"));
            updateRecord.TvbTargetOffset1Set = ParseUintList(platformBlock.Attribute("t"));
            updateRecord.TvbTargetTemp2Set = ParseUintList(platformBlock.Attribute("u"));
            updateRecord.TvbTargetOffset2Set = ParseUintList(platformBlock.Attribute("v"));

            return true;
        }

        /// <summary>
        /// Retrieves the Update.xml entry version 2
        /// </summary>
        /// <param name="platformBlock">Xml element to be updated.</param>
        /// <param name="EntryVersion">Entry version of ISO record.</param>
        /// <param name="updateRecord">Updated ISO record</param>
        /// <returns>True on success. False on failure.</returns>
        private bool UpdateRecordValuesVersion2(XElement platformBlock, int EntryVersion, IISOUpdateRecord1 updateRecord)
        {
            updateRecord.EntryVersion = (uint)EntryVersion;
            updateRecord.Timestamp = ParseDate(platformBlock.Attribute("b"));
            updateRecord.PerformanceCoreRatioTarget = ParseValue(platformBlock.Attribute("c"));
            updateRecord.EfficientCoreRatioTarget = ParseValue(platformBlock.Attribute("d"));
            updateRecord.FusedPL1Max = ParseValue(platformBlock.Attribute("e"));
            updateRecord.TargetPL1 = ParseValue(platformBlock.Attribute("f"));
            updateRecord.TargetPL2 = ParseValue(platformBlock.Attribute("g"));
            updateRecord.FusedIccMax = ParseValue(platformBlock.Attribute("h"));
            updateRecord.VoltageOffset = ParseValue(platformBlock.Attribute("i"));
            updateRecord.AVX2Offset = ParseValue(platformBlock.Attribute("j"));
            updateRecord.AVX512Offset = ParseValue(platformBlock.Attribute("k"));
            updateRecord.BrandString = ParseString(platformBlock.Attribute("l"));
            updateRecord.ProcessorNumber = ParseString(platformBlock.Attribute("m"));
            updateRecord.IsOptimizedProcessor = ParseBool(platformBlock.Attribute("n"));

            bool isValidSkuType = false;
            if (platformBlock.Attribute("o") != null)
            {
                String skuTypeString = ParseString(platformBlock.Attribute("o"));
                // Digits are matched as substrings in order 1, 2, 3, so a value such as "12" is
                // read as DESKTOP.
                if (skuTypeString.IndexOf("1", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    updateRecord.SkuType = SKU_TYPE.DESKTOP;
                    isValidSkuType = true;
                }
                else if (skuTypeString.IndexOf("2", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    updateRecord.SkuType = SKU_TYPE.MOBILE;
                    isValidSkuType = true;
                }
                else if (skuTypeString.IndexOf("3", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    updateRecord.SkuType = SKU_TYPE.WORKSTATION;
                    isValidSkuType = true;
                }
            }
                                        
            // The same key information rule as version 1 records: brand string, processor number
            // and a recognised SKU type.
            bool hasKeyInfo = (!string.IsNullOrEmpty(updateRecord.BrandString) &&
                !string.IsNullOrEmpty(updateRecord.ProcessorNumber)) && 
                isValidSkuType;

            return hasKeyInfo;
        }
    }
    #endregion IUpdateProcessing implementation
}
