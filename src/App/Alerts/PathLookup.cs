using System.Text;

namespace App.Alerts
{
    internal static class PathLookup
    {
        /// <summary>
        /// The full image path of a live process, through QueryFullProcessImageName. False when the
        /// process cannot be opened or the call fails, for example once it has exited.
        /// </summary>
        internal static bool TryGetProcessPath(int processId, out string path)
        {
            path = null;
            IntPtr handle = IntPtr.Zero;
            try
            {
                handle = NativeMethods.OpenProcess(NativeMethods.ProcessAccessFlags.QueryLimitedInformation, false, processId);
                if (handle == IntPtr.Zero)
                {
                    return false;
                }
                StringBuilder buffer = new StringBuilder(1024);
                int size = buffer.Capacity;
                if (!NativeMethods.QueryFullProcessImageName(handle, 0, buffer, ref size))
                {
                    return false;
                }
                path = buffer.ToString(0, size);
                return !string.IsNullOrWhiteSpace(path);
            }
            catch
            {
                return false;
            }
            finally
            {
                if (handle != IntPtr.Zero)
                {
                    NativeMethods.CloseHandle(handle);
                }
            }
        }
    }
}
