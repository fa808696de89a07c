/*
 * Adds a caption band to one side of a bitmap. The photo and the text styling live in fields that
 * are set through the constructor or the properties. Merge picks one of four builders by
 * TextLocation, and that builder makes a canvas larger than the photo by the band thickness on one
 * axis. Each builder fills the band with the background color, draws the text inside it and draws
 * the photo in the remaining area. SaveToFile writes the merged result as a JPEG at quality 100,
 * and it does nothing until Merge has stored a result, so Merge must be called first.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ImageMergingLib
{
    /// <summary>
    /// 描述文字所在的位置
    /// </summary>
    public enum TextLocation
    {
        /// <summary>
        /// 顶部
        /// </summary>
        Top,

        /// <summary>
        /// 左边
        /// </summary>
        Left, 

        /// <summary>
        /// 右边
        /// </summary>
        Right,

        /// <summary>
        /// 底部
        /// </summary>
        Botton
    };

    public class ImageMerging
    {
        private Bitmap m_photo;         //要加文字水印的图片
        private String m_text = String.Empty;           //图片上要加的文字水印
        private Font m_font;               //水印文字的字体
        private Color m_bkcolor;           //水印文字的背景颜色
        private Color m_frecolor;          //水印文字的字体颜色
        /// <summary>
        /// Band thickness in pixels. It is added to the height for Top and Botton and to the width
        /// for Left and Right, so for the side placements it acts as a width.
        /// </summary>
        private int m_bkheight;            //水印文字底色的高度
        private StringFormat m_strformat;  //水印文字的格式
        private TextLocation m_txtlocation;//文字位置
        /// <summary>
        /// Result of the latest Merge call; it stays null until Merge runs or when the location
        /// matches none of the four cases.
        /// </summary>
        private Bitmap m_newbmp;

        /// <summary>
        /// Leaves the photo, font and format null and the text empty. The builders read m_photo's
        /// size directly, so OrgPhoto must be set before Merge.
        /// </summary>
        public ImageMerging()
        {

        }
        /// <summary>
        /// Stores the references as given; txtHeight becomes the band thickness on whichever axis
        /// txtLoc selects.
        /// </summary>
        public ImageMerging(Bitmap photo, 
                            string text, 
                            Font font, 
                            Color bkcolor, 
                            Color frcolor, 
                            int txtHeight,
                            StringFormat format,
                            TextLocation txtLoc)
        {
            m_photo = photo;
            m_text = text;
            m_font = font;
            m_bkcolor = bkcolor;
            m_frecolor = frcolor;
            m_bkheight = txtHeight;
            m_strformat = format;
            m_txtlocation = txtLoc;
        }

        //要加文字水印的图片
        public Bitmap OrgPhoto
        {
            get { return m_photo; }
            set { m_photo = value; }
        }

        //水印文字
        public string Text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        //水印文字的字体
        public Font TextFont
        {
            get { return m_font; }
            set { m_font = value; }
        }

        //水印文字的背景颜色
        public Color TextBackColor
        {
            get { return m_bkcolor; }
            set { m_bkcolor = value; }
        }

        //水印文字的字体颜色
        public Color TextForeColor
        {
            get { return m_frecolor; }
            set { m_frecolor = value; }
        }

        //水印文字底色的高度
        public int TextImgHeight
        {
            get { return m_bkheight; }
            set { m_bkheight = value; }
        }

        //水印文字的格式
        public StringFormat TextFormat
        {
            get { return m_strformat; }
            set { m_strformat = value; }
        }

        public TextLocation TextLocation
        {
            get { return m_txtlocation; }
            set { m_txtlocation = value; }
        }

        /// <summary>
        /// Read-only; only Merge assigns it.
        /// </summary>
        public Bitmap NewBitmap
        {
            get { return m_newbmp; }
        }

        #region 顶部加文字水印
        private Bitmap BuildBmp_T()
        {
            // An 800x600 photo with a band of 40 gives an 800x640 canvas, with the band at y 0 to
            // 40.
            Bitmap bmp = new Bitmap(m_photo.Width, m_photo.Height + m_bkheight);
            // Matching the photo's DPI lets DrawImage with only a position draw the photo at its
            // own pixel size instead of rescaling it by the resolution ratio.
            bmp.SetResolution(m_photo.HorizontalResolution, m_photo.VerticalResolution);
            Graphics g = Graphics.FromImage(bmp);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

            //计算文字区域 
            RectangleF rect = new RectangleF(0, 0, bmp.Width, m_bkheight);
            SolidBrush sbrg = new SolidBrush(m_bkcolor);
            //用背景颜色填充文字区域 
            g.FillRectangle(sbrg, rect);
            //在指定位置画字符串 

            SolidBrush fbrush = new SolidBrush(m_frecolor);
            // The band is the layout rectangle, so the format's alignment places the text within
            // the band rather than within the whole canvas.
            g.DrawString(m_text, m_font, fbrush, rect, m_strformat);
            //在指定位置绘制原图片 
            g.DrawImage(m_photo, 0, m_bkheight);
            sbrg.Dispose();
            fbrush.Dispose();
            g.Dispose();
            return bmp;
        }
        #endregion

        #region 左边加文字水印
        private Bitmap BuildBmp_L()
        {
            // The band adds to the width: 800x600 with 40 gives 840x600, with the band at x 0 to
            // 40.
            Bitmap bmp = new Bitmap(m_photo.Width + m_bkheight, m_photo.Height);
            bmp.SetResolution(m_photo.HorizontalResolution, m_photo.VerticalResolution);
            Graphics g = Graphics.FromImage(bmp);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

            RectangleF rect = new RectangleF(0, 0, m_bkheight, bmp.Height);
            SolidBrush sbrg = new SolidBrush(m_bkcolor);
            g.FillRectangle(sbrg, rect);
            SolidBrush fbrush = new SolidBrush(m_frecolor);
            // Text is laid out horizontally inside this narrow vertical strip unless the given
            // format asks for vertical direction.
            g.DrawString(m_text, m_font, fbrush, rect, m_strformat); 
            // Offset by the band width, so the photo fills x 40 to 840 in the example above.
            g.DrawImage(m_photo, m_bkheight, 0);
            sbrg.Dispose();
            fbrush.Dispose();
            g.Dispose();
            return bmp;
        }
        #endregion

        #region 右边加文字水印
        private Bitmap BuildBmp_R()
        {
            Bitmap bmp = new Bitmap(m_photo.Width + m_bkheight, m_photo.Height);
            bmp.SetResolution(m_photo.HorizontalResolution, m_photo.VerticalResolution);
            Graphics g = Graphics.FromImage(bmp);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

            // The photo goes first at the origin; the band drawn next does not overlap it, so the
            // drawing order has no visible effect.
            g.DrawImage(m_photo, 0, 0);
            SolidBrush sbrg = new SolidBrush(m_bkcolor);
            SolidBrush fbrush = new SolidBrush(m_frecolor);
            // The band starts at the photo's right edge: an 800-wide photo with a band of 40 gives
            // a band from x 800 to 840.
            RectangleF rect = new RectangleF(m_photo.Width, 0, m_bkheight, bmp.Height);
            g.FillRectangle(sbrg, rect);
            g.DrawString(m_text, m_font, fbrush, rect, m_strformat); 
            sbrg.Dispose();
            fbrush.Dispose();
            g.Dispose();
            return bmp;
        }
        #endregion

        #region 底部加文字水印
        private Bitmap BuildBmp_B()
        {
            Bitmap bmp = new Bitmap(m_photo.Width, m_photo.Height + m_bkheight);
            bmp.SetResolution(m_photo.HorizontalResolution, m_photo.VerticalResolution);
            Graphics g = Graphics.FromImage(bmp);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

            g.DrawImage(m_photo, 0, 0);
            // The band starts at the photo's height, so a 600-high photo with a band of 40 gets a
            // band from y 600 to 640.
            RectangleF rect = new RectangleF(0, m_photo.Height, bmp.Width, m_bkheight);
            SolidBrush sbrg = new SolidBrush(m_bkcolor);
            SolidBrush fbrush = new SolidBrush(m_frecolor); 
            g.FillRectangle(sbrg, rect);
            g.DrawString(m_text, m_font, fbrush, rect, m_strformat);
            sbrg.Dispose();
            fbrush.Dispose();
            g.Dispose();
            return bmp;
        }
        #endregion

        /// <summary>
        /// 获取图片的格式信息
        /// </summary>
        /// <param name="format">包含格式信息的 System.Drawing.Imaging.ImageFormat 对象。</param>
        /// <returns>System.Drawing.Imaging.ImageCodecInfo 类。</returns>
        private ImageCodecInfo GetCodecInfo(ImageFormat format)
        {
            // Stays null when no installed encoder matches the format.
            ImageCodecInfo codecInfo = null;
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();

            // The loop does not break, so the last matching encoder is returned.
            foreach (ImageCodecInfo info in codecs)
            {
                if (info.FormatID.Equals(format.Guid))
                {
                    codecInfo = info;
                }
            }
            return codecInfo;
        }

        /// <summary>
        /// 合并图片
        /// </summary>
        public void Merge()
        {
            // The location is read at call time, so changing TextLocation and calling Merge again
            // rebuilds the image on the new side.
            switch (m_txtlocation)
            {
                case TextLocation.Top:
                    m_newbmp = BuildBmp_T();
                    break;
                case TextLocation.Left:
                    m_newbmp = BuildBmp_L();
                    break;
                case TextLocation.Right:
                    m_newbmp = BuildBmp_R();
                    break;
                case TextLocation.Botton:
                    m_newbmp = BuildBmp_B();
                    break;
                default:
                    // A value outside the four named members, such as an integer cast to
                    // TextLocation, leaves the result null, and SaveToFile then writes nothing.
                    m_newbmp = null;
                    break;
            }
        }

        /// <summary>
        /// 将合并后的图片保存到文件
        /// </summary>
        /// <param name="path">文件路径。</param>
        public void SaveToFile(string path)
        {
            // Returns without creating a file when Merge has not produced a bitmap.
            if (m_newbmp == null) return;
            try
            {
                // The output is always encoded as JPEG, whatever extension the path has.
                ImageCodecInfo imageCodecInfo = GetCodecInfo(ImageFormat.Jpeg);
                // Create an Encoder object based on the GUID 
                // for the Quality parameter category. 
                System.Drawing.Imaging.Encoder encoder = System.Drawing.Imaging.Encoder.Quality;

                // Create an EncoderParameters object. 
                // An EncoderParameters object has an array of EncoderParameter 
                // objects. In this case, there is only one 
                // EncoderParameter object in the array. 
                using EncoderParameters encoderParameters = new
                System.Drawing.Imaging.EncoderParameters(1);

                // JPEG quality runs from 0 to 100, so 100 asks for the least compression. The
                // value is a long because the Quality parameter takes a long.
                EncoderParameter encoderParameter = new
                System.Drawing.Imaging.EncoderParameter(encoder, 100L);
                encoderParameters.Param[0] = encoderParameter;
                
                m_newbmp.Save(path, imageCodecInfo, encoderParameters); 
            }
            catch
            {
                // A bare throw keeps the original stack trace. The catch adds no handling, so the
                // caller receives save failures such as a bad path unchanged.
                throw; 
            }
        }
    }
}
