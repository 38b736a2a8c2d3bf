/*
 * Runs each PngHelp routine against images in an image folder under the application base directory
 * and writes each result beside its input. The white-filled noTransparent.png made by the first
 * call is the input of most later conversions, so that call must run first. The transparent
 * original is converted too, so the two results can be compared.
 */
using System;

namespace PngTest
{
    class Program
    {
        static void Main(string[] args)
        {
            // All paths below are built from the application base directory plus image/; that
            // folder and transparent.png must exist before the program runs.
            string fileDir = string.Format("{0}image/", AppDomain.CurrentDomain.BaseDirectory);
            //给透明图片添加白色底纹
            string transparentPngPath = System.IO.Path.Combine(fileDir, "transparent.png");
            string noTransparentPngPath = System.IO.Path.Combine(fileDir, "noTransparent.png");
            PngHelp.AddBlankBaseMap(transparentPngPath, noTransparentPngPath);
            

            //网络下载PNG
            string urlPngPath = System.IO.Path.Combine(fileDir, "url.png");
            // Needs network access; a failed download throws and ends the program before any of
            // the conversions below.
            PngHelp.GetImageByURL("http://images.example/dealer/brandgroup/m/389.png", urlPngPath);
            

            //转gif、bmp、jpg
            string changeJpg = System.IO.Path.Combine(fileDir, "changeJpg.jpg");
            PngHelp.GeneralPngChange(noTransparentPngPath, changeJpg, ImageFormatenmu.jpg);

            string changeBmp = System.IO.Path.Combine(fileDir, "changeBmp.bmp");
            PngHelp.GeneralPngChange(noTransparentPngPath, changeBmp, ImageFormatenmu.bmp);

            string changeGif = System.IO.Path.Combine(fileDir, "changeGif.gif");
            PngHelp.GeneralPngChange(noTransparentPngPath, changeGif, ImageFormatenmu.gif);
            string changeNewJpg = System.IO.Path.Combine(fileDir, "changeNewJpg.jpg");
            // Converting the transparent original directly lets its result be compared with
            // changeJpg.jpg, which was made from the white-filled copy.
            PngHelp.GeneralPngChange(transparentPngPath, changeNewJpg, ImageFormatenmu.jpg);

            string changeJpg0 = System.IO.Path.Combine(fileDir, "changeJpg0.jpg");
            // The same source is saved at quality 0, 50 and 100 to compare file size and loss.
            PngHelp.GeneralPngToJpg(noTransparentPngPath, changeJpg0, 0);

            string changeJpg50 = System.IO.Path.Combine(fileDir, "changeJpg50.jpg");
            PngHelp.GeneralPngToJpg(noTransparentPngPath, changeJpg50, 50);

            string changeJpg100 = System.IO.Path.Combine(fileDir, "changeJpg100.jpg");
            PngHelp.GeneralPngToJpg(noTransparentPngPath, changeJpg100, 100);

            string highqualityJpgFromTrasparent = System.IO.Path.Combine(fileDir, "highqualityJpgFromTrasparent.jpg");
            string highqualityJpgFromNoTrasparent = System.IO.Path.Combine(fileDir, "highqualityJpgFromNoTrasparent.jpg");
            // Running both sources through white compositing lets its output be compared with the
            // plain conversions above.
            PngHelp.HighQualityPNGToJPG(transparentPngPath, highqualityJpgFromTrasparent);
            PngHelp.HighQualityPNGToJPG(noTransparentPngPath, highqualityJpgFromNoTrasparent);

            // Waits for a key so the console stays open after all files are written.
            Console.ReadKey();
        }
        



    }
}
