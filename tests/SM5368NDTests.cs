/*
 * Exercises the SM5368ND plug-in the way the host uses it. Each test resets the shared receiver
 * card through Card and creates the plug-in, then checks one of three things: the writes
 * GetPackages gives, the tables and base addresses GetDecodeRamTable leaves on the card, or the
 * values AnalysisChipRelatedData reads back. Card runs first because the plug-in takes the module
 * scan type and the display buffer from that card. Read-back tests lay each write's byte at its
 * offset in a 0x200-byte image and pass it in through ReadBack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ChipCommon.Attributes;
using ChipCommon.Interfaces;
using DecodeChip_SM5368ND;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.Cabinet;
using Nova.SILayer.HardwareWrapper;
using PDLayer.Bin;
using Xunit;

// The plug-in and the tests share the host's one receiver card.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DecodeChip_SM5368ND.Tests
{
    public class SM5368NDTests
    {
        // Sets up the shared card as the host does.
        private static ReceiverCard Card(ModuleScanType scanType)
        {
            // Every test starts from the same shared card, so what earlier tests leave behind is
            // reset here: modules, tables A and B, TimingConfigMode and the display buffer. The
            // 16-scan table test expects GetDecodeRamTable to leave TimingConfigMode at 1.
            var card = CommonConstValue.Instance.ReceiverCardInstance;
            card.ConstData.CabinetConstructionInfo.ModuleInfos.Clear();
            card.ConstData.CabinetConstructionInfo.ModuleInfos.Add(new ModuleInfo { ScanType = scanType });
            card.ConstData.DecodeParamCBB.DecodeRamTableA = null;
            card.ConstData.DecodeParamCBB.DecodeRamTableB = null;
            card.ConstData.DecodeParamCBB.TimingConfigMode = 0;
            card.Scanboard02Info.SendDataDisplay = new byte[256];
            return card;
        }

        /// <summary>
        /// Passes the shared card by ref, as the host does, with data read as the card's bytes from
        /// address 0x200 on.
        /// </summary>
        private static void ReadBack(SM5368ND plugin, byte[] data)
        {
            var card = CommonConstValue.Instance.ReceiverCardInstance;
            plugin.AnalysisChipRelatedData(new CabinetConvertHelper.RecviverCardReadParam { Address200Data = data }, ref card);
        }

        [Fact]
        public void HostFindsAndCreatesThePluginByItsAttribute()
        {
            Card((ModuleScanType)16);
            var type = Assembly.Load("DecodeChip_SM5368ND").GetTypes()
                .Single(t => t.GetCustomAttribute<ChipPluginAttribute>() != null);
            var attribute = type.GetCustomAttribute<ChipPluginAttribute>();
            Assert.Equal(("SM5368ND", "1"), (attribute.Name, attribute.ID));
            var plugin = (ICommunication2)Activator.CreateInstance(type);
            // With none of its values set, the plug-in still gives three writes.
            Assert.Equal(3, plugin.GetPackages<PackageRequest>().Count);
        }

        [Fact]
        public void EliminatePotentialNotifiesAndSetsTableBitsInPairs()
        {
            var card = Card((ModuleScanType)16);
            var plugin = new SM5368ND();
            var changed = new List<string>();
            // Only the setter raises PropertyChanged. GetDecodeRamTable adds no name, so the list
            // holds exactly one.
            plugin.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            plugin.EliminatePotential = 6;
            plugin.GetDecodeRamTable();
            Assert.Equal(new[] { "EliminatePotential" }, changed);
            Assert.Equal("00110011", new string(card.ConstData.DecodeParamCBB.DecodeRamTableC, 7, 8));
        }

        [Fact]
        public void GetPackagesGivesThreeWritesAsRequestsOrBlocks()
        {
            Card((ModuleScanType)16);
            var plugin = new SM5368ND { EliminatePotential = 11, RepeateDecodeEn = 1, ICSerialNumber = 4 };
            var data = new[] { new byte[] { 0x50 }, new byte[] { 3 }, new byte[] { 40 } };
            var requests = plugin.GetPackages<PackageRequest>();
            Assert.All(requests, request => Assert.Equal(0xA0, request.TagAddr));
            Assert.Equal(new[] { 0x60, 0xD9, 0x18E }, requests.Select(request => request.Offset));
            Assert.Equal(data, requests.Select(request => request.DataFour));
            // Each Block address is the matching request offset plus 0x2000000, so 0x60 becomes
            // 0x2000060. The blocks carry the same one-byte data in the same order.
            var blocks = plugin.GetPackages<Block>();
            Assert.Equal(new uint[] { 0x2000060, 0x20000D9, 0x200018E }, blocks.Select(block => block.Address));
            Assert.Equal(data, blocks.Select(block => block.Data));
        }

        [Fact]
        public void GetPackagesWritesZeroForRepeatOffAndNothingForOtherTypes()
        {
            Card((ModuleScanType)16);
            var plugin = new SM5368ND { RepeateDecodeEn = 0 };
            // With repeat off, the first write's byte is 0. Any type other than PackageRequest or
            // Block yields an empty list.
            Assert.Equal(new byte[] { 0 }, plugin.GetPackages<PackageRequest>()[0].DataFour);
            Assert.Empty(plugin.GetPackages<string>());
        }

        [Fact]
        public void AnalysisChipRelatedDataReadsBackWhatGetPackagesWrote()
        {
            Card((ModuleScanType)16);
            var writer = new SM5368ND { EliminatePotential = 7, RepeateDecodeEn = 1, ICSerialNumber = 4 };
            var memory = new byte[0x200];
            foreach (var request in writer.GetPackages<PackageRequest>())
            {
                // Only the first byte of each write is copied, which is all a one-byte write
                // holds.
                memory[request.Offset] = request.DataFour[0];
            }
            var reader = new SM5368ND();
            ReadBack(reader, memory);
            Assert.Equal((7, 1, 4), (reader.EliminatePotential, reader.RepeateDecodeEn, reader.ICSerialNumber));
        }

        [Fact]
        public void AnalysisChipRelatedDataTakesOnlyHighNibbleFiveAndSkipsShortData()
        {
            Card((ModuleScanType)16);
            var plugin = new SM5368ND { EliminatePotential = 7, RepeateDecodeEn = 1, ICSerialNumber = 4 };
            // Data one byte short of 0x200, and a null read parameter, both leave the three values
            // as they were set.
            ReadBack(plugin, new byte[0x1FF]);
            var card = CommonConstValue.Instance.ReceiverCardInstance;
            plugin.AnalysisChipRelatedData(null, ref card);
            Assert.Equal((7, 1, 4), (plugin.EliminatePotential, plugin.RepeateDecodeEn, plugin.ICSerialNumber));
            var memory = new byte[0x200];
            // 0x45 has high nibble 4, not 5, so the byte at 0x60 reads back as repeat off.
            memory[0x60] = 0x45;
            ReadBack(plugin, memory);
            Assert.Equal(0, plugin.RepeateDecodeEn);
        }

        [Fact]
        public void GetDecodeRamTablePatchesScanAndRepeatEntriesAndWritesBaseAddresses()
        {
            var card = Card((ModuleScanType)16);
            var plugin = new SM5368ND { EliminatePotential = 11, RepeateDecodeEn = 1, ICSerialNumber = 4 };
            var ramtable = plugin.GetDecodeRamTable(new byte[64]);
            var expected = new byte[] { 0, 2, 3, 0, 1, 2, 3, 1, 1, 0, 0, 1, 1, 0, 0, 0,
                                        1, 0, 1, 0, 1, 2, 3, 2, 3, 0, 0, 14, 4, 5, 1, 8 };
            Assert.Equal(expected, ramtable.Take(32));
            var decodeParam = card.ConstData.DecodeParamCBB;
            // Table C is also kept on the card as characters, '0' plus each number, so entry 27's
            // 14 is stored as '>'.
            Assert.Equal(expected.Select(n => (char)('0' + n)), decodeParam.DecodeRamTableC);
            Assert.Equal(1, decodeParam.TimingConfigMode);
            // Both base addresses are 32, the length of table C. Bytes 212 and 214 hold them, each
            // as 32 followed by 0.
            Assert.Equal((32u, 32u), (decodeParam.ScanSwitchBaseAddr, decodeParam.FirstScanSwitchBaseAddr));
            Assert.Equal(new byte[] { 32, 0, 32, 0 }, card.Scanboard02Info.SendDataDisplay.Skip(212).Take(4));
        }

        [Fact]
        public void GetDecodeRamTablePatchesEntry26ForDoubleScanAndSkipsRepeatWhenOff()
        {
            Card(ModuleScanType.DoubleScan);
            var plugin = new SM5368ND { RepeateDecodeEn = 0, ICSerialNumber = 4 };
            var ramtable = plugin.GetDecodeRamTable(new byte[64]);
            // Against the 16-scan table, entries 26 and 27 read 1 and 1 instead of 0 and 14, and
            // entry 30 reads 0 instead of 1 with repeat off. Entries 28 and 29 keep 4 and 5.
            Assert.Equal(new byte[] { 1, 1, 4, 5, 0 }, ramtable.Skip(26).Take(5));
        }

        [Fact]
        public void GetDecodeRamTableSmartPlacesTablesAAndBAfterC()
        {
            var card = Card((ModuleScanType)16);
            card.ConstData.DecodeParamCBB.BlankTime = 3;
            card.ConstData.DecodeParamCBB.RowChangPointEndLabCbb = 5;
            card.ConstData.DecodeParamCBB.RowCtrlEnd = 7;
            var ramtable = new SM5368ND().GetDecodeRamTable(new byte[64], true);
            // Table C has 32 entries, so A {3, 5} starts at 32 and B at (32 + 2 + 1) / 2 * 2 = 34.
            // FirstScanSwitchBaseAddr and byte 214 follow B's start.
            Assert.Equal(new byte[] { 3, 5, 7 }, ramtable.Skip(32).Take(3));
            Assert.Equal(34u, card.ConstData.DecodeParamCBB.FirstScanSwitchBaseAddr);
            Assert.Equal(34, card.Scanboard02Info.SendDataDisplay[214]);
        }

        [Fact]
        public void GetDecodeRamTableReturnsAMissingTableAsGivenButStillWritesAddresses()
        {
            var card = Card((ModuleScanType)16);
            // A null table is returned as null, yet the base address still reaches byte 212. With
            // a null display buffer, the call still returns a table of the 64 bytes given.
            Assert.Null(new SM5368ND().GetDecodeRamTable(null));
            Assert.Equal(32, card.Scanboard02Info.SendDataDisplay[212]);
            card.Scanboard02Info.SendDataDisplay = null;
            Assert.Equal(64, new SM5368ND().GetDecodeRamTable(new byte[64]).Length);
        }
    }
}
