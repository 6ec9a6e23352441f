/*
 * Two-way translation: one overload takes raw bytes and the other returns bytes.
 */
namespace IxvoNix.Core
{
    public interface IZEGTransable
    {
        void Translate(byte[] rawData);
        byte[] Translate();
    }
}
