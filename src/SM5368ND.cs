/*
 * Configures one decode-chip type on a receiver card. It turns three settings (EliminatePotential,
 * RepeateDecodeEn and ICSerialNumber) into one-byte register writes, reads them back from a
 * 0x200-byte dump, and builds the decode RAM table stored in the receiver's DecodeParamCBB.
 * GetPackages and AnalysisChipRelatedData use the same offsets (0x60, 0xD9, 0x18E) and the same
 * encodings, so each reverses the other. GetDecodeRamTable rebuilds ramTable through
 * UpdateCapability before adjusting it for scan type and repeat decoding.
 */
using System;
using System.Collections.Generic;
using ChipCommon.Attributes;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Object;
using PDLayer.Bin;
using Nova.SILayer.HardwareWrapper;
using Nova.DMLayer.Common;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.DMLayer.Object.Cabinet;
using ChipCommon.Interfaces;
using Nova.DMLayer.Common.Data;
using Common.Log;

namespace DecodeChip_SM5368ND
{
    [ChipPlugin(Name = "SM5368ND", ID = "1", IsUncertain = false, Version = "1.0.0", ToolTip = "")]
    public class SM5368ND : DecodeChip_CapabilityBase, ICommunication2, IConvertChipReadDataFromScanBoard
    {
        /// <summary>
        /// Default table, overwritten by UpdateCapability whenever EliminatePotential changes or a
        /// decode table is built.
        /// </summary>
        private string ramTable = "02301230101010101010123230014508";

        /// <summary>
        /// Taken once from CommonConstValue.Instance when the plugin is constructed; every read and
        /// write of decode parameters below goes through this card.
        /// </summary>
        private readonly ReceiverCard receiver = CommonConstValue.Instance.ReceiverCardInstance;

        /// <summary>
        /// Stored as the register value plus one, so the default 11 is written as 10.
        /// </summary>
        private int eliminatePotential=11;

        public int EliminatePotential
        {
            get { return eliminatePotential; }
            set 
            {
                eliminatePotential = value;
                // The table is rebuilt before the change notification, so listeners already see
                // the new ramTable.
                UpdateCapability();
                RaisePropertyChanged("EliminatePotential");
            }
        }

        private void UpdateCapability()
        {
            // Each bit of value is written to two adjacent indices. With the default 11, value is
            // 10 (binary 1010), so indices 7 and 8 get 1, 9 and 10 get 0, 11 and 12 get 1, and 13
            // and 14 get 0.
            var value = eliminatePotential - 1;
            var originalNumbers = new byte[] { 0, 2, 3, 0, 1, 2, 3, 0, 1, 0, 1, 0, 1, 0, 1,
                                                     0, 1, 0, 1, 0, 1, 2, 3, 2, 3, 0, 0, 1, 4, 5, 0, 8 };
            var conversionDetails = new List<Tuple<int, int, int>>
            {
                Tuple.Create(7, 1, (value & 8) >> 3),
                Tuple.Create(8, 1, (value & 8) >> 3),
                Tuple.Create(9, 1, (value & 4) >> 2),
                Tuple.Create(10, 1, (value & 4) >> 2),
                Tuple.Create(11, 1, (value & 2) >> 1),
                Tuple.Create(12, 1, (value & 2) >> 1),
                Tuple.Create(13, 1, value & 1),
                Tuple.Create(14, 1, value & 1)
            };
            ramTable = CodeChipAbstract.DecodeScanboardData(originalNumbers, conversionDetails);
        }

        public List<TSource> GetPackages<TSource>() 
        {
            // Register layout: EliminatePotential minus one sits in bits 2 and up; the default 11
            // gives 10 << 2 = 0x28.
            var eliminate = (byte)((EliminatePotential - 1) << 2);
            // Repeat decoding is enabled by writing 5 in the high nibble (0x50) and disabled by
            // writing 0.
            var repeat = (byte)((RepeateDecodeEn>0?5:0) << 4);
            var sic = (byte)(ICSerialNumber - 1);
            var result = new List<TSource>();
            // Both branches write the same three bytes in the same order. Block addresses are the
            // request offsets plus 0x2000000. Any other TSource yields an empty list.
            if (typeof(TSource) == typeof(PackageRequest))
            {
                result.Add((TSource)(object)CodeChipAbstract.GetPackage<PackageRequest>(new PackageRequest {
                    TagAddr = 0xA0, DataFour = new[] { repeat }, Offset = 0x60, SleepTime = 0 }));
                result.Add((TSource)(object)CodeChipAbstract.GetPackage<PackageRequest>(new PackageRequest {
                    TagAddr = 0xA0, DataFour = new[] { sic }, Offset = 0xD9, SleepTime = 0 }));
                result.Add((TSource)(object)CodeChipAbstract.GetPackage<PackageRequest>(new PackageRequest {
                    TagAddr = 0xA0, DataFour = new[] { eliminate }, Offset = 0x18E, SleepTime = 0 }));

            }
            else if (typeof(TSource) == typeof(Block))
            {
                result.Add((TSource)(object)CodeChipAbstract.GetPackage<Block>(SendPackage.GetBlock(new[] { repeat }, 0x2000060, 0, 0, 0)));
                result.Add((TSource)(object)CodeChipAbstract.GetPackage<Block>(SendPackage.GetBlock(new[] { sic }, 0x20000D9, 0, 0, 0)));
                result.Add((TSource)(object)CodeChipAbstract.GetPackage<Block>(SendPackage.GetBlock(new[] { eliminate }, 0x200018E, 0, 0, 0)));

            }

            return result;
        }

