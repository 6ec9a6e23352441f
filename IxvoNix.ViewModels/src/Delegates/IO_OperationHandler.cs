
/*
 * Fetch and write operations, for one item or for all, with the handler that carries such a
 * request.
 */
namespace IxvoNix.ViewModels.Delegates
{
    public enum IO_OPERATION
    {
        FETCH,
        FETCH_ALL,
        WRITE,
        WRITE_ALL,
    }
    public delegate void IO_OperationHandler(object sender, IO_OperationRequest e);
}
