/*
 * Turns System.Drawing bitmaps into WPF BitmapImage objects for ribbon icons by encoding them as
 * PNG into a MemoryStream and decoding that stream. GetBitmap converts the image at its own size.
 * GetBitmap32 and GetBitmap16 first rescale it with FixedSize and then make the top-left pixel's
 * colour transparent.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace LanvoNo.RibbonHelpers
{
    public class Images
    {
        // Convert Bitmap to BitmapSource
        public static BitmapImage GetBitmap(Bitmap image)
        {
            // PNG is used as the in-memory format. BitmapCacheOption.OnLoad makes the whole image
            // load into memory during EndInit.
            MemoryStream ms = new MemoryStream();
            image.Save(ms, ImageFormat.Png);
            BitmapImage biUri = new BitmapImage();
            biUri.BeginInit();
            biUri.CacheOption = BitmapCacheOption.OnLoad;
            biUri.StreamSource = ms;
            biUri.EndInit();
            return biUri;
        }

        public static BitmapImage GetBitmap32(Bitmap image)
        {
            // FixedSize returns a new 32×32 bitmap, so the caller's image is not changed.
            Bitmap newBMP = (Bitmap)FixedSize(image, 32, 32);
            
            // Make the image transparent
            Color bgColor = newBMP.GetPixel(0, 0);
            // Every pixel that exactly matches the top-left colour becomes transparent, including
            // matching pixels inside the icon. A source with no plain border colour therefore
            // loses real content.
            newBMP.MakeTransparent(bgColor);
            MemoryStream ms = new MemoryStream();
            newBMP.Save(ms, ImageFormat.Png);
            BitmapImage biUri = new BitmapImage();
            biUri.BeginInit();
            biUri.CacheOption = BitmapCacheOption.OnLoad;
            biUri.StreamSource = ms;
            biUri.EndInit();
            return biUri;
        }

        public static BitmapImage GetBitmap16(Bitmap image)
        {
            // Same steps as GetBitmap32, but at 16×16.
            Bitmap newBMP = (Bitmap)FixedSize(image, 16, 16);
            
            // Make the image transparent
            Color bgColor = newBMP.GetPixel(0, 0);
            newBMP.MakeTransparent(bgColor);
            MemoryStream ms = new MemoryStream();
            newBMP.Save(ms, ImageFormat.Png);
            BitmapImage biUri = new BitmapImage();
            biUri.BeginInit();
            biUri.CacheOption = BitmapCacheOption.OnLoad;
            biUri.StreamSource = ms;
            biUri.EndInit();
            return biUri;
        }

        /// <summary>
        /// Stretches the whole source to exactly Width×Height without keeping its aspect ratio. For
        /// example, a 64×48 source drawn into 32×32 is scaled by 0.5 horizontally and about 0.667
        /// vertically. The result is 24bpp with no alpha channel, so any source transparency is
        /// lost here. The 16 and 32 variants add transparency back with MakeTransparent.
        /// </summary>
        public static System.Drawing.Image FixedSize(System.Drawing.Image imgPhoto, int Width, int Height)
        {
            int sourceWidth = imgPhoto.Width;
            int sourceHeight = imgPhoto.Height;
            int sourceX = 0;
            int sourceY = 0;
            int destX = 0;
            int destY = 0;
            int destWidth = Width;
            int destHeight = Height;

            Bitmap bmPhoto = new Bitmap(Width, Height,
                PixelFormat.Format24bppRgb);

            // Copies the source DPI onto the new bitmap. This changes only the resolution
            // metadata, not the pixel size set above.
            bmPhoto.SetResolution(imgPhoto.HorizontalResolution,
                imgPhoto.VerticalResolution);

            Graphics grPhoto = Graphics.FromImage(bmPhoto);
            grPhoto.CompositingQuality = CompositingQuality.HighQuality;
            grPhoto.InterpolationMode = InterpolationMode.HighQualityBicubic;
            grPhoto.SmoothingMode = SmoothingMode.HighQuality;
            grPhoto.PixelOffsetMode = PixelOffsetMode.HighQuality;

            // Maps the full source rectangle, in pixels, onto the full destination rectangle. This
            // single call does all the scaling.
            grPhoto.DrawImage(imgPhoto,
                new Rectangle(destX, destY, destWidth, destHeight),
                new Rectangle(sourceX, sourceY, sourceWidth, sourceHeight),
                GraphicsUnit.Pixel);
            // Only the Graphics object is disposed. The returned bitmap belongs to the caller.
            grPhoto.Dispose();
            return bmPhoto;

        }

    }
}
