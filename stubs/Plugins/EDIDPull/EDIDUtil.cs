// Stand-in for the EDID reader library EDIDPull: GetEDID lists the connected screens with what their
// EDID block says: the maker's three-letter id and the picture's width and height in centimetres.
// The blocks are read from the operating system's display table (/sys/class/drm/*/edid); where there
// is none, no screen is listed.
using System.Collections.Generic;
using System.IO;

namespace EDIDPull
{
    public class ScreenInformation
    {
        public string ManufacturerID { get; }
        public string HorizontalScreenSizeCM { get; }
        public string VerticalScreenSizeCM { get; }

        public ScreenInformation(string manufacturerId, string horizontalScreenSizeCm, string verticalScreenSizeCm)
        {
            ManufacturerID = manufacturerId;
            HorizontalScreenSizeCM = horizontalScreenSizeCm;
            VerticalScreenSizeCM = verticalScreenSizeCm;
        }
    }

    public static class EDIDUtil
    {
        const string DisplayTable = "/sys/class/drm";

        public static List<ScreenInformation> GetEDID()
        {
            var screens = new List<ScreenInformation>();
            if (!Directory.Exists(DisplayTable)) return screens;
            foreach (string connector in Directory.GetDirectories(DisplayTable))
            {
                string file = Path.Combine(connector, "edid");
                if (!File.Exists(file)) continue;
                byte[] edid = File.ReadAllBytes(file);
                // A block is at least 128 bytes and starts with 00 FF FF FF FF FF FF 00.
                if (edid.Length < 128 || edid[0] != 0 || edid[7] != 0 || edid[1] != 0xFF) continue;
                // Bytes 8-9: three letters of five bits each, 1 = 'A'.
                int packed = (edid[8] << 8) | edid[9];
                string maker = new string(new[] { (char)('A' - 1 + ((packed >> 10) & 31)), (char)('A' - 1 + ((packed >> 5) & 31)), (char)('A' - 1 + (packed & 31)) });
                // Bytes 21-22: the picture's width and height in whole centimetres.
                screens.Add(new ScreenInformation(maker, edid[21].ToString(), edid[22].ToString()));
            }
            return screens;
        }
    }
}
