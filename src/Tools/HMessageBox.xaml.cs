/*
 * Code-behind of a WPF window that shows a message, an optional icon and a chosen set of buttons,
 * and keeps which button closed it. A caller sets the public properties, then SetControl copies
 * them onto the named controls; setting the properties alone never touches the controls. The
 * constructor sets Result to None, and Button_Click replaces it before closing.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace CommonFunc.Tools
{
    /// <summary>
    /// 自定义消息框窗口：CustomMessageBox设置文本、图标和按钮后以模式对话框显示
    /// </summary>
    public partial class HMessageBox : Window
    {
        public string MessageBoxText { get; set; }
        public string ImagePath { get; set; }
        public Visibility OkButtonVisibility { get; set; }
        public Visibility CancelButtonVisibility { get; set; }
        public Visibility YesButtonVisibility { get; set; }
        public Visibility NoButtonVisibility { get; set; }
        public CustomMessageBoxResult Result { get; set; }

        public HMessageBox()
        {
            InitializeComponent();
            Result = CustomMessageBoxResult.None;
        }

        /// <summary>
        /// 把文本、图标和按钮的可见性放到控件上
        /// </summary>
        public void SetControl()
        {
            txtMessage.Text = MessageBoxText;
            if (!string.IsNullOrEmpty(ImagePath))
            {
                imgIcon.Source = new BitmapImage(new Uri("pack://application:,,,/CommonFunc;component/" + ImagePath));
            }
            btnOk.Visibility = OkButtonVisibility;
            btnCancel.Visibility = CancelButtonVisibility;
            btnYes.Visibility = YesButtonVisibility;
            btnNo.Visibility = NoButtonVisibility;
        }

        /// <summary>
        /// 按钮的Tag是它给出的结果
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A button's Tag must be the name of a CustomMessageBoxResult member, such as "Yes",
            // which gives 6; any other text makes Enum.Parse throw.
            Result = (CustomMessageBoxResult)Enum.Parse(typeof(CustomMessageBoxResult), (string)((FrameworkElement)sender).Tag);
            Close();
        }
    }
}
