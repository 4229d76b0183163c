// Stand-in for Intel.SSR.Common.Data.BitsData, the outside data type the host interfaces read
// into and write from. Only the members that src/ calls.
namespace Intel.SSR.Common.Data
{
    public class BitsData
    {
        public BitsData(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }

        public int SizeInBytes
        {
            get { return Data.Length; }
        }
    }
}
