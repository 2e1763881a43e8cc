// Stand-in for the Color32 overload of BarcodeReader.Decode that only ZXing's Unity build has: hands the pixels to the real ZXing.Net decoder.
using UnityEngine;

namespace ZXing
{
    public static class BarcodeReaderColor32Extensions
    {
        /// <summary>
        /// Decodes Unity pixels (GetPixels32: rows bottom-to-top). The rows are flipped while packing so the
        /// decoder gets an upright RGBA32 picture. Returns null when no code is found.
        /// </summary>
        public static Result Decode(this BarcodeReader reader, Color32[] pixels, int width, int height)
        {
            byte[] bytes = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                int src = (height - 1 - y) * width;
                int dst = y * width * 4;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[src + x];
                    bytes[dst++] = c.r;
                    bytes[dst++] = c.g;
                    bytes[dst++] = c.b;
                    bytes[dst++] = c.a;
                }
            }
            return reader.Decode(bytes, width, height, RGBLuminanceSource.BitmapFormat.RGBA32);
        }
    }
}
