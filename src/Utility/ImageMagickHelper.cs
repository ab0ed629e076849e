using ImageMagick;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using Color = Microsoft.Xna.Framework.Color;

namespace MonoProtoFramework.Utility
{
    public static class ImageMagickHelper
    {
        /// <summary>
        /// The buffer is shared between calls, so SavePNG is not reentrant across threads.
        /// </summary>
        private static Color[] colors;

        private static void SetColorsArray(Texture2D forTexture)
        {
            // Reallocates only when the pixel count changes; GetData fills the whole array from
            // the texture.
            if (colors == null || !(colors.Length == forTexture.Width * forTexture.Height))
                colors = new Color[forTexture.Width * forTexture.Height];

            forTexture.GetData(colors);
        }

        public static void SavePNG(Texture2D texture, string fileName)
        {
            SetColorsArray(texture);

            using (MagickImage img = new MagickImage(
                                         new MagickColor((ushort)0, (ushort)0, (ushort)0, (ushort)0),
                                         texture.Width,
                                         texture.Height))
            {
                var pixels = img.GetPixels();


                for (int x = 0; x < texture.Width; x++)
                {
                    for (int y = 0; y < texture.Height; y++)
                    {
                        // Texture data is row-major, hence the index x + y * width.
                        var c = colors[x + y * texture.Width];
                        // Scales 8-bit channels to 16-bit: 255 maps to 65535.
                        pixels.SetPixel(x, y, new[] {
                            (ushort)((c.R / 255f) * 65535f),
                            (ushort)((c.G / 255f) * 65535f),
                            (ushort)((c.B / 255f) * 65535f),
                            (ushort)((c.A / 255f) * 65535f)
                        });
                    }
                }


                // File.Create overwrites any existing file at fileName.
                using (Stream stream = File.Create(fileName))
                {
                    img.Write(stream, MagickFormat.Png00);
                }
            }
        }
    }
}
