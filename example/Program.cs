// Stands in for the host program, which is not here: loads the SM5368ND plug-in and does the
// host's part with the stand-ins from stubs/.
using System;
using System.Linq;
using System.Reflection;
using ChipCommon.Attributes;
using ChipCommon.Interfaces;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.Cabinet;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.SILayer.HardwareWrapper;
using PDLayer.Bin;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Takes four or seven integer arguments, fills the shared card, sets the plug-in's values
        /// and prints its writes and decode table, then replays the writes into memory and reads
        /// them back. Returns 1 on a wrong argument count and 0 otherwise.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 4 && args.Length != 7)
            {
                Console.WriteLine("usage: example LEVEL REPEAT(0|1) IC_SERIAL SCAN_TYPE [BLANK_TIME ROW_CHANGE_POINT_END ROW_CTRL_END]");
                return 1;
            }
            // int.Parse throws on any non-integer argument. The numbers keep the argument order,
            // so numbers[0] is LEVEL and numbers[3] is SCAN_TYPE.
            var numbers = args.Select(int.Parse).ToArray();

            // Single throws when the assembly has no type carrying ChipPluginAttribute, or has
            // more than one.
            var type = Assembly.Load("DecodeChip_SM5368ND").GetTypes()
                .Single(t => t.GetCustomAttribute<ChipPluginAttribute>() != null);
            var attribute = type.GetCustomAttribute<ChipPluginAttribute>();
            Console.WriteLine("plug-in {0}, ID {1}, version {2}", attribute.Name, attribute.ID, attribute.Version);

            // The plug-in reads the host's one shared card, so the scan type, the display buffer
            // and the smart values must be in place before any package or table is built. A scan
            // count such as 16 has no named ModuleScanType member but still casts.
            var card = CommonConstValue.Instance.ReceiverCardInstance;
            card.ConstData.CabinetConstructionInfo.ModuleInfos.Add(new ModuleInfo { ScanType = (ModuleScanType)numbers[3] });
            card.Scanboard02Info.SendDataDisplay = new byte[256];
            var smart = numbers.Length == 7;
            if (smart)
            {
                card.ConstData.DecodeParamCBB.BlankTime = numbers[4];
                card.ConstData.DecodeParamCBB.RowChangPointEndLabCbb = numbers[5];
                card.ConstData.DecodeParamCBB.RowCtrlEnd = numbers[6];
            }

            // EliminatePotential is not declared on DecodeChip_CapabilityBase, so it is reached by
            // reflection. The same PropertyInfo reads it back from the second instance at the end.
            var eliminatePotential = type.GetProperty("EliminatePotential");
            var plugin = (DecodeChip_CapabilityBase)Activator.CreateInstance(type);
            eliminatePotential.SetValue(plugin, numbers[0]);
            plugin.RepeateDecodeEn = numbers[1];
            plugin.ICSerialNumber = numbers[2];

            var communication = (ICommunication2)plugin;
            var requests = communication.GetPackages<PackageRequest>();
            foreach (var request in requests)
            {
                Console.WriteLine("write tag 0x{0:X2} offset 0x{1:X3}: {2}", request.TagAddr, request.Offset, Convert.ToHexString(request.DataFour));
            }
            foreach (var block in communication.GetPackages<Block>())
            {
                Console.WriteLine("block 0x{0:X7}: {1}", block.Address, Convert.ToHexString(block.Data));
            }

            // With smart true, tables A and B, built from the three extra arguments, follow table
            // C. The base addresses left on the card and in bytes 212 to 215 are printed next.
            var ramtable = plugin.GetDecodeRamTable(new byte[64], smart);
            var decodeParam = card.ConstData.DecodeParamCBB;
            Console.WriteLine("decode RAM table: {0}", string.Join(" ", ramtable));
            Console.WriteLine("ScanSwitchBaseAddr {0}, FirstScanSwitchBaseAddr {1}", decodeParam.ScanSwitchBaseAddr, decodeParam.FirstScanSwitchBaseAddr);
            Console.WriteLine("SendDataDisplay[212..215]: {0}", Convert.ToHexString(card.Scanboard02Info.SendDataDisplay, 212, 4));

            // The card's memory as the writes left it; no device is here.
            var memory = new byte[0x200];
            // Each write lands at its Offset in a 0x200-byte image. CopyTo throws if an offset
            // plus the data length passes 0x200.
            foreach (var request in requests)
            {
                request.DataFour.CopyTo(memory, request.Offset);
            }
            // A fresh instance, so the printed values come from the memory image alone and not
            // from the properties set on plugin.
            var reader = (DecodeChip_CapabilityBase)Activator.CreateInstance(type);
            ((IConvertChipReadDataFromScanBoard)reader).AnalysisChipRelatedData(
                new CabinetConvertHelper.RecviverCardReadParam { Address200Data = memory }, ref card);
            Console.WriteLine("read back: EliminatePotential {0}, RepeateDecodeEn {1}, ICSerialNumber {2}",
                eliminatePotential.GetValue(reader), reader.RepeateDecodeEn, reader.ICSerialNumber);
            return 0;
        }
    }
}
