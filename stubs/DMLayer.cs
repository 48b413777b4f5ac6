// Stand-in for the host program's plug-in framework: the receiver card data that the host keeps
// and shares with its plug-ins.
using System.Collections.Generic;
using Nova.DMLayer.Common.Data;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.Cabinet;
using Nova.DMLayer.Object.ScanBoard;

namespace Nova.DMLayer.Object
{
    /// <summary>
    /// One receiver card; a new card has empty parts for the host to fill.
    /// </summary>
    public class ReceiverCard
    {
        public ConstData ConstData { get; } = new ConstData();
        public Scanboard02Info Scanboard02Info { get; } = new Scanboard02Info();
    }

    /// <summary>
    /// The card's decode parameters and cabinet construction.
    /// </summary>
    public class ConstData
    {
        public DecodeParamCBB DecodeParamCBB { get; } = new DecodeParamCBB();
        public CabinetConstructionInfo CabinetConstructionInfo { get; } = new CabinetConstructionInfo();
    }
}

namespace Nova.DMLayer.Object.ScanBoard
{
    /// <summary>
    /// Data the host sends to the scan board; null until the host sets it.
    /// </summary>
    public class Scanboard02Info
    {
        public byte[] SendDataDisplay { get; set; }
    }
}

namespace Nova.DMLayer.Object.Cabinet
{
    /// <summary>
    /// A module's scan type; its number is the scan count, so other counts are cast from numbers.
    /// </summary>
    public enum ModuleScanType
    {
        DoubleScan = 2
    }

    /// <summary>
    /// One module of the cabinet.
    /// </summary>
    public class ModuleInfo
    {
        public ModuleScanType ScanType { get; set; }
    }

    /// <summary>
    /// The cabinet's modules.
    /// </summary>
    public class CabinetConstructionInfo
    {
        public List<ModuleInfo> ModuleInfos { get; } = new List<ModuleInfo>();
    }

    public static class CabinetConvertHelper
    {
        /// <summary>
        /// Data read from a receiver card, from its address 0x200 on.
        /// </summary>
        public class RecviverCardReadParam
        {
            public byte[] Address200Data { get; set; }
        }
    }
}

namespace Nova.DMLayer.Common.Data
{
    /// <summary>
    /// Decode parameters; a table entry is held as the character '0' + number.
    /// </summary>
    public class DecodeParamCBB
    {
        public int BlankTime { get; set; }
        public int RowChangPointEndLabCbb { get; set; }
        public int RowCtrlEnd { get; set; }
        public int TimingConfigMode { get; set; }
        public char[] DecodeRamTableA { get; set; }
        public char[] DecodeRamTableB { get; set; }
        public char[] DecodeRamTableC { get; set; }
        public uint ScanSwitchBaseAddr { get; set; }
        public uint FirstScanSwitchBaseAddr { get; set; }
    }
}

namespace Nova.DMLayer.Common
{
    /// <summary>
    /// The host's shared values: one instance, holding the one receiver card.
    /// </summary>
    public class CommonConstValue
    {
        public static CommonConstValue Instance { get; } = new CommonConstValue();

        private CommonConstValue()
        {
        }

        public ReceiverCard ReceiverCardInstance { get; } = new ReceiverCard();
    }
}
