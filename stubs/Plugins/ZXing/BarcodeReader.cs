// Stand-in for the engine flavour of ZXing.Net's BarcodeReader (the one that reads the engine's
// Color32 pixels), which the ZXing.Net package for .NET does not have: it hands the pixels on to the
// package's generic reader.
using UnityEngine;

namespace ZXing
{
    public class BarcodeReader : BarcodeReaderGeneric
    {
        public bool TryHarder
        {
            get => Options.TryHarder;
            set => Options.TryHarder = value;
        }

        public Result Decode(Color32[] rawColor32, int width, int height)
        {
            var rgba = new byte[rawColor32.Length * 4];
            for (int i = 0; i < rawColor32.Length; i++)
            {
                rgba[i * 4] = rawColor32[i].r;
                rgba[i * 4 + 1] = rawColor32[i].g;
                rgba[i * 4 + 2] = rawColor32[i].b;
                rgba[i * 4 + 3] = rawColor32[i].a;
            }
            return Decode(rgba, width, height, RGBLuminanceSource.BitmapFormat.RGBA32);
        }
    }
}
