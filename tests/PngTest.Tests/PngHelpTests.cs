/*
 * xUnit tests that run PngHelp conversions on a small generated PNG and then check the pixels,
 * format or size of what was written. Each test instance creates its own temporary directory in
 * the constructor and deletes it with everything in it in Dispose, so no two tests share files.
 * MakePng writes the common input, and the URL test serves that input from a one-shot HTTP
 * responder on a loopback socket.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace PngTest.Tests
{
    public class PngHelpTests : IDisposable
    {
        static readonly Color Clear = Color.FromArgb(0, 0, 0, 0);
        /// <summary>
        /// Alpha 128 blended over white gives roughly (255, 127, 127), which is the value
        /// HighQualityPNGToJPGBlendsOnWhite expects at its second sample point.
        /// </summary>
        static readonly Color HalfRed = Color.FromArgb(128, 255, 0, 0);
        static readonly Color Opaque = Color.FromArgb(255, 20, 90, 200);

        /// <summary>
        /// A fresh GUID per instance keeps the input and output paths of one test apart from any
        /// other test.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public PngHelpTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        // A 48x16 PNG in three 16-pixel bands: fully transparent, half-transparent red, and opaque
        // pixels checkered with black, so that JPEG quality changes the file's size.
        string MakePng()
        {
            string path = Path.Combine(dir, "in.png");
            using (Bitmap bitmap = new Bitmap(48, 16, PixelFormat.Format32bppArgb))
            {
                for (int x = 0; x < 48; x++)
                    for (int y = 0; y < 16; y++)
                        bitmap.SetPixel(x, y, x < 16 ? Clear : x < 32 ? HalfRed : (x + y) % 2 == 0 ? Opaque : Color.Black);
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        /// <summary>
        /// The tolerance of 12 per RGB channel absorbs lossy JPEG error. Alpha is not compared, and
        /// the failure message shows the actual colour.
        /// </summary>
        static void AssertNear(Color expected, Color actual)
        {
            Assert.True(Math.Abs(expected.R - actual.R) <= 12 && Math.Abs(expected.G - actual.G) <= 12
                && Math.Abs(expected.B - actual.B) <= 12, actual.ToString());
        }

        [Fact]
        public void AddBlankBaseMapWhitensOnlyFullyTransparentPixels()
        {
            string output = Path.Combine(dir, "noTransparent.png");
            PngHelp.AddBlankBaseMap(MakePng(), output);
            using (Bitmap result = new Bitmap(output))
            {
                // Only the fully transparent band should become white. The half-transparent band
                // must keep both its colour and its alpha, because ToArgb compares all four
                // channels.
                Assert.Equal(Color.White.ToArgb(), result.GetPixel(8, 8).ToArgb());
                Assert.Equal(HalfRed.ToArgb(), result.GetPixel(24, 8).ToArgb());
                Assert.Equal(Opaque.ToArgb(), result.GetPixel(40, 8).ToArgb());
            }
        }

        [Fact]
        public void GetImageByURLSavesTheServedFile()
        {
            byte[] body = File.ReadAllBytes(MakePng());
            // Port 0 lets the system pick a free port, which is then read back from LocalEndpoint
            // to build the URL.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    StreamReader reader = new StreamReader(stream);
                    // Discards request lines up to the blank line that ends the headers, then
                    // sends a minimal response whose Content-Length matches the body.
                    while (reader.ReadLine().Length > 0) { }
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(body, 0, body.Length);
                }
            });
            string saved = Path.Combine(dir, "url.png");
            PngHelp.GetImageByURL("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/m/389.png", saved);
            listener.Stop();
            Assert.Equal(body, File.ReadAllBytes(saved));
        }

        [Fact]
        public void GeneralPngChangeWritesEachFormatAndNothingForPng()
        {
            string input = MakePng();
            // The two arrays are parallel: kinds[i] must produce a file whose RawFormat Guid
            // equals formats[i].Guid.
            ImageFormatenmu[] kinds = { ImageFormatenmu.jpg, ImageFormatenmu.bmp, ImageFormatenmu.gif };
            ImageFormat[] formats = { ImageFormat.Jpeg, ImageFormat.Bmp, ImageFormat.Gif };
            for (int i = 0; i < kinds.Length; i++)
            {
                string output = Path.Combine(dir, "change." + kinds[i]);
                PngHelp.GeneralPngChange(input, output, kinds[i]);
                using (Image image = Image.FromFile(output))
                    Assert.Equal(formats[i].Guid, image.RawFormat.Guid);
            }
            string png = Path.Combine(dir, "change.png");
            PngHelp.GeneralPngChange(input, png, ImageFormatenmu.png);
            // For the png kind, GeneralPngChange is expected to write no output at all.
            Assert.False(File.Exists(png));
        }

        [Fact]
        public void GeneralPngToJpgQualityZeroIsSmallerThanHundred()
        {
            string input = MakePng(), low = Path.Combine(dir, "q0.jpg"), high = Path.Combine(dir, "q100.jpg");
            PngHelp.GeneralPngToJpg(input, low, 0);
            PngHelp.GeneralPngToJpg(input, high, 100);
            // The checkered band gives the encoder fine detail, so the file saved at quality 0
            // should be strictly smaller than the one saved at quality 100.
            Assert.True(new FileInfo(low).Length < new FileInfo(high).Length);
        }

        [Fact]
        public void HighQualityPNGToJPGBlendsOnWhite()
        {
            string output = Path.Combine(dir, "high.jpg");
            PngHelp.HighQualityPNGToJPG(MakePng(), output);
            using (Bitmap result = new Bitmap(output))
            {
                AssertNear(Color.White, result.GetPixel(8, 8));
                AssertNear(Color.FromArgb(255, 127, 127), result.GetPixel(24, 8));
            }
        }
    }
}
