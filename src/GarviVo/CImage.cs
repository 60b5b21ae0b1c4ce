/*
 * Wraps a System.Drawing bitmap together with its width, height and bit depth, and provides
 * loading, scaling, mirroring, rotation, per-pixel edits and button drawing on top of GDI+. Files
 * are loaded and redrawn onto a 32 bpp canvas. Every blit and rotated draw goes through BlitImage
 * or DrawRotatedImage, which first apply the black or white transparency key to this image's own
 * bitmap, once per image. A blit that asks for a different mirror state flips the source bitmap in
 * place and remembers that state. Button brushes, the border pen and several scratch rectangles
 * and points are static, so all instances share them, and the brushes are built lazily by the
 * first constructor call.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
namespace GarviVo
{
    public class CImage
    {
        /// <summary>
        /// Shared scratch rectangles used by BlitOntoAndFillDest. Because they are static, every
        /// instance overwrites them on each call, so their values matter only while that call runs.
        /// </summary>
        public static CRect m_srcCRect = new CRect();
        public static CRect m_destCRect = new CRect();

        public static SolidBrush m_buttonBrush = new SolidBrush(System.Drawing.Color.Black);
        public static SolidBrush m_mouseOverButtonBrush = new SolidBrush(System.Drawing.Color.DarkBlue);
        /// <summary>
        /// Ten fade shades filled by MakeMenuButtonFadeBrushes and indexed by DrawButtonRect's
        /// fadeImageIndex. The entries stay null until a CImage has been constructed or
        /// DrawButtonRect has run.
        /// </summary>
        public static SolidBrush[] m_fadeBrush = new SolidBrush[10];
        /// <summary>
        /// Ten grey brushes that rise in brightness over indexes 0..4 and mirror back down over
        /// 5..9, filled by MakeMenuButtonFadeBrushes.
        /// </summary>
        public static SolidBrush[] m_alwaysChangingBrushArr = new SolidBrush[10];
        public static Colour m_blackColour = new Colour(0, 0, 0);
        public static Colour m_whiteColour = new Colour(255, 255, 255);

        public static Colour m_tmpColour = new Colour();
        /// <summary>
        /// Created lazily together with the brushes. CreatePensAndBrushesIfNotDoneYet reads a null
        /// value here as a sign that setup has not run yet.
        /// </summary>
        protected static System.Drawing.Pen m_buttonBorderPen = null;

        public const int MIRROREDSTATEoff = 0;
        public const int MIRROREDSTATEon = 1;
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr memcpy(IntPtr dest, IntPtr src, UIntPtr count);

        /// <summary>
        /// Shared scratch point used by DrawRotatedImage, first as the rotation centre and then as
        /// the drawing origin.
        /// </summary>
        public static Point m_tmpPoint = new Point();

        /// <summary>
        /// Records which mirror state the bitmap's pixels are currently in. BlitImage flips
        /// m_Bitmap in place whenever a different state is requested and then stores the new state
        /// here. The field starts at 0, which equals MIRROREDSTATEoff.
        /// </summary>
        protected int m_lastMirroredState;

        public const int TRANSPARENTCOLOURblack = 1;
        public const int TRANSPARENTCOLOURwhite = 2;
        /// <summary>
        /// Chooses which colour ResetTransparentColour makes transparent and which colour LoadImage
        /// clears its canvas to. Any value other than TRANSPARENTCOLOURwhite behaves as black.
        /// </summary>
        public int m_transparentColour = TRANSPARENTCOLOURblack;

        public CImage m_mirroredCImage;
        public bool m_bIsMirroredCImage;

        public System.Drawing.Bitmap m_Bitmap;
        protected Int32 m_width;
        protected Int32 m_height;
        public Int32 m_bpp;
        public bool m_bIsPartOfGroupImage;
        public CRect m_subRect;

        /// <summary>
        /// Right and bottom are left/top plus the size, so left 10 with width 30 gives right 40.
        /// </summary>
        public static void SetCRect(ref CRect crect, int left, int top, int width, int height)
        {
            crect.left = left;
            crect.top = top;
            crect.right = left + width;
            crect.bottom = top + height;
        }

        /// <summary>
        /// ClearToColour draws into m_Bitmap, which Create produces only when bpp is 32.
        /// </summary>
        public void Create(int width, int height, int bpp, Colour colour)
        {
            Create(width, height, bpp);
            ClearToColour(colour);
        }
        public void DrawLine(CLine srcLine)
        {
            // When no colour is given the line is drawn in white.
            Colour col = new Colour(255, 255, 255);
            DrawLine(srcLine, col);
        }
        /// <summary>
        /// Clamps both endpoints into the image, then steps one pixel at a time along whichever
        /// axis spans more pixels and interpolates the other coordinate, truncating it. This leaves
        /// no gaps along the line. Example: (0,0) to (10,3) steps x from 0 to 10; at x = 5 it gets
        /// y = 0 + 0.5 × 3 = 1.5 and plots row 1.
        /// </summary>
        public void DrawLine(CLine srcLine, Colour col)
        {
            Int32 x1 = (Int32)srcLine.m_start.x;
            Int32 y1 = (Int32)srcLine.m_start.y;
            Int32 x2 = (Int32)srcLine.m_end.x;
            Int32 y2 = (Int32)srcLine.m_end.y;
            if (x1 < 0) { x1 = 0; }
            if (x1 >= GetWidth()) { x1 = GetWidth() - 1; }
            if (y1 < 0) { y1 = 0; }
            if (y1 >= GetHeight()) { y1 = GetHeight() - 1; }

            if (x2 < 0) { x2 = 0; }
            if (x2 >= GetWidth()) { x2 = GetWidth() - 1; }
            if (y2 < 0) { y2 = 0; }
            if (y2 >= GetHeight()) { y2 = GetHeight() - 1; }
            {
                double x, y, tmp_n;


                // Wider than tall: the endpoints are swapped if needed so that x rises through the
                // loop.
                if (Math.Abs(x1 - x2) > Math.Abs(y1 - y2))
                {
                    if (x1 > x2)
                    {
                        MATH.SwapInts(ref x1, ref x2);
                        MATH.SwapInts(ref y1, ref y2);
                    }

                    for (x = x1; x <= x2; x++)
                    {
                        Int32 di_x = (Int32)(x - x1);
                        // x2 - x1 is at least 1 here, because |dx| > |dy| >= 0, so the division
                        // cannot be by zero.
                        tmp_n = (Double)(di_x) / (Double)(x2 - x1);
                        y = y1 + tmp_n * (y2 - y1);
                        if (x >= GetWidth()) { x = GetWidth() - 1; }
                        if (y >= GetHeight()) { y = GetHeight() - 1; }
                        SetPixel((Int32)x, (Int32)y, col);


                    }
                }

                else
                {
                    // When both endpoints clamp to the same pixel, dx and dy are both zero. The
                    // branch above is not taken, this test fails, and nothing is drawn.
                    if (y1 != y2)
                    {
                        if (y1 > y2)
                        {
                            MATH.SwapInts(ref x1, ref x2);
                            MATH.SwapInts(ref y1, ref y2);
                        }

                        for (y = y1; y <= y2; y++)
                        {

                            Int32 di_x = (Int32)(y - y1);
                            // y2 - y1 is nonzero here, guaranteed by the test above.
                            tmp_n = (Double)(di_x) / (Double)(y2 - y1);
                            x = x1 + tmp_n * (x2 - x1);
                            if (x >= GetWidth()) { x = GetWidth() - 1; }
                            if (y >= GetHeight()) { y = GetHeight() - 1; }
                            SetPixel((Int32)x, (Int32)y, col);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// These overloads forward to the five-argument BlitImage, passing bTransparent false and
        /// MIRROREDSTATEoff where those are not given.
        /// </summary>
        public void BlitImage(CImage destImage, CRect destRect, CRect srcRect)
        {
            BlitImage(destImage, destRect, srcRect, false, MIRROREDSTATEoff);
        }
        
        public void BlitImage(CImage destImage, CRect destRect, CRect srcRect, int mirroredState)
        {
            BlitImage(destImage, destRect, srcRect, false, mirroredState);
        }
        public void BlitImage(CImage destImage, CRect destRect, CRect srcRect, bool bTransparent)
        {
            BlitImage(destImage, destRect, srcRect, bTransparent, MIRROREDSTATEoff);
        }
        public void FillScreenWithImage(CImage destImage)
        {
            BlitOntoAndFillDest(destImage);
        }
        /// <summary>
        /// Stretches the whole of this image over the whole of destImage, whatever their sizes. For
        /// example, a 64×64 source drawn onto an 800×600 destination is scaled to fill it.
        /// </summary>
        public void BlitOntoAndFillDest(CImage destImage)
        {
            SetCRect(ref m_srcCRect, 0, 0, GetWidth(), GetHeight());
            SetCRect(ref m_destCRect, 0, 0, destImage.GetWidth(), destImage.GetHeight());
            BlitImage(destImage, m_destCRect, m_srcCRect);
        }
        /// <summary>
        /// Matches on red, green and blue exactly; alpha is not compared. The work is done pixel by
        /// pixel through GetPixel/SetPixel, so the cost grows with width × height.
        /// </summary>
        public static void ReplaceImageColour(CImage image, Colour oldColour, Colour newColour)
        {

            Colour tmpCol = new Colour();
            for (Int32 y = 0; y < image.GetHeight(); y++)
            {
                for (Int32 x = 0; x < image.GetWidth(); x++)
                {
                    image.GetPixel(x, y, tmpCol);

                    if ((tmpCol.red == oldColour.red) && (tmpCol.green == oldColour.green) && (tmpCol.blue == oldColour.blue))
                    {
                        image.SetPixel(x, y, newColour);
                    }

                }
            }
        }
        /// <summary>
        /// Only the size and bpp carry over. m_transparentColour and m_alphaLevel keep their
        /// defaults in the new image.
        /// </summary>
        public CImage CreateImageWithSameSizeAndFormat()
        {

            CImage im = new CImage();
            im.Create(m_width, m_height, m_bpp);
            return im;
        }
        /// <summary>
        /// Copies pixels with a same-size blit, which also runs SetTransparentColour on this image
        /// first. m_alphaLevel is carried over; m_transparentColour is not.
        /// </summary>
        public CImage CreateImageCopy()
        {
            CreateImageWithSameSizeAndFormat();
            CImage destIm = new CImage();
            destIm.Create(m_width, m_height, m_bpp);
            CRect srcRect = new CRect(0, 0, m_width, m_height);
            CRect destRect = new CRect(0, 0, m_width, m_height);
            BlitImage(destIm, destRect, srcRect);
            destIm.m_alphaLevel = this.m_alphaLevel;
            return destIm;
        }
        /// <summary>
        /// The mirrored copy is stored in m_mirroredCImage. The flag is set on this image, not on
        /// the copy.
        /// </summary>
        public void PreCreateMirroredCImage()
        {

            m_mirroredCImage = CreateMirroredCImage();
            m_bIsMirroredCImage = true;
        }
        /// <summary>
        /// The destination rectangle takes the source's width and height, so this is an unscaled
        /// copy.
        /// </summary>
        public void BlitOntoDest(CImage destImage, Int32 srcX, Int32 srcY, Int32 srcWidth, Int32 srcHeight, Int32 destX, Int32 destY)
        {

            CRect srcRect = new CRect(srcX, srcY, srcX + srcWidth, srcY + srcHeight);
            CRect destRect = new CRect(destX, destY, destX + srcWidth, destY + srcHeight);
            BlitImage(destImage, destRect, srcRect);
        }
        /// <summary>
        /// The source size is this image's full size. The region starting at (srcX, srcY) with that
        /// size is stretched into the destination rectangle.
        /// </summary>
        public void BlitWholeSrcOntoDest(CImage destImage, Int32 srcX, Int32 srcY, Int32 destX, Int32 destY, Int32 destWidth, Int32 destHeight)
        {
            Int32 srcWidth = GetWidth();
            Int32 srcHeight= GetHeight();
            BlitOntoDest(destImage, srcX, srcY, srcWidth, srcHeight, destX, destY, destWidth, destHeight);
        }
        public void BlitOntoDest(CImage destImage, Int32 srcX, Int32 srcY, Int32 destX, Int32 destY, Int32 destWidth, Int32 destHeight, int mirroredState)
        {
            Int32 srcWidth = GetWidth();
            Int32 srcHeight = GetHeight();
            BlitOntoDest(destImage, srcX, srcY, srcWidth, srcHeight, destX, destY, destWidth, destHeight, mirroredState);
        }
        public void BlitOntoDest(CImage destImage, Int32 srcX, Int32 srcY, Int32 srcWidth, Int32 srcHeight, Int32 destX, Int32 destY, Int32 destWidth, Int32 destHeight)
        {
            BlitOntoDest(destImage, srcX, srcY, srcWidth, srcHeight, destX, destY, destWidth, destHeight, MIRROREDSTATEoff);
        }
        /// <summary>
        /// Builds both rectangles from an origin plus a size. When the sizes differ, BlitImage
        /// scales: a 32×32 source drawn into 64×16 doubles widths and halves heights.
        /// </summary>
        public void BlitOntoDest(CImage destImage, Int32 srcX, Int32 srcY, Int32 srcWidth, Int32 srcHeight, Int32 destX, Int32 destY, Int32 destWidth, Int32 destHeight, int mirroredState)
        {
            CRect srcRect = new CRect(srcX, srcY, srcX + srcWidth, srcY + srcHeight);
            CRect destRect = new CRect(destX, destY, destX + destWidth, destY + destHeight);
            BlitImage(destImage, destRect, srcRect, mirroredState);
        }
        /// <summary>
        /// Copies the pixels out to a MemImage, recolours them there, and writes the result back
        /// into the same CImage, so srcImage is changed in place.
        /// </summary>
        public static void RecolourCImage(ref CImage srcImage, Colour newCol)
        {
            MemImage memIm = null;
            MemImage.CopyCImageToMemImage(srcImage, ref memIm);
            memIm.ColourMemImage(newCol);
            MemImage.CopyMemImageToCImage(memIm, srcImage);
        }
        /// <summary>
        /// Gives the same stretch as BlitOntoAndFillDest, but uses this instance's own scratch
        /// rectangles instead of the shared static ones.
        /// </summary>
        public void FillDest(CImage destImage)
        {
            m_tmpSrcRect.SetPosition(0, 0, GetWidth(), GetHeight());
            m_tmpDestRect.SetPosition(0, 0, destImage.GetWidth(), destImage.GetHeight());
            BlitImage(destImage, m_tmpDestRect, m_tmpSrcRect);
        }
        /// <summary>
        /// The greying is applied to a copy made by CreateImageCopy, and that copy is returned.
        /// </summary>
        public static CImage GetGreyedCopyOfCImage(ref CImage srcImage)
        {
            CImage destImage = srcImage.CreateImageCopy();
            MemImage memIm = null;
            MemImage.CopyCImageToMemImage(destImage, ref memIm);
            memIm.GetGreyedMemImage();
            MemImage.CopyMemImageToCImage(memIm, destImage);
            return destImage;
        }



        /// <summary>
        /// Rejects only rectangles that lie wholly off one side. A partly visible rectangle counts
        /// as in view, and the edges are inclusive, so a left edge equal to the destination width
        /// still passes.
        /// </summary>
        protected bool IsDestRectInView(CRect rect, CImage destImage)
        {
            if (rect.right < 0) { return false; }
            if (rect.left > destImage.GetWidth()) { return false; }
            if (rect.bottom < 0) { return false; }
            if (rect.top > destImage.GetHeight()) { return false; }
            return true;
        }


        /// <summary>
        /// Globals.fNOTSET means draw normally. Any other value becomes the alpha scale in
        /// BlitImage's colour matrix.
        /// </summary>
        public float m_alphaLevel = Globals.fNOTSET;
        private CRect m_tmpSrcRect = new CRect();
        private CRect m_tmpDestRect = new CRect();
        /// <summary>
        /// Reused for every alpha blit, so no new matrix or attributes object is made per draw.
        /// </summary>
        private System.Drawing.Imaging.ColorMatrix m_colorMatrix = new ColorMatrix();
        private System.Drawing.Imaging.ImageAttributes m_imageAttrib = new ImageAttributes();
        
        public CImage()
        {
            CreatePensAndBrushesIfNotDoneYet();
        }
        /// <summary>
        /// A source with zero width or height yields an image with no bitmap. Otherwise the pixels
        /// are copied by an unscaled blit at (0,0), which also applies the source's transparency
        /// key to the source's own bitmap.
        /// </summary>
        public CImage(CImage src)
        {
            if (src.m_width > 0 && src.m_height > 0)
            {
                Create(src.m_width, src.m_height, src.m_bpp);
                m_transparentColour = src.m_transparentColour;
                src.BlitOntoDest(this, 0, 0);
            }
            CreatePensAndBrushesIfNotDoneYet();
        }
        /// <summary>
        /// Releases the GDI+ bitmap through Destroy if it has not been released already.
        /// </summary>
        ~CImage() { Destroy(); }
        /// <summary>
        /// Runs its body only while m_buttonBorderPen is null. The brushes are built first; the
        /// grey pen is assigned last and marks setup as done.
        /// </summary>
        protected static void CreatePensAndBrushesIfNotDoneYet()
        {
            if (m_buttonBorderPen == null)
            {
                MakeMenuButtonFadeBrushes();

                m_tmpColour.SetCol(128, 128, 128);
                m_buttonBorderPen = new System.Drawing.Pen(CImage.ColourToColor(m_tmpColour));

            }
        }
        public static System.Drawing.Rectangle CRectToRectangle(CRect crect)
        {
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(crect.left, crect.top, crect.Width(), crect.Height());
            return rect;
        }
        /// <summary>
        /// Fade shades step by 12 in red and green, from 128 to 236, with blue fixed at 255, so
        /// index 3 is (164,164,255). Grey shades step by 6, from 64 to 88, over indexes 0..4.
        /// Indexes 5..9 reuse 4..0, so index 5 is 88 and index 9 is 64.
        /// </summary>
        public static void MakeMenuButtonFadeBrushes()
        {
            for (Int32 i = 0; i < 10; i++)
            {
                int j = 12;
                Colour tmp = new Colour(128 + i * j, 128 + i * j, 255);
                m_fadeBrush[i] = new SolidBrush(CImage.ColourToColor(tmp));
            }
            for (Int32 i = 0; i < 5; i++)
            {
                int j = 6;
                Colour tmp = new Colour(64 + i * j, 64 + i * j, 64 + i * j);
                m_alwaysChangingBrushArr[i] = new SolidBrush(CImage.ColourToColor(tmp));
            }
            for (Int32 i = 0; i < 5; i++)
            {
                // Shares the existing brush objects rather than creating new ones.
                m_alwaysChangingBrushArr[i + 5] = m_alwaysChangingBrushArr[4 - i];
            }
        }


        /// <summary>
        /// The whole of src is stretched to fill the new size.
        /// </summary>
        public static CImage Create32bitImageScaledToSize(CImage src, Int32 newWidth, Int32 newHeight)
        {
            CImage im = new CImage();
            im.m_transparentColour = src.m_transparentColour;
            im.Create(newWidth, newHeight, 32);
            src.BlitOntoAndFillDest(im);
            return im;
        }

        public bool IsNull()     {    return (m_Bitmap == null);   }
        /// <summary>
        /// Fills the whole bitmap. A new brush and Graphics are made and disposed on each call.
        /// </summary>
        public void ClearToColour(Colour colour)
        {
            System.Drawing.Color theColour = CImage.ColourToColor(colour);
            SolidBrush myBrush = new SolidBrush(theColour);
            Graphics myGraphics = Graphics.FromImage(m_Bitmap);
            myGraphics.FillRectangle(myBrush, 0, 0, GetWidth(), GetHeight());
            myGraphics.Dispose();
            myBrush.Dispose();
        }
        /// <summary>
        /// Only 32 bpp is supported. Any other value sets m_Bitmap to null and returns without
        /// changing m_width, m_height or m_bpp.
        /// </summary>
        public void Create(Int32 width, Int32 height, Int32 bpp)
        {
            if (bpp == 32)
            {
                m_Bitmap = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            }
            else
            {
                m_Bitmap = null;
                return;
            }
            
            m_width = width;
            m_height = height;
            m_bpp = bpp;
        }
        /// <summary>
        /// Any image the reference already held is destroyed first, so its bitmap is disposed at
        /// once rather than left to the finalizer.
        /// </summary>
        public static void NewAndCreateImage(ref CImage image, Int32 width, Int32 height, Int32 bpp)
        {
            if (image != null)
            {
                image.Destroy();
                image = null;
            }
            image = new CImage();
            image.Create(width, height, bpp);
        }

        /// <summary>
        /// Can be called more than once: the null check skips a second dispose. The sizes reset to
        /// zero, so loops bounded by width and height do nothing afterwards.
        /// </summary>
        public void Destroy()
        {
            if (m_Bitmap != null)
            {
                m_Bitmap.Dispose();
                m_Bitmap = null;
            }
            m_width = 0;
            m_height = 0;
            m_bpp = 0;
        }
        public static void DestroyCImage(ref CImage im)
        {
            if (im != null) { im.Destroy(); }
            im = null;
        }
        public Int32 GetWidth()    {   return m_width; }
        public Int32 GetHeight()    {   return m_height; }
        public Int32 GetBPP()   {   return m_bpp;   }
        /// <summary>
        /// Returns a CImage even when the file fails to load, because LoadImage creates the object
        /// before it opens the file.
        /// </summary>
        public static CImage GetLoadedImage(String path)
        {
            CImage image = null;
            LoadImage(ref image, path);
            return image;
        }
        public static void LoadImage(ref CImage image, String path)
        {
            LoadImage(ref image, path, Globals.iNOTSET, Globals.iNOTSET, TRANSPARENTCOLOURblack);
        }

        public static void LoadImage(ref CImage image, String path, Int32 transparentColour)
        {
            LoadImage(ref image, path, Globals.iNOTSET, Globals.iNOTSET, transparentColour);
        }
        public static void LoadImage(ref CImage image, String path, Int32 newWidth, Int32 newHeight)
        {
            LoadImage(ref image, path, newWidth, newHeight, TRANSPARENTCOLOURblack);
        }
        /// <summary>
        /// Loads the file and redraws it, unscaled and at the top-left, onto a 32 bpp ARGB canvas
        /// of newWidth × newHeight. Either side that is Globals.iNOTSET takes the file's own size.
        /// The canvas is cleared to the transparency key colour first. Any exception is swallowed,
        /// leaving the image in whatever state it had reached.
        /// </summary>
        public static void LoadImage(ref CImage image, String path, Int32 newWidth, Int32 newHeight, Int32 transparentColour)
        { 
            try
            {
                if (image == null)
                {
                    image = new CImage();
                }
                image.m_transparentColour = transparentColour;

                // The path is resolved relative to the parent of the working directory.
                path = "../" + path;
            
                // A bitmap that the image already held is released once the file has loaded.
                System.Drawing.Bitmap oldBitmap = image.m_Bitmap;
                image.m_Bitmap = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(path);
                if (oldBitmap != null)
                {
                    oldBitmap.Dispose();
                }
                if (image.m_Bitmap == null)
                {
                    return;
                }
                image.m_width = image.m_Bitmap.Width;
                image.m_height = image.m_Bitmap.Height;
                switch (image.m_Bitmap.PixelFormat)
                {
                    case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
                        {
                            image.m_bpp = 8;
                        }
                        break;
                    case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                        {
                            image.m_bpp = 24;
                        }
                        break;
                        
                    case System.Drawing.Imaging.PixelFormat.Format32bppPArgb:
                    case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
                        {
                            image.m_bpp = 32;
                        }
                        break;
                    default: { image.m_bpp = 0; } break;
                }
                Int32 w = image.m_Bitmap.Width;
                Int32 h = image.m_Bitmap.Height;
                // A requested size crops or pads rather than scales. For example, a 100×50 file
                // loaded with newWidth 120 keeps its pixels and gains 20 background columns on the
                // right.
                if (newWidth != Globals.iNOTSET) { w = newWidth; }
                if (newHeight != Globals.iNOTSET) { h = newHeight; }
                System.Drawing.Bitmap pImage = new System.Drawing.Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                {
                    using (Graphics gr = Graphics.FromImage(pImage))
                    {
                      // Because the canvas is cleared to the key colour, any padding also becomes
                      // transparent when SetTransparentColour later runs MakeTransparent.
                      if(transparentColour == TRANSPARENTCOLOURwhite)
                        {
                            System.Drawing.Color whiteCol = CImage.ColourToColor(Colour.White());
                            gr.Clear(whiteCol);
                        }
                      else
                        {
                            System.Drawing.Color blackCol = CImage.ColourToColor(Colour.Black());
                            gr.Clear(blackCol);
                        }
                        gr.DrawImageUnscaled(image.m_Bitmap, 0, 0);
                    }
                    // The 32 bpp canvas of the requested size takes the place of the file's bitmap.
                    image.m_Bitmap.Dispose();
                    image.m_Bitmap = pImage;
                    image.m_width = w;
                    image.m_height = h;
                    image.m_bpp = 32;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Draws the whole image at its own size, with its top-left corner at (xpos, ypos).
        /// </summary>
        public void BlitAtCoords(CImage destImage, Int32 xpos, Int32 ypos)
        {
            Graphics gr = Graphics.FromImage(destImage.m_Bitmap);
            BlitOntoDest(destImage, 0, 0, this.GetWidth(), this.GetHeight(), xpos, ypos);
            gr.Dispose();
        }
        /// <summary>
        /// Fractional positions are truncated toward zero, so 3.7 becomes 3 and -3.7 becomes -3.
        /// </summary>
        public void BlitAtCoords(CImage destImage, double xpos, double ypos)
        {
            BlitAtCoords(destImage, (Int32)xpos, (Int32)ypos);
        }
        public void BlitOntoDest(CImage destImage, Int32 xpos, Int32 ypos)
        {
            Graphics gr = Graphics.FromImage(destImage.m_Bitmap);
            BlitOntoDest(destImage, 0, 0, this.GetWidth(), this.GetHeight(), xpos, ypos);
            gr.Dispose();
        }

        /// <summary>
        /// Copies the given region into a new image of the region's size, placed at its origin.
        /// </summary>
        public CImage CreateSubImage(Int32 srcX, Int32 srcY, Int32 srcWidth, Int32 srcHeight)
        {
            CImage im = new CImage();
            im.Create(srcWidth, srcHeight, m_bpp);
            BlitOntoDest(im, srcX, srcY, srcWidth, srcHeight, 0, 0);
            im.m_transparentColour = m_transparentColour;
            return im;
        }

        /// <summary>
        /// Keeps the aspect ratio. A 200×100 image asked for height 50 gets factor 0.5 and width
        /// 100. Widths are truncated, so a 201×100 image also gets width 100.
        /// </summary>
        public CImage CreateImageScaledToHeight(Int32 destHeight)
        {
            CRect srcRect = new CRect(0, 0, this.m_width, this.m_height);
            double scaleFactor = (double)(destHeight) / (double)(m_height);
            Int32 newWidth = (Int32)(m_width * scaleFactor);
            CRect destRect = new CRect(0, 0, newWidth, destHeight);
            CImage newImage = new CImage();
            newImage.Create(newWidth, destHeight, m_bpp);
            BlitImage(newImage, destRect, srcRect);
            newImage.m_transparentColour = m_transparentColour;
            return newImage;
        }
        /// <summary>
        /// Scales both sides by the same factor and truncates, so 0.5 turns 201×99 into 100×49.
        /// </summary>
        public CImage CreateImageScaledToHeight(double destHeightScale)
        {
            CRect srcRect = new CRect(0, 0, this.m_width, this.m_height);
            Int32 newWidth = (Int32)(m_width * destHeightScale);
            Int32 newHeight = (Int32)(m_height * destHeightScale);
            CRect destRect = new CRect(0, 0, newWidth, newHeight);
            CImage newImage = new CImage();
            newImage.Create(newWidth, newHeight, m_bpp);
            BlitImage(newImage, destRect, srcRect);
            newImage.m_transparentColour = m_transparentColour;
            return newImage;
        }

        /// <summary>
        /// Makes a copy and flips that copy's bitmap left to right in place.
        /// </summary>
        public CImage CreateMirroredCImage()
        {
            CImage im = CreateImageCopy();
            im.m_Bitmap.RotateFlip(RotateFlipType.RotateNoneFlipX);
            im.m_transparentColour = m_transparentColour;
            return im;
        }
        /// <summary>
        /// Draws into a new same-size image with bReverseClockwiseness set to true, so the angle
        /// reaches RotateAt unchanged. Any corners that rotate past the edges are cut off.
        /// </summary>
        public CImage CreateRotatedCImage(float angle)
        {
            CImage im = CreateImageWithSameSizeAndFormat();
            im.m_transparentColour = m_transparentColour;
            DrawRotatedImage(im, angle, 0, 0, true);
            return im;
        }
        /// <summary>
        /// Ensures MakeTransparent is applied at most once per image, lazily, before the first blit
        /// or rotated draw.
        /// </summary>
        protected bool m_bBeenMadeTransparent;
        protected void SetTransparentColour() {
            if (m_bBeenMadeTransparent == false)
            {
                m_bBeenMadeTransparent = true;
                ResetTransparentColour();
            }
        }
        /// <summary>
        /// MakeTransparent turns every pixel of the key colour fully transparent. Unlike
        /// SetTransparentColour, this applies every time it is called.
        /// </summary>
        public void ResetTransparentColour()
        {
            System.Drawing.Color transparent;
           if (m_transparentColour == TRANSPARENTCOLOURwhite)
            {
                transparent = CImage.ColourToColor(m_whiteColour);
            }
            else
            {
                transparent = CImage.ColourToColor(m_blackColour);
            }
           m_Bitmap.MakeTransparent(transparent);
        }

        public void DrawRotatedImage(CImage destImage, float angle, Int32 xpos, Int32 ypos)
        {
            DrawRotatedImage(destImage, angle, xpos, ypos, false);
        }
        /// <summary>
        /// GDI+ prepends RotateAt to the translation, so the image is rotated about its own centre
        /// first and then offset by (xpos, ypos). By default the angle is negated and shifted into
        /// 0..360: 90 becomes 270, and -30 becomes 30. With bReverseClockwiseness set, the angle is
        /// used as given.
        /// </summary>
        public void DrawRotatedImage(CImage destImage, float angle, Int32 xpos, Int32 ypos, bool bReverseClockwiseness)
        {
            SetTransparentColour();
           
            Matrix myMatrix = new Matrix();
            myMatrix.Translate(xpos, ypos);
            m_tmpPoint.X = (GetWidth() / 2);
            m_tmpPoint.Y = (GetHeight() / 2);
            float rotationAngle = Globals.fNOTSET;
            if (bReverseClockwiseness == false)
            {
                 rotationAngle = -angle;
                 if (rotationAngle < 0)
                 {
                     rotationAngle += 360;
                 }
            }
            else
            {
                rotationAngle = angle;
            }
          
            // m_tmpPoint holds the centre for RotateAt and is then reset to (0,0) as the draw
            // origin, so these steps must stay in this order.
            myMatrix.RotateAt(rotationAngle, m_tmpPoint);
            using (Graphics bitmapGraphics = Graphics.FromImage(destImage.m_Bitmap))
            {
               
                 bitmapGraphics.Transform = myMatrix;
               
                 m_tmpPoint.X = 0;
                 m_tmpPoint.Y = 0;
            bitmapGraphics.DrawImage(m_Bitmap, m_tmpPoint);

            }
            myMatrix.Dispose();
        }
        /// <summary>
        /// Aligns the mirror state, applies the transparency key, then stretches srcRect of this
        /// bitmap into destRect. When m_alphaLevel is set, the draw goes through the colour matrix.
        /// </summary>
        public void BlitImage(CImage destImage, CRect destRect, CRect srcRect, bool bTransparent, int mirroredState)
        {
            // Mirroring changes this image's own bitmap in place and is remembered in
            // m_lastMirroredState. Asking for the same state again causes no flip, and switching
            // from on back to off flips the pixels back. RotateNoneFlipNone leaves the pixels
            // unchanged.
            if (mirroredState != m_lastMirroredState)
            {
                m_Bitmap.RotateFlip(RotateFlipType.RotateNoneFlipX);
            }
            else
            {
                m_Bitmap.RotateFlip(RotateFlipType.RotateNoneFlipNone);
            }
            m_lastMirroredState = mirroredState;
            SetTransparentColour();
            using (Graphics bitmapGraphics = Graphics.FromImage(destImage.m_Bitmap))
            {
                Rectangle destRectangle = CRectToRectangle(destRect);
                    if (IsDestRectInView(destRect, destImage) == false) { return; }
                    Rectangle srcRectangle = CRectToRectangle(srcRect);
                        if (IsDestRectInView(destRect, destImage) == false) { return; }

                        if (m_alphaLevel != Globals.fNOTSET)
                        {

                            // Identity on the red, green and blue channels, with alpha scaled by
                            // m_alphaLevel; a value of 0.5 halves every pixel's opacity.
                            m_colorMatrix.Matrix00 = m_colorMatrix.Matrix11 = m_colorMatrix.Matrix22 =
                m_colorMatrix.Matrix44 = 1.0f;
                        m_colorMatrix.Matrix33 = m_alphaLevel;

                        m_imageAttrib.SetColorMatrix(m_colorMatrix);

                            bitmapGraphics.DrawImage(this.m_Bitmap, destRectangle,
                                srcRectangle.Left, srcRectangle.Top, srcRectangle.Width, srcRectangle.Height,
                            GraphicsUnit.Pixel, m_imageAttrib);
                    }
                        else
                        {
                        // A destination with zero or negative width or height draws nothing.
                        if (destRectangle.Width <= 0 || destRectangle.Height <= 0) { return; }

                        bitmapGraphics.DrawImage(m_Bitmap, destRectangle, srcRectangle, GraphicsUnit.Pixel);
                    }
            }

        }
        /// <summary>
        /// The fill is chosen by priority. A fading button uses m_fadeBrush[fadeImageIndex];
        /// otherwise a mouse-over or selected button uses dark blue; otherwise the grey brush
        /// m_alwaysChangingBrushArr[alwaysChangingColIndex] is used. Both indexes must be in 0..9.
        /// The grey outline is drawn last.
        /// </summary>
        public static void DrawButtonRect(CImage destImage, CRect destRect, bool bButtonIsFading, int fadeImageIndex, bool bMouseOver, int alwaysChangingColIndex, bool bShouldRemainSelected)
        {
            CreatePensAndBrushesIfNotDoneYet();
            using (Graphics bitmapGraphics = Graphics.FromImage(destImage.m_Bitmap))
            {
                if (bButtonIsFading)
                {
                    SolidBrush fadeBrush = CImage.m_fadeBrush[fadeImageIndex];
                    bitmapGraphics.FillRectangle(fadeBrush, CRectToRectangle(destRect));
                }
                else if (bMouseOver || bShouldRemainSelected)
                {
                    bitmapGraphics.FillRectangle(CImage.m_mouseOverButtonBrush, CRectToRectangle(destRect));
                }
                else
                {
                    SolidBrush alwaysChangingBrush = m_alwaysChangingBrushArr[alwaysChangingColIndex];
                    bitmapGraphics.FillRectangle(alwaysChangingBrush, CRectToRectangle(destRect));
                }
                CImage.DrawRectOutline(destImage, destRect);
            }
        }
        /// <summary>
        /// The lines run exactly through the given corners, so the right and bottom edges lie on
        /// those coordinates. Needs m_buttonBorderPen, which any CImage constructor or
        /// DrawButtonRect creates.
        /// </summary>
        public static void DrawRectOutline(CImage destImage, CRect destRect)
        {
            using (Graphics bitmapGraphics = Graphics.FromImage(destImage.m_Bitmap))
            {
                bitmapGraphics.DrawLine(m_buttonBorderPen, destRect.left, destRect.top, destRect.right, destRect.top);
                bitmapGraphics.DrawLine(m_buttonBorderPen, destRect.right, destRect.top, destRect.right, destRect.bottom);
                bitmapGraphics.DrawLine(m_buttonBorderPen, destRect.right, destRect.bottom, destRect.left, destRect.bottom);
                bitmapGraphics.DrawLine(m_buttonBorderPen, destRect.left, destRect.bottom, destRect.left, destRect.top);
            }
        }
        /// <summary>
        /// Rotating by 180° and then flipping horizontally turns the image upside down, in place.
        /// </summary>
        public static void FlipImage(ref CImage image, ref CImage tmpImage)
        {
            image.m_Bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
        }      
        /// <summary>
        /// Coordinates must lie inside the bitmap, since they go straight to Bitmap.GetPixel.
        /// </summary>
        protected Colour GetPixel(Int32 x, Int32 y)
        {
            System.Drawing.Color col = m_Bitmap.GetPixel(x, y);
            return Colour.ColorToColour(col);

        }
        protected void SetPixel(Int32 x, Int32 y, Colour colour)
        {
            System.Drawing.Color theColour = CImage.ColourToColor(colour);
            m_Bitmap.SetPixel(x, y, theColour);
        }
        /// <summary>
        /// Writes into the caller's Colour instead of returning a new one, so a loop can reuse a
        /// single object.
        /// </summary>
        protected void GetPixel(Int32 x, Int32 y, Colour colour)
        {
            System.Drawing.Color col = m_Bitmap.GetPixel(x, y);
            colour.red = col.R;
            colour.green = col.G;
            colour.blue = col.B;
        }
        protected static void SetColour(ref Colour col, Int32 red, Int32 green, Int32 blue)
        {
            col.red = red; col.green = green; col.blue = blue;
        }
        public void CreateOpenGLversionOfCImage()
        {
        }

        /// <summary>
        /// Reads the pixels as 32bppRgb into one Int32 per pixel, row by row. For this format the
        /// stride is width × 4, so the array length is width × height. On a little-endian machine
        /// each value holds red in bits 16-23, green in bits 8-15 and blue in bits 0-7.
        /// </summary>
        internal Int32[] BmpToBytes_Unsafe(System.Drawing.Bitmap bmp)
        {
            BitmapData data = bmp.LockBits(new Rectangle(new Point(), bmp.Size), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            int byteCount = data.Stride * bmp.Height;
            byte[] result2 = new byte[byteCount];
            Marshal.Copy(data.Scan0, result2, 0, byteCount);
            bmp.UnlockBits(data);

            Int32[] result = CImage.GetIntArrayFromByteArray(result2);
            return result;
        }
        /// <summary>
        /// The byte length must be a multiple of 4. With 6 bytes, the second ToInt32 would need
        /// bytes 4..7 and throw. Byte order follows the machine, as BitConverter does.
        /// </summary>
        public static Int32[] GetIntArrayFromByteArray(byte[] byteArray)
        {
            Int32 arrayLen = byteArray.Length / 4;
            Int32[] intArray = new Int32[arrayLen];
            for (Int32 i = 0; i < byteArray.Length; i += 4)
            {
                intArray[i / 4] = BitConverter.ToInt32(byteArray, i);
            }
            return intArray;
        }
        /// <summary>
        /// The inverse of GetIntArrayFromByteArray, writing 4 bytes per value in the same machine
        /// byte order.
        /// </summary>
        public static Byte[] GetByteArrayFromIntArray(Int32[] intArray)
        {
            Byte[] byteArray = new Byte[intArray.Length * 4];
            for (int i = 0; i < intArray.Length; i++)
                Array.Copy(BitConverter.GetBytes(intArray[i]), 0, byteArray, i * 4, 4);
            return byteArray;
        }

        /// <summary>
        /// Alpha is always 255. Components outside 0..255 make Color.FromArgb throw
        /// ArgumentException.
        /// </summary>
        public static Color ColourToColor(Colour colour)
        {
            Color c = Color.FromArgb(colour.red, colour.green, colour.blue);
            return c;
        }
        /// <summary>
        /// Each channel becomes (value + offset) × scale, clamped to 0..255. For example, red 100
        /// with offset 20 and scale 1.5 gives 180, while red 200 gives 330, which is clamped to
        /// 255. Pixels with any channel equal to 0 are skipped, so pure black stays unchanged.
        /// </summary>
        public static void ShadeImage(CImage originalImage, ShadedImageColour shadeSettings)
        {
                double r = shadeSettings.m_redScale;
                double g = shadeSettings.m_greenScale;
                double b = shadeSettings.m_blueScale;
                double or = shadeSettings.m_redOffset;
                double og = shadeSettings.m_greenOffset;
                double ob = shadeSettings.m_blueOffset;
                Colour col = new Colour();
                Colour newCol = new Colour();
                for (Int32 y = 0; y < originalImage.GetHeight(); y++)
                {
                    for (Int32 x = 0; x < originalImage.GetWidth(); x++)
                    {
                        originalImage.GetPixel(x,y,col);
                        if (col.red != 0 && col.green != 0 && col.blue != 0)
                        {
                            Int32 nr = (Int32)(((double)col.red+or) * r);
                            Int32 ng = (Int32)(((double)col.green+og) * g);
                            Int32 nb = (Int32)(((double)col.blue+ob) * b);
                            if (nr < 0) { nr = 0; }
                            if (nr > 255) { nr = 255; }
                            if (ng < 0) { ng = 0; }
                            if (ng > 255) { ng = 255; }
                            if (nb < 0) { nb = 0; }
                            if (nb > 255) { nb = 255; }
                            newCol.SetCol(nr,ng,nb);
                            originalImage.SetPixel(x,y,newCol);
                        }
                    }
                }
        }


    }
}
