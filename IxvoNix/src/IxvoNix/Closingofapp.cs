/*
 * Declares a one-method contract for closing the app; how it closes is left to implementing
 * classes.
 */
using Xamarin.Essentials;

namespace IXVONIX
{
    public interface Closingofapp
    {
        void CloseApp();
    }
}
