/*
 * Supplies ribbon images and icons by resource name once Initialize has stored a
 * ResourceManagerContext in static state shared by all callers; every public getter throws until
 * then. Each getter picks a path by runtime major version. Below 8 it reads a Bitmap or Icon from
 * the context's ResourceManager and converts bitmaps to 16 or 32 pixel PNG-backed images. At 8 and
 * above it loads a file named after the resource from the context's pack URI base and decodes it
 * at the requested size.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LanvoNo.Objects;

namespace LanvoNo.RibbonHelpers
{
    public static class RibbonImageProvider
    {
        private static ResourceManagerContext _context;
        private static bool _isInitialized;

        /// <summary>
        /// Calling again replaces the stored context, so later lookups use the most recent one.
        /// </summary>
        public static void Initialize(ResourceManagerContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            _context = context;
            _isInitialized = true;
        }

        public static Icon GetIcon(string imageName)
        {
            EnsureInitialized();

            if (!IsNet8OrLater())
            {
                return LoadIconFromLegacy(imageName);
            }

            return LoadIconFromPackUri(imageName);
        }

        public static ImageSource Get16(string imageName)
        {
            EnsureInitialized();

            if (!IsNet8OrLater())
            {
                return LoadFromLegacy(imageName, 16);
            }

            return LoadFromPackUri(imageName, 16);
        }

        public static ImageSource Get32(string imageName)
        {
            EnsureInitialized();

            if (!IsNet8OrLater())
            {
                return LoadFromLegacy(imageName, 32);
            }

            return LoadFromPackUri(imageName, 32);
        }

        private static ImageSource LoadFromLegacy(string imageName, int decodeSize)
        {
            // Yields null, not an exception, when the resource is missing or is not a Bitmap, and
            // the caller then gets a null image.
            Bitmap bitmap = _context.ResourceManager.GetObject(imageName) as Bitmap;
            if (bitmap == null)
            {
                return null;
            }

            if (decodeSize == 32)
            {
                return GetBitmap32(bitmap);
            }

            if (decodeSize == 16)
            {
                return GetBitmap16(bitmap);
            }

            // Reached only for sizes other than 16 and 32, and keeps the bitmap's native size.
            return GetBitmap(bitmap);
        }

        private static Icon LoadIconFromLegacy(string imageName)
        {
            return _context.ResourceManager.GetObject(imageName) as Icon;
        }

        private static ImageSource LoadFromPackUri(string imageName, int decodeSize)
        {
            // The address is PackUriResourceBase + name + ".png", so the base must already end
            // where the file name begins and form an absolute URI, or the constructor throws.
            Uri uri = new Uri(_context.PackUriResourceBase + imageName + ".png", UriKind.Absolute);
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = uri;
            // Setting both dimensions forces a square result, so a 256 by 256 source decoded for
            // Get16 ends up 16 by 16.
            image.DecodePixelWidth = decodeSize;
            image.DecodePixelHeight = decodeSize;
            // OnLoad reads the whole image during EndInit, and Freeze then makes it immutable so
            // it can be shared across threads.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            image.Freeze();
            return image;
        }

        private static Icon LoadIconFromPackUri(string imageName)
        {
            Uri uri = new Uri(_context.PackUriResourceBase + imageName + ".ico", UriKind.Absolute);
            Icon icon = null;
            // A resource that cannot be found makes this line throw rather than return a null
            // icon.
            using (Stream iconStream = Application.GetResourceStream(uri).Stream)
            {
                icon = new Icon(iconStream);
            }
            return icon;
        }

        private static void EnsureInitialized()
        {
            if (!_isInitialized)
            {
                throw new InvalidOperationException("RibbonImageProvider.Initialize(...) must be called before use.");
            }
        }

        private static bool IsNet8OrLater()
        {
            // Environment.Version reports 4 on .NET Framework, so Framework hosts and also .NET 5
            // to 7 take the resource manager path.
            return Environment.Version.Major >= 8;
        }
        private static BitmapImage GetIcon(Bitmap image)
        {
            MemoryStream ms = new MemoryStream();

            image.Save(ms, System.Drawing.Imaging.ImageFormat.Icon);

            BitmapImage BitImage = new BitmapImage();
            BitImage.BeginInit();
            BitImage.CacheOption = BitmapCacheOption.OnLoad;
            BitImage.StreamSource = ms;
            BitImage.EndInit();
            return BitImage;
        }

        private static BitmapImage GetBitmap(Bitmap image)
        {
            MemoryStream ms = new MemoryStream();

            image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);

            BitmapImage BitImage = new BitmapImage();
            BitImage.BeginInit();
            BitImage.CacheOption = BitmapCacheOption.OnLoad;
            BitImage.StreamSource = ms;
            BitImage.EndInit();
            return BitImage;
        }

        private static BitmapImage GetBitmap32(Bitmap image)
        {
            return ResizeBitmap(image, 32, 32);
        }

        private static BitmapImage GetBitmap16(Bitmap image)
        {
            return ResizeBitmap(image, 16, 16);
        }

        private static BitmapImage ResizeBitmap(Bitmap image, int width, int height)
        {
            // The drawn canvas has no alpha channel, so transparency is rebuilt by treating the
            // top-left pixel's colour as background; any other pixel of that exact colour also
            // becomes transparent.
            Bitmap img = (Bitmap)FixedSize(image, width, height);
            System.Drawing.Color color = img.GetPixel(0, 0);

            img.MakeTransparent(color);

            MemoryStream ms = new MemoryStream();

            img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);

            BitmapImage BitImage = new BitmapImage();
            BitImage.BeginInit();
            BitImage.CacheOption = BitmapCacheOption.OnLoad;
            BitImage.StreamSource = ms;
            BitImage.EndInit();
            return BitImage;
        }

        /// <summary>
        /// Stretches the whole source onto a width by height canvas without keeping aspect ratio,
        /// copying the source resolution so the DPI metadata matches.
        /// </summary>
        private static System.Drawing.Image FixedSize(System.Drawing.Image imgPhoto, int width, int height)
        {
            Bitmap bmPhoto = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            bmPhoto.SetResolution(imgPhoto.HorizontalResolution, imgPhoto.VerticalResolution);

            using (Graphics grPhoto = Graphics.FromImage(bmPhoto))
            {
                grPhoto.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                grPhoto.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                grPhoto.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                grPhoto.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                grPhoto.DrawImage(imgPhoto, new System.Drawing.Rectangle(0, 0, width, height), new System.Drawing.Rectangle(0, 0, imgPhoto.Width, imgPhoto.Height), System.Drawing.GraphicsUnit.Pixel);
            }

            return bmPhoto;
        }


    }
}
