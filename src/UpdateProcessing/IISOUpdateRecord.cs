namespace Intel.Overclocking.SDK.UpdateProcessing
{
    using System;
    using System.Collections.Generic;
    using IntelOverclockingSDK.Common;
    using IronCity.XtuApplication;
    /// <summary>
    /// ISO update record interface
    /// </summary>
    public interface IISOUpdateRecord1
    {
        /// <summary>
        /// AVX2Offset
        /// </summary>
        UInt32 AVX2Offset { get; set; }

        /// <summary>
        /// AVX512Offset
        /// </summary>
        UInt32 AVX512Offset { get; set; }

        /// <summary>
        /// BrandString
        /// </summary>
        String BrandString { get; set; }

        /// <summary>
        /// EfficientCoreRatioTarget
        /// </summary>
        UInt32 EfficientCoreRatioTarget { get; set; }

        /// <summary>
        /// EntryVersion
        /// </summary>
        UInt32 EntryVersion { get; set; }

        /// <summary>
        /// FusedIccMax
        /// </summary>
        UInt32 FusedIccMax { get; set; }

        /// <summary>
        /// FusedPL1Max
        /// </summary>
        UInt32 FusedPL1Max { get; set; }

        /// <summary>
        /// IsOptimizedProcessor
        /// </summary>
        Boolean IsOptimizedProcessor { get; set; }

        /// <summary>
        /// PerformanceCoreRatioTarget
        /// </summary>
        UInt32 PerformanceCoreRatioTarget { get; set; }

        /// <summary>
        /// ProcessorNumber
        /// </summary>
        String ProcessorNumber { get; set; }

        /// <summary>
        /// SkuType
        /// </summary>
        SKU_TYPE SkuType { get; set; }

        /// <summary>
        /// TargetPL1
        /// </summary>
        UInt32 TargetPL1 { get; set; }

        /// <summary>
        /// TargetPL2
        /// </summary>
        UInt32 TargetPL2 { get; set; }

        /// <summary>
        /// Timestamp
        /// </summary>
        DateTime Timestamp { get; set; }

        /// <summary>
        /// VoltageOffset
        /// </summary>
        UInt32 VoltageOffset { get; set; }
    }

    /// <summary>
    /// Version 3+ ISO update record interface
    /// </summary>
    public interface IISOUpdateRecord3 : IISOUpdateRecord1
    {
        /// <summary>
        /// ActivePCoreTargetSet
        /// </summary>
        List<UInt32> ActivePCoreTargetSet { get; set; }

        /// <summary>
        /// ETVBDisable
        /// </summary>
        bool ETVBDisable { get; set; }

        /// <summary>
        /// TVBEnabled
        /// </summary>
        bool TVBEnabled { get; set; }

        /// <summary>
        /// TvbTargetOffset1Set
        /// </summary>
        List<UInt32> TvbTargetOffset1Set { get; set; }

        /// <summary>
        /// TvbTargetOffset2Set
        /// </summary>
        List<UInt32> TvbTargetOffset2Set { get; set; }

        /// <summary>
        /// TvbTargetTemp1Set
        /// </summary>
        List<UInt32> TvbTargetTemp1Set { get; set; }

        /// <summary>
        /// TvbTargetTemp2Set
        /// </summary>
        List<UInt32> TvbTargetTemp2Set { get; set; }
    }

    /// <summary>
    /// Version 4+ ISO update record interface
    /// </summary>
    public interface IISOUpdateRecord4 : IISOUpdateRecord3
    {
        /// <summary>
        /// IsoType
        /// </summary>
        Constants.IsoType IsoType { get; set; }
    }
}
