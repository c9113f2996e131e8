/*
 * The borderless, image-shaped main window with blocking fade-in and fade-out helpers; its mouse
 * dragging, menu and placement are handled in MainFormController.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Threading;


namespace proxy2
{
    /// <summary>
    /// メインウィンドウ
    /// </summary>
    public partial class MainForm : Form
    {
        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ウィンドウを徐々に表示する
        /// </summary>
        public void ShowBySlow()
        {
            // Opacity is zeroed before Show so the window never flashes opaque; the loop then
            // raises it by 0.1 every 50 ms, about 0.55 s in all.
            Opacity = 0;
            Show();
            for (int i = 0; i <= 10; i++)
            {
                Opacity = 0.1 * i;
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// ウィンドウを徐々に隠す
        /// </summary>
        public void HideBySlow()
        {
            for (int i = 10; i >= 0; i--)
            {
                Opacity = 0.1 * i;
                Thread.Sleep(50);
            }
            Hide();
        }

        /// <summary>
        /// 背景画像を設定する
        /// </summary>
        /// <param name="image"></param>
        public void SetBackground(Bitmap image)
        {
            // As in ConfirmForm, red becomes transparent in the bitmap and through
            // TransparencyKey, cutting the window to the image outline.
            image.MakeTransparent(Color.Red);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Size = image.Size;
            this.BackgroundImage = image;
            this.TransparencyKey = Color.Red;
            this.BackColor = Color.Red;
        }
    }
}
