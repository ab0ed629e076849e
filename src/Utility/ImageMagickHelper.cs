/*
 * Saves a Texture2D as a PNG file through Magick.NET. The texture's pixels are first read into one
 * static Color buffer that all calls share. They are then copied one at a time into a transparent
 * MagickImage of the same size, which is written to the given path.
 */
using ImageMagick;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using Color = Microsoft.Xna.Framework.Color;

namespace MonoProtoFramework.Utility
{
    public static class ImageMagickHelper
    {
        private static Color[] colors;

        private static void SetColorsArray(Texture2D forTexture)
        {
            // Only the pixel count is compared, so a 64x32 texture followed by a 32x64 one reuses
            // the same 2048-element array.
            if (colors == null || !(colors.Length == forTexture.Width * forTexture.Height))
                colors = new Color[forTexture.Width * forTexture.Height];

            forTexture.GetData(colors);
        }

        public static void SavePNG(Texture2D texture, string fileName)
        {
            SetColorsArray(texture);

            using (MagickImage img = new MagickImage(
                                         new MagickColor((byte)0, (byte)0, (byte)0, (byte)0),
                                         (uint)texture.Width,
                                         (uint)texture.Height))
            {
                var pixels = img.GetPixels();


                for (int x = 0; x < texture.Width; x++)
                {
                    for (int y = 0; y < texture.Height; y++)
                    {
                        // The buffer is row-major, so pixel (3, 2) of a 10-pixel-wide texture is
                        // at index 3 + 2 * 10 = 23.
                        var c = colors[x + y * texture.Width];
                        pixels.SetPixel(x, y, new[] {
                            c.R,
                            c.G,
                            c.B,
                            c.A
                        });
                    }
                }


                using (Stream stream = File.Create(fileName))
                {
                    // File.Create overwrites any existing file at that path.
                    img.Write(stream, MagickFormat.Png00);
                }
            }
        }
    }
}
