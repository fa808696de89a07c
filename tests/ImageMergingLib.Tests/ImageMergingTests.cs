/*
 * Tests ImageMerging on an 80x60 red photo with a white "W" on a blue 40-pixel band. The tests
 * check the merged bitmap's size and pixels for each location, and how SaveToFile behaves when it
 * writes, when there is nothing to write and when the write fails. Top and Botton add 40 to the
 * height, giving 80x100, while Left and Right add 40 to the width, giving 120x60.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ImageMergingLib;
using Xunit;

namespace ImageMergingLib.Tests
{
    public class ImageMergingTests
    {
        // 80x60 red photo; a photo in memory gets a DPI, as one loaded from a file has.
        private static Bitmap MakePhoto()
        {
            Bitmap photo = new Bitmap(80, 60);
            photo.SetResolution(96, 96);
            using (Graphics g = Graphics.FromImage(photo))
            {
                g.Clear(Color.Red);
            }
            return photo;
        }

        private static StringFormat Centred()
        {
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            return format;
        }

        private static ImageMerging MakeMerging(TextLocation location)
        {
            return new ImageMerging(MakePhoto(), "W", new Font(FontFamily.GenericSansSerif, 20, FontStyle.Bold),
                                    Color.Blue, Color.White, 40, Centred(), location);
        }

        private static bool Near(Color actual, Color expected)
        {
            // Each RGB channel may differ by at most 7, so colours shifted slightly by drawing
            // still match; alpha is not compared.
            return Math.Abs(actual.R - expected.R) < 8 && Math.Abs(actual.G - expected.G) < 8
                && Math.Abs(actual.B - expected.B) < 8;
        }

        // The band rectangle and the photo pixel next to it: no gap lies between them.
        [Theory]
        [InlineData(TextLocation.Top, 80, 100, 0, 0, 80, 40, 40, 40)]
        [InlineData(TextLocation.Left, 120, 60, 0, 0, 40, 60, 40, 30)]
        [InlineData(TextLocation.Right, 120, 60, 80, 0, 40, 60, 79, 30)]
        [InlineData(TextLocation.Botton, 80, 100, 0, 60, 80, 40, 40, 59)]
        public void Merge_BuildsBandWithTextBesidePhoto(TextLocation location, int width, int height,
                                                        int bandX, int bandY, int bandW, int bandH,
                                                        int photoX, int photoY)
        {
            // Sets up through the parameterless constructor and the property setters rather than
            // the full constructor used by MakeMerging.
            ImageMerging merging = new ImageMerging();
            merging.OrgPhoto = MakePhoto();
            merging.Text = "W";
            merging.TextFont = new Font(FontFamily.GenericSansSerif, 20, FontStyle.Bold);
            merging.TextBackColor = Color.Blue;
            merging.TextForeColor = Color.White;
            merging.TextImgHeight = 40;
            merging.TextFormat = Centred();
            merging.TextLocation = location;

            merging.Merge();

            Bitmap bmp = merging.NewBitmap;
            Assert.Equal(new Size(width, height), bmp.Size);
            // The band's first and last corner pixels must be blue, so the band fills exactly
            // bandW by bandH.
            Assert.True(Near(bmp.GetPixel(bandX, bandY), Color.Blue));
            Assert.True(Near(bmp.GetPixel(bandX + bandW - 1, bandY + bandH - 1), Color.Blue));
            // The photo pixel touches the band, so no gap lies between them: for Right the band
            // starts at x 80 and the photo's last column is 79; for Top the band ends at row 39
            // and the photo starts at row 40.
            Assert.True(Near(bmp.GetPixel(photoX, photoY), Color.Red));
            bool textFound = false;
            // Scans the band inside its one-pixel border; any white pixel there shows the text was
            // drawn.
            for (int x = bandX + 1; x < bandX + bandW - 1; x++)
                for (int y = bandY + 1; y < bandY + bandH - 1; y++)
                    textFound |= Near(bmp.GetPixel(x, y), Color.White);
            Assert.True(textFound);
        }

        [Fact]
        public void SaveToFile_WritesJpegAtQuality100WhateverTheExtension()
        {
            ImageMerging merging = MakeMerging(TextLocation.Botton);
            merging.Merge();
            // The .png extension checks that the format does not follow the file name.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            string plain = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");
            try
            {
                merging.SaveToFile(path);
                // A reference file written at the encoder's default quality, compared by size
                // below.
                merging.NewBitmap.Save(plain, ImageFormat.Jpeg);

                using (Image saved = Image.FromFile(path))
                {
                    Assert.Equal(ImageFormat.Jpeg, saved.RawFormat);
                    Assert.Equal(new Size(80, 100), saved.Size);
                }
                // The encoder's default quality gives a smaller file than quality 100.
                Assert.True(new FileInfo(path).Length > new FileInfo(plain).Length);
            }
            finally
            {
                File.Delete(path);
                File.Delete(plain);
            }
        }

        [Theory]
        [InlineData(false, TextLocation.Top)]
        [InlineData(true, (TextLocation)9)]
        public void SaveToFile_WritesNothingWithoutMergedBitmap(bool merge, TextLocation location)
        {
            ImageMerging merging = MakeMerging(location);
            if (merge) merging.Merge();
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");

            merging.SaveToFile(path);

            Assert.Null(merging.NewBitmap);
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void SaveToFile_PassesSaveErrorToCaller()
        {
            ImageMerging merging = MakeMerging(TextLocation.Top);
            merging.Merge();
            // A fresh GUID folder does not exist, so the save fails and the exception must reach
            // the caller unchanged.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "out.jpg");

            Assert.Throws<DirectoryNotFoundException>(() => merging.SaveToFile(path));
        }
    }
}
