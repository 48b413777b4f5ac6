// Stand-in for the host program's plug-in framework: the two forms of a register write that the
// host sends to a receiver card.
namespace PDLayer.Bin
{
    /// <summary>
    /// A register write: DataFour written at Offset of the register space TagAddr.
    /// </summary>
    public class PackageRequest
    {
        public int TagAddr { get; set; }
        public byte[] DataFour { get; set; }
        public int Offset { get; set; }
        public int SleepTime { get; set; }
    }
}

namespace Nova.SILayer.HardwareWrapper
{
    /// <summary>
    /// A register write as a block of data at an address.
    /// </summary>
    public class Block
    {
        public byte[] Data { get; set; }
        public uint Address { get; set; }
    }

    public static class SendPackage
    {
        /// <summary>
        /// Returns a Block of data at address; the three indexes pick the card in the host's
        /// chain, which the stand-in does not model.
        /// </summary>
        public static Block GetBlock(byte[] data, uint address, int senderIndex, int portIndex, int cardIndex)
        {
            return new Block { Data = data, Address = address };
        }
    }
}
