/*
 * Base for chained frame checks: each Handle throws or calls next.
 */
namespace IxvoNix.Connect
{
    public abstract class FrameHandler
    {
        public FrameHandler next;

        public abstract void Handle(byte[] data);
    }
}
