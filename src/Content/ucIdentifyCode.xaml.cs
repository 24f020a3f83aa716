/*
 * Generates a random alphanumeric verification code and shows it as an image on
 * IdentifyCodeCanvas, with gray noise dots drawn over it. Both constructors and Refresh go through
 * Create, which first stores a new code in IdentifyCode and then redraws the canvas from it, so
 * the stored code and the picture always match. IsVerified compares user input with the stored
 * code without regard to case. The refresh button regenerates the code.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace CaldeRia.Content
{
    /// <summary>
    /// 验证码
    /// </summary>
    public partial class ucIdentifyCode : UserControl
    {
        #region properties
        /// <summary>
        /// 验证码
        /// </summary>
        protected string IdentifyCode { get; set; }

        /// <summary>
        /// 验证码长度
        /// </summary>
        protected int WordLength { get; set; }
        #endregion

        #region ctor
        /// <summary>
        /// Defaults to a four-character code. InitializeComponent must run before Create, because
        /// drawing uses IdentifyCodeCanvas from the XAML.
        /// </summary>
        public ucIdentifyCode()
        {
            this.InitializeComponent();

            this.WordLength = 4;
            Create();
        }

        /// <summary>
        /// wordLength sets how many characters each generated code has; zero gives an empty code
        /// and an image holding only noise.
        /// </summary>
        public ucIdentifyCode(int wordLength)
        {
            this.InitializeComponent();

            this.WordLength = wordLength;
            Create();
        }
        #endregion

        #region methods
        /// <summary>
        /// 验证输入验证码是否正确
        /// </summary>
        /// <param name="input">输入验证码</param>
        /// <returns>正确返回true</returns>
        public bool IsVerified(string input)
        {
            // Case-insensitive, so a stored "aB3x" accepts "AB3X". input must not be null, since
            // ToLower is called on it.
            return this.IdentifyCode.ToLower() == input.ToLower();
        }

        /// <summary>
        /// 刷新验证码
        /// </summary>
        public void Refresh()
        {
            Create();
        }

        /// <summary>
        /// 创建验证码并显示出来
        /// </summary>
        protected void Create()
        {
            // The code is stored before drawing so that IsVerified checks exactly what the picture
            // shows.
            this.IdentifyCode = GetRandomIdentifyWords(this.WordLength);
            CreateIdentifyCodePicture(this.IdentifyCode);
        }

        #region Private Methods
        /// <summary>
        /// 获取随机的字符
        /// </summary>
        /// <param name="count">获取字符长度</param>
        /// <returns>随机数</returns>
        protected string GetRandomIdentifyWords(int count)
        {
            StringBuilder result = new StringBuilder();

            // The pool holds 62 symbols: 26 lowercase letters, 26 uppercase letters and 10 digits.
            // Characters may repeat within a code.
            List<string> words = new List<string>();
            for (char index = 'a'; index <= 'z'; index++)
                words.Add(index.ToString());
            for (char index = 'A'; index <= 'Z'; index++)
                words.Add(index.ToString());
            for (char index = '0'; index <= '9'; index++)
                words.Add(index.ToString());

            var random = new System.Random();

            for (int i = 0; i < count; i++)
            {
                // Next(62) returns 0 to 61, so any pool entry can be picked.
                int index = random.Next(words.Count());
                result.Append(words[index]);
            }

            return result.ToString();
        }

        /// <summary>
        /// 绘制验证码
        /// </summary>
        /// <param name="showWords">绘制验证码句子</param>
        protected void CreateIdentifyCodePicture(string showWords)
        {
            #region 颜色和随机数
            SolidColorBrush[] brushes = new SolidColorBrush[] { Brushes.Green,
                                                                   Brushes.Red,
                                                                   Brushes.Goldenrod,
                                                                   Brushes.SkyBlue};

            System.Random random = new System.Random();
            #endregion

            #region 创建DrawingVisual

            // Semi-transparent light gray background, with alpha 80 of 255.
            IdentifyCodeCanvas.Background = new SolidColorBrush(Color.FromArgb(80, 230, 230, 230));
            DrawingVisual vis = new DrawingVisual();
            DrawingContext dc = vis.RenderOpen();

            for (int i = 0; i < showWords.ToCharArray().Length; i++)
            {
                // Characters are drawn one at a time, 20 px apart in 20-point Verdana, so a
                // four-character code spans about 80 px. Each character gets one of the four
                // brushes through random.Next(100) % 4; a draw of 57 gives index 1, which is Red.
                dc.DrawText(new FormattedText(showWords.ToCharArray()[i].ToString(),
                                              System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                                              FlowDirection.LeftToRight,
                                              new Typeface("Verdana"),
                                              20,
                                              brushes[random.Next(100) % brushes.Length]),
                            new Point(20 * i, 0));
            }

            // The drawing context must be closed before the visual can be rendered into the
            // bitmap.
            dc.Close();

            // The bitmap is sized from the canvas's explicit Width and Height at 96 DPI, and text
            // past that width is clipped.
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)IdentifyCodeCanvas.Width,
                                                               (int)IdentifyCodeCanvas.Height,
                                                               96d,
                                                               96d,
                                                               PixelFormats.Pbgra32);
            bitmap.Render(vis);

            ImageSource imgSource = System.Windows.Media.Imaging.BitmapFrame.Create(bitmap);

            Image img = new Image();
            img.Stretch = Stretch.Fill;
            img.Source = imgSource;
            // Clearing first makes each refresh replace the previous image and noise instead of
            // stacking them. The image is added before the dots so the noise lies on top of the
            // text.
            IdentifyCodeCanvas.Children.Clear();
            IdentifyCodeCanvas.Children.Add(img);
            #endregion

            #region 绘制背景干扰噪点
            Random noiseRandom = new Random();

            double width = IdentifyCodeCanvas.Width;
            double height = IdentifyCodeCanvas.Height;

            // Draws one 1x1 gray rectangle per ten pixels of area at a random integer position; an
            // 80x30 canvas gets 240 dots.
            for (int i = 0; i < ((width * height) / 10); i++)
            {
                Rectangle shape = new Rectangle();
                Canvas.SetLeft(shape, noiseRandom.Next((int)width));
                Canvas.SetTop(shape, noiseRandom.Next((int)height));
                shape.Width = 1;
                shape.Height = 1;
                shape.Fill = Brushes.Gray;
                IdentifyCodeCanvas.Children.Add(shape);
            }
            #endregion
        }
        #endregion
        #endregion

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            Refresh();
        }
    }
}
