// Stand-in for the host program's plug-in framework: the base class of decode chip plug-ins and
// the table helpers it gives them. A table entry is held as the character '0' + number.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Nova.DMLayer.Common;

namespace Nova.PDLayer.Plugins.ChipCommon.Abstracts
{
    /// <summary>
    /// Base of a decode chip plug-in: the values the host sets, and the smart tables A and B of the
    /// shared card.
    /// </summary>
    public abstract class DecodeChip_CapabilityBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int RepeateDecodeEn { get; set; }

        public int ICSerialNumber { get; set; }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Builds the chip's decode tables into ramtable and returns it.
        /// </summary>
        public abstract byte[] GetDecodeRamTable(byte[] ramtable = null, bool issmart = false);

        /// <summary>
        /// Clears tables A and B of the shared card.
        /// </summary>
        protected void InitDecodeParam()
        {
            var decodeParam = CommonConstValue.Instance.ReceiverCardInstance.ConstData.DecodeParamCBB;
            decodeParam.DecodeRamTableA = null;
            decodeParam.DecodeRamTableB = null;
        }

        /// <summary>
        /// Sets the shared card's smart tables: A to {blankTime, rowChangPointEnd}, B to
        /// {rowCtrlEnd}.
        /// </summary>
        protected void UpdateDecodeRamTable(int blankTime, int rowChangPointEnd, int rowCtrlEnd)
        {
            var decodeParam = CommonConstValue.Instance.ReceiverCardInstance.ConstData.DecodeParamCBB;
            decodeParam.DecodeRamTableA = new[] { (char)('0' + blankTime), (char)('0' + rowChangPointEnd) };
            decodeParam.DecodeRamTableB = new[] { (char)('0' + rowCtrlEnd) };
        }
    }

    public static class CodeChipAbstract
    {
        /// <summary>
        /// Returns the package as given.
        /// </summary>
        public static T GetPackage<T>(T package)
        {
            return package;
        }

        /// <summary>
        /// Each (start, count, value) sets count entries from start to value; returns the entries
        /// as a string, one character each.
        /// </summary>
        public static string DecodeScanboardData(byte[] numbers, List<Tuple<int, int, int>> details)
        {
            var entries = numbers.Select(n => (int)n).ToArray();
            foreach (var detail in details)
            {
                for (var i = detail.Item1; i < detail.Item1 + detail.Item2; i++)
                {
                    entries[i] = detail.Item3;
                }
            }
            return new string(entries.Select(n => (char)('0' + n)).ToArray());
        }

        /// <summary>
        /// Returns a copy of table in which each (entry, _, value) sets that entry to value; the
        /// middle number is the host's and is not modelled here.
        /// </summary>
        public static char[] ProcessArray(char[] table, List<Tuple<int, int, int>> patches)
        {
            var result = (char[])table.Clone();
            foreach (var patch in patches)
            {
                result[patch.Item1] = (char)('0' + patch.Item3);
            }
            return result;
        }

        /// <summary>
        /// Writes the numbers of table C from address 0, A from C's length rounded up to even and
        /// B from C's plus A's length rounded up to even; a missing table counts as empty, and
        /// ramtable grows when it is too short.
        /// </summary>
        public static void CopyArrayMerge(char[] c, char[] a, char[] b, ref byte[] ramtable)
        {
            a = a ?? new char[0];
            b = b ?? new char[0];
            var baseA = (c.Length + 1) / 2 * 2;
            var baseB = (c.Length + a.Length + 1) / 2 * 2;
            if (ramtable.Length < baseB + b.Length)
            {
                Array.Resize(ref ramtable, baseB + b.Length);
            }
            Write(c, 0, ramtable);
            Write(a, baseA, ramtable);
            Write(b, baseB, ramtable);
        }

        private static void Write(char[] table, int address, byte[] ramtable)
        {
            for (var i = 0; i < table.Length; i++)
            {
                ramtable[address + i] = (byte)(table[i] - '0');
            }
        }
    }
}
