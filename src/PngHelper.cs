/*
 * Converts PNG images on disk with System.Drawing: it fills fully transparent pixels with white,
 * re-encodes to BMP, GIF or JPEG, saves JPEG at a chosen quality, and composites onto white before
 * JPEG encoding. It can also download a file from a URL. Each method opens its own source, writes
 * one output file and disposes its bitmaps, so calls share no state. Only the JPEG-quality path
 * goes through the private codec lookup.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Net;

namespace PngTest
{
    public class PngHelp
    {
        /// <summary>
        /// 为png透明图片添加底纹
        /// </summary>
        /// <param name="pngFilePath"></param>
        /// <param name="savePngFilePath"></param>
        public unsafe static void AddBlankBaseMap(string pngFilePath, string savePngFilePath)
        {
            using (Bitmap bitmap = new Bitmap(pngFilePath))
            {
                int width = bitmap.Width, height = bitmap.Height;

                using (Bitmap saveBitmap = new Bitmap(bitmap.Width, bitmap.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                {
                    // Both bitmaps are locked as 32bpp ARGB, so each pixel is four bytes in B, G,
                    // R, A memory order whatever the source file's own format; the source lock is
                    // read-only and the target lock write-only.
                    BitmapData bmpData = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    BitmapData bmpDataSave = saveBitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    // Raw pointers need the method's unsafe modifier and a build with unsafe code
                    // enabled; they walk the locked buffers directly instead of calling GetPixel
                    // per pixel.
                    byte* bmpScan0 = (byte*)(bmpData.Scan0.ToPointer());
                    byte* bmpScanSave = (byte*)(bmpDataSave.Scan0.ToPointer());
                    int r, g, b, a;
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            b = *(bmpScan0);
                            g = *(bmpScan0 + 1);
                            r = *(bmpScan0 + 2);
                            a = *(bmpScan0 + 3);
                            // Only alpha 0 is replaced, with opaque white (all four bytes 255);
                            // any other alpha, e.g. 128, is copied unchanged, so half-transparent
                            // pixels stay half transparent.
                            if (a == 0)
                            {
                                *(bmpScanSave + 1) = 255;
                                *(bmpScanSave + 2) = 255;
                                *(bmpScanSave + 3) = 255;
                                *bmpScanSave = 255;
                            }
                            else
                            {
                                *(bmpScanSave + 1) = (byte)(g);
                                *(bmpScanSave + 2) = (byte)(r);
                                *(bmpScanSave + 3) = (byte)(a);
                                *(bmpScanSave) = (byte)(b);
                            }
                            bmpScan0 += 4;
                            bmpScanSave += 4;

                        }
                        // Stride is the byte length of one locked row, which may include padding;
                        // adding Stride minus width*4 after each row moves both pointers to the
                        // start of the next row. The source stride serves both buffers because
                        // they share size and format.
                        bmpScan0 += (bmpData.Stride - width * 4);
                        bmpScanSave += (bmpData.Stride - width * 4);
                    }
                    // Both locks must be released before Save, which needs the pixel data back in
                    // the bitmap.
                    bitmap.UnlockBits(bmpData);
                    saveBitmap.UnlockBits(bmpDataSave);
                    saveBitmap.Save(savePngFilePath);
                }
            }

        }

        /// <summary>
        /// Writes the response body from url to savePath; WebClient throws on a network or HTTP
        /// failure and nothing here catches it.
        /// </summary>
        public static void GetImageByURL(string url, string savePath)
        {
            using (WebClient client = new WebClient())
            {
                client.DownloadFile(url, savePath);
            }
        }

        /// <summary>
        /// Png转普通图片
        /// </summary>
        /// <param name="pngFilePath"></param>
        /// <param name="saveFilePath"></param>
        /// <param name="imageFromat"></param>
        public static void GeneralPngChange(string pngFilePath, string saveFilePath, ImageFormatenmu imageFromat)
        {
            using (Bitmap bitmap = new Bitmap(pngFilePath))
            {
                // Values without a case, such as png, match nothing and no file is written.
                switch (imageFromat)
                {
                    case ImageFormatenmu.bmp: bitmap.Save(saveFilePath, ImageFormat.Bmp); break;
                    case ImageFormatenmu.gif: bitmap.Save(saveFilePath, ImageFormat.Gif); break;
                    case ImageFormatenmu.jpg: bitmap.Save(saveFilePath, ImageFormat.Jpeg); break;
                }
            }
        }

        /// <summary>
        /// png转jpg
        /// </summary>
        /// <param name="pngFilePath"></param>
        /// <param name="saveFilePath"></param>
        /// <param name="percentage">品质</param>
        public static void GeneralPngToJpg(string pngFilePath, string saveFilePath, long percentage)
        {
            using (Bitmap bitmap = new Bitmap(pngFilePath))
            {
                // The JPEG codec is needed because Save only accepts encoder parameters together
                // with an explicit codec.
                ImageCodecInfo possibleEncoder = GetEncoder(ImageFormat.Jpeg);
                System.Drawing.Imaging.Encoder enc = System.Drawing.Imaging.Encoder.Quality;
                using (EncoderParameters eps = new EncoderParameters(1))
                {
                    // Quality is a long on the JPEG encoder's 0–100 scale, where lower values give
                    // smaller files with more loss; Program tries 0, 50 and 100.
                    EncoderParameter ep = new EncoderParameter(enc, percentage);
                    eps.Param[0] = ep;
                    bitmap.Save(saveFilePath, possibleEncoder, eps);
                }
            }
        }

        private static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo codec in codecs)
            {
                // Matches by format GUID and returns null when no listed codec has it.
                if (codec.FormatID == format.Guid) return codec;
            }
            return null;
        }

        /// <summary>
        /// PNG解决图片转成JPG产生的绿边问题
        /// </summary>
        /// <param name="pngFilePath"></param>
        /// <param name="jpgFilePath"></param>
        public static void HighQualityPNGToJPG(string pngFilePath, string jpgFilePath)
        {
            using (System.Drawing.Image pngImage = System.Drawing.Image.FromFile(pngFilePath))
            {
                int width = pngImage.Width, height = pngImage.Height;
                // The new Bitmap defaults to 32bpp ARGB and stays fully transparent until it is
                // cleared.
                using (System.Drawing.Image jpgimg = new Bitmap(width, height))
                using (Graphics g = Graphics.FromImage(jpgimg))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    // Filling with white first and then drawing the PNG over it blends every
                    // transparent or partly transparent pixel against white, so the JPEG, which
                    // keeps no alpha, shows white there; e.g. a black pixel at alpha 128 lands
                    // near mid-grey.
                    g.Clear(Color.White);
                    // Equal source and target rectangles in pixel units draw at 1:1, so the
                    // image's DPI setting cannot rescale it.
                    g.DrawImage(pngImage, new Rectangle(0, 0, width, height), new Rectangle(0, 0, width, height), GraphicsUnit.Pixel);
                    jpgimg.Save(jpgFilePath, ImageFormat.Jpeg);
                }
            }
        }

    }
    /// <summary>
    /// Selects the target format in GeneralPngChange, where png has no branch.
    /// </summary>
    public enum ImageFormatenmu
    {
        jpg = 0,
        gif = 1,
        bmp = 2,
        png = 3
    }
}
