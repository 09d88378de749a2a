/*
 * Reports attached displays through Windows Forms Screen: the screen count, each screen's size as
 * a "WidthxHeight" string (e.g. "1920x1080") in Screen.AllScreens order, and the primary screen's
 * bounds.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NationalInstruments.UDC.Core.ComputerInfo.Monitor.Internal
{
    internal sealed class MonitorInfo: IMonitorInfo
    {
        public int GetMonitorCount()
        {
            return Screen.AllScreens.Length;
        }

        public IEnumerable<string> GetMonitorResolutions()
        {
            var resolutions = new List<string>();
            foreach(var screen in Screen.AllScreens)
            {
                resolutions.Add($"{screen.Bounds.Width}x{screen.Bounds.Height}");
            }

            return resolutions;
        }

        public Rectangle GetPrimaryMonitorResolution()
        {
            // Bounds also carries the screen's X/Y position in the virtual desktop, not only its
            // width and height.
            return Screen.PrimaryScreen.Bounds;
        }
    }
}
