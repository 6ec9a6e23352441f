/*
 * Request codes with gaps, using 1, 3, 4 and 5 and leaving 0 and 2 unassigned.
 */
namespace IxvoNix.Core.DataIO
{
    public enum REQUEST_TYPE : int
    {
        WHO_IS = 1,
        READ = 3,
        READ_VIRT = 4,
        WRITE = 5
    }
}
