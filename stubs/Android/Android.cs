// Stand-in for the Android API (Mono.Android): the members IXVONIX.Droid calls, done on the host that runs the phone app.
namespace Android.OS
{
    /// <summary>The app's process: on the host it is this process, so killing it ends the app as on a device.</summary>
    public static class Process
    {
        public static int MyPid()
        {
            return System.Environment.ProcessId;
        }

        /// <summary>Kills the process at once (SIGKILL on Linux, as Android does); no cleanup runs.</summary>
        public static void KillProcess(int pid)
        {
            System.Diagnostics.Process.GetProcessById(pid).Kill();
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// On a device this brings the resource ids of referenced Android libraries in line with the
        /// app's. The host compiles no Android resources (no aapt), so the ids written in IXVONIX.Droid's
        /// Resource partials stand as generated and there is nothing to update.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