        #region IConvertChipReadDataFromScanBoard 成员

        public void AnalysisChipRelatedData(CabinetConvertHelper.RecviverCardReadParam readScanBoardParam, ref ReceiverCard card)
        {
            // Requiring 0x200 bytes keeps every offset read below, the highest being 0x18E, inside
            // the array.
            if (readScanBoardParam == null || readScanBoardParam.Address200Data == null || readScanBoardParam.Address200Data.Length < 0x200)
                return;
            var result = readScanBoardParam.Address200Data;
            // Reverses GetPackages: 0x28 / 4 + 1 = 11. Going through the property also rebuilds
            // ramTable and raises the change notification.
            EliminatePotential = result[0x18E] / 4 + 1;
            // Only a high nibble of exactly 5 counts as enabled; any other value reads back as 0.
            RepeateDecodeEn = (result[0x60] >> 4) == 5 ? 1 : 0;
            ICSerialNumber = result[0xD9] + 1;
        }

        #endregion
        public override byte[] GetDecodeRamTable(byte[] ramtable = null, bool issmart = false)
        {
            if (issmart)
            {
                InitDecodeParam();
                UpdateDecodeRamTable(receiver.ConstData.DecodeParamCBB.BlankTime
                    , receiver.ConstData.DecodeParamCBB.RowChangPointEndLabCbb
                    , receiver.ConstData.DecodeParamCBB.RowCtrlEnd);
            }
            // Runs on every call, so ramTable reflects the current EliminatePotential before the
            // scan adjustments below.
            UpdateCapability();
            receiver.ConstData.DecodeParamCBB.TimingConfigMode = 0x01;
            // The first entry depends on the first module's scan type. The second, when repeat
            // decoding is on, uses integer arithmetic ICSerialNumber * 8 / scanType - 1; for
            // example, 4 and a cast value of 16 give 32 / 16 - 1 = 1.
            var listScan = new List<Tuple<int, int, int>>
            {
                receiver.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType == ModuleScanType.DoubleScan
                    ? Tuple.Create(26, 28, 1):Tuple.Create(27, 26, (int)receiver.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType - 2),
                RepeateDecodeEn > 0
                    ? Tuple.Create(30, 27, ICSerialNumber * 8 / (int)receiver.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType - 1)
                    : Tuple.Create(0, 0, 0)
            };
            LogHelper.WriteLog(new MsgInfo
            {
                Caption = "SM5368ram表计算",
                Content = string.Format("{0}{1}{2}", listScan[0].Item1, listScan[0].Item2, listScan[0].Item3),
                ErrLevel = ErrLevel.Debug
            });
            LogHelper.WriteLog(new MsgInfo
            {
                Caption = "SM5368ram表计算",
                Content = string.Format("{0}{1}{2}", listScan[1].Item1, listScan[1].Item2, listScan[1].Item3),
                ErrLevel = ErrLevel.Debug
            });
            var decodeParamCBB = receiver.ConstData.DecodeParamCBB;
            var bufferC = CodeChipAbstract.ProcessArray(ramTable.ToCharArray(), listScan);
            // A copy is stored, so changes that CopyArrayMerge might make to bufferC do not reach
            // DecodeRamTableC.
            decodeParamCBB.DecodeRamTableC = (char[])bufferC.Clone();
            // Rounded up to an even length: 31 becomes 32, while 32 stays 32.
            decodeParamCBB.ScanSwitchBaseAddr = (uint)((bufferC.Length % 2 == 0) ? bufferC.Length : bufferC.Length + 1);
            var lengthA = decodeParamCBB.DecodeRamTableA == null ? 0 : decodeParamCBB.DecodeRamTableA.Length;
            // Same even rounding, applied to the combined length of table C and table A; a missing
            // table A counts as 0.
            decodeParamCBB.FirstScanSwitchBaseAddr = (uint)(((bufferC.Length + lengthA) % 2 == 0) ? bufferC.Length + lengthA : bufferC.Length + lengthA + 1);
            if (receiver.Scanboard02Info.SendDataDisplay != null)
            {
                // Each address is stored low byte first; 0x0120 puts 0x20 at 212 and 0x01 at 213.
                receiver.Scanboard02Info.SendDataDisplay[212] =(byte)(receiver.ConstData.DecodeParamCBB.ScanSwitchBaseAddr & 0xff);
                receiver.Scanboard02Info.SendDataDisplay[213] = (byte)((receiver.ConstData.DecodeParamCBB.ScanSwitchBaseAddr >> 8) & 0xff);
                receiver.Scanboard02Info.SendDataDisplay[214] = (byte)(receiver.ConstData.DecodeParamCBB.FirstScanSwitchBaseAddr & 0xff);
                receiver.Scanboard02Info.SendDataDisplay[215] = (byte)((receiver.ConstData.DecodeParamCBB.FirstScanSwitchBaseAddr >> 8) & 0xff);
            }
            // By this point DecodeParamCBB and SendDataDisplay have already been updated. With a
            // null or empty ramtable, the argument is returned unchanged and no merge is done.
            if (ramtable == null || ramtable.Length == 0) return ramtable;
            CodeChipAbstract.CopyArrayMerge(bufferC, receiver.ConstData.DecodeParamCBB.DecodeRamTableA, receiver.ConstData.DecodeParamCBB.DecodeRamTableB
                , ref ramtable);
            return ramtable;
        }
    }
}
