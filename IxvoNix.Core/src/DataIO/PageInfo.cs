/*
 * Pairs page bytes with an index, which is a half-page or a label number depending on who built
 * it.
 */
namespace IxvoNix.Core.DataIO
{
    public class PageInfo
    {
        public int PageNum { get; set; }
        public byte[] Data { get; set; }

        public PageInfo(int pageNum, byte[] data)
        {
            PageNum = pageNum;
            Data = data;
        }
    }
}
