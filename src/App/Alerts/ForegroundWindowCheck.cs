/*
 * Reports whether the foreground window covers at least one whole screen, skipping windows whose
 * class name equals either of two decoded markers.
 */
namespace App.Alerts
{
  using App.Text;

  internal static class ForegroundWindowCheck
  {
    internal static bool IsForegroundWindowVisible()
    {
      IntPtr window = NativeMethods.GetForegroundWindow();
      if (window == IntPtr.Zero)
      {
        return false;
      }
      if (!NativeMethods.GetWindowRect(window, out NativeMethods.Rect rect))
      {
        return false;
      }
      foreach (Screen screen in Screen.AllScreens)
      {
        Rectangle bounds = screen.Bounds;
        // Covering means containing the screen: a window from (0,0) to (1920,1080) counts on a
        // 1920 by 1080 screen at the origin.
        if (rect.Left <= bounds.Left && rect.Top <= bounds.Top && rect.Right >= bounds.Right && rect.Bottom >= bounds.Bottom)
        {
          char[] buffer = new char[256];
          NativeMethods.GetClassName(window, buffer, 256);
          string className = new string(buffer).TrimEnd('\0');
          if (className != StringDecoder.GetString328() && className != StringDecoder.GetString329())
          {
            return true;
          }
        }
      }
      return false;
    }
  }
}
