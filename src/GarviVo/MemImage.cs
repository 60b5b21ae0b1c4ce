using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace GarviVo
{
    /// <summary>
    /// An image held in memory as one Int32 a pixel, row after row, in the 32 bpp layout of
    /// CImage.BmpToBytes_Unsafe: blue in the low byte, then green, red and the unused top byte.
    /// </summary>
    public class MemImage
    {
        public Int32[] m_pixels;
        public int m_width;
        public int m_height;

        public static void CopyCImageToMemImage(CImage srcImage, ref MemImage memImage)
        {
            if (memImage == null)
                memImage = new MemImage();
            memImage.m_width = srcImage.GetWidth();
            memImage.m_height = srcImage.GetHeight();
            memImage.m_pixels = srcImage.BmpToBytes_Unsafe(srcImage.m_Bitmap);
        }

        public static void CopyMemImageToCImage(MemImage memImage, CImage destImage)
        {
            Bitmap bmp = destImage.m_Bitmap;
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, memImage.m_width, memImage.m_height), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
            byte[] bytes = CImage.GetByteArrayFromIntArray(memImage.m_pixels);
            Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
            bmp.UnlockBits(data);
        }

        /// <summary>
        /// Each pixel takes the new colour at its own brightness: white becomes the colour and
        /// black stays black, so the transparent key colour is kept.
        /// </summary>
        public void ColourMemImage(Colour newCol)
        {
            for (int i = 0; i < m_pixels.Length; i++)
            {
                int grey = GetGrey(m_pixels[i]);
                m_pixels[i] = MakePixel(m_pixels[i], newCol.red * grey / 255, newCol.green * grey / 255, newCol.blue * grey / 255);
            }
        }

        public void GetGreyedMemImage()
        {
            for (int i = 0; i < m_pixels.Length; i++)
            {
                int grey = GetGrey(m_pixels[i]);
                m_pixels[i] = MakePixel(m_pixels[i], grey, grey, grey);
            }
        }

        static int GetGrey(Int32 pixel)
        {
            int red = (pixel >> 16) & 0xFF;
            int green = (pixel >> 8) & 0xFF;
            int blue = pixel & 0xFF;
            return (red * 299 + green * 587 + blue * 114) / 1000;
        }

        static Int32 MakePixel(Int32 oldPixel, int red, int green, int blue)
        {
            return (oldPixel & unchecked((int)0xFF000000)) | (red << 16) | (green << 8) | blue;
        }
    }
}
