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
        protected int WordLenght { get; set; }
        #endregion

        #region ctor
        public ucIdentifyCode()
        {
            this.InitializeComponent();

            this.WordLenght = 4;
            Create();
        }

        public ucIdentifyCode(int wordLength)
        {
            this.InitializeComponent();

            this.WordLenght = wordLength;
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
            // The comparison ignores case, so "aB3x" matches "AB3X". A null input throws.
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
            // Each refresh replaces both the stored code and the picture, so any older image no
            // longer validates.
            this.IdentifyCode = GetRandomIdentifyWords(this.WordLenght);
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

            List<string> Words = new List<string>();
            // The pool holds 26 lowercase, 26 uppercase and 10 digits, 62 characters in all.
            // Because checking ignores case, 'a' and 'A' count as the same answer.
            for (char index = 'a'; index <= 'z'; index++)
                Words.Add(index.ToString());
            for (char index = 'A'; index <= 'Z'; index++)
                Words.Add(index.ToString());
            for (char index = '0'; index <= '9'; index++)
                Words.Add(index.ToString());

            // A time-seeded Random created twice within a short interval can repeat the same
            // sequence.
            var random = new System.Random();

            for (int i = 0; i < count; i++)
            {
                int index = random.Next(Words.Count());
                result.Append(Words[index]);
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
            SolidColorBrush[] Colors = new SolidColorBrush[] { Brushes.Green,
                                                                   Brushes.Red,
                                                                   Brushes.Goldenrod,
                                                                   Brushes.SkyBlue};

            System.Random random = new System.Random();
            #endregion

            #region 创建DrawingVisual

            Canvas Canvas = IdentifyCodeCanvas;
            Canvas.Background = new SolidColorBrush(Color.FromArgb(80, 230, 230, 230));
            DrawingVisual vis = new DrawingVisual();
            DrawingContext dc = vis.RenderOpen();

            // Each glyph sits 20 px to the right of the last. With the 80 px canvas only four
            // characters fit; any beyond that are clipped from the bitmap.
            for (int i = 0; i < showWords.ToCharArray().Length; i++)
            {
                dc.DrawText(new FormattedText(showWords.ToCharArray()[i].ToString(),
                                              System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                                              FlowDirection.LeftToRight,
                                              new Typeface("Verdana"),
                                              20,
                                              Colors[random.Next(100) % Colors.Length]),
                            new Point(20 * i, 0));
            }

            dc.Close();

            // The bitmap matches the canvas size at 96 DPI, so one bitmap pixel equals one
            // device-independent unit.
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)Canvas.Width,
                                                               (int)Canvas.Height,
                                                               96d,
                                                               96d,
                                                               PixelFormats.Pbgra32);
            bitmap.Render(vis);

            ImageSource imgSource = System.Windows.Media.Imaging.BitmapFrame.Create(bitmap);

            Image img = new Image();
            img.Stretch = Stretch.Fill;
            img.Source = imgSource;
            // The old image and noise are cleared first so that refreshes do not pile up children.
            Canvas.Children.Clear();
            Canvas.Children.Add(img);
            #endregion

            #region 绘制背景干扰噪点
            Random RandomSeed = new Random();

            double width = Canvas.Width;
            double height = Canvas.Height;

            // The noise count is the area divided by 10, so 80 × 25 / 10 gives 200 gray 1 px dots
            // drawn over the text.
            for (int i = 0; i < ((width * height) / 10); i++)
            {
                Rectangle shape = new Rectangle();
                Canvas.SetLeft(shape, RandomSeed.Next((int)width));
                Canvas.SetTop(shape, RandomSeed.Next((int)height));
                shape.Width = 1;
                shape.Height = 1;
                shape.Fill = Brushes.Gray;
                Canvas.Children.Add(shape);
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
