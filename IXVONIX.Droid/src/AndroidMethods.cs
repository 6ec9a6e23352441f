/*
 * Registers with the Xamarin.Forms dependency service as Closingofapp, so shared code can end the
 * app by killing its own process.
 */
using Android.OS;
using IXVONIX.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(AndroidMethods))]
namespace IXVONIX.Droid
{
    public class AndroidMethods : Closingofapp
    {
        public void CloseApp()
        {
            // MyPid supplies this process's own id, so the kill ends the running app.
            Process.KillProcess(Process.MyPid());
        }
    }
}
