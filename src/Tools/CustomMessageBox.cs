/*
 * Shows a modal HMessageBox dialog and returns the Result it holds afterwards. Each Show overload
 * sets the text and hides all four buttons. It then picks an image path and makes a set of buttons
 * visible, before calling SetControl and ShowDialog in that order. Only the three-argument
 * overload takes the buttons from its argument and catches exceptions, logging them through
 * LogHelper. The other two always show OK and Cancel and let exceptions reach the caller.
 */
using System;

namespace CommonFunc.Tools
{
    public class CustomMessageBox
    {
        public static CustomMessageBoxResult Show(string messageBoxText, CustomMessageBoxButton messageBoxButton,CustomMessageBoxIcon messageBoxImage)
        {
           

            // The dialog is created outside the try so its Result can still be read after a caught
            // exception.
            HMessageBox message = new HMessageBox();

            try
            {
                message.MessageBoxText = messageBoxText;

                // Every button starts hidden so each case below only has to reveal the ones it
                // needs.
                message.OkButtonVisibility = System.Windows.Visibility.Hidden;
                message.CancelButtonVisibility = System.Windows.Visibility.Hidden;
                message.YesButtonVisibility = System.Windows.Visibility.Hidden;
                message.NoButtonVisibility = System.Windows.Visibility.Hidden;

                // Question and Warning share alert.png; any other value leaves ImagePath unset.
                switch (messageBoxImage)
                {
                    case CustomMessageBoxIcon.Question://疑问
                        message.ImagePath = @"Resources/alert.png";
                        break;
                    case CustomMessageBoxIcon.Error://错误
                        message.ImagePath = @"Resources/Error.png";
                        break;
                    case CustomMessageBoxIcon.Warning://警告
                        message.ImagePath = @"Resources/alert.png";
                        break;
                    case CustomMessageBoxIcon.Success://成功
                        message.ImagePath = @"Resources/Success.png";
                        break;
                    default:
                        break;
                }

                // Example: YesNoCancel shows Yes, No and Cancel with OK hidden; a value outside
                // the four cases falls back to OK alone.
                switch (messageBoxButton)
                {
                    case CustomMessageBoxButton.OK:
                        message.OkButtonVisibility = System.Windows.Visibility.Visible;
                        break;
                    case CustomMessageBoxButton.OKCancel:
                        message.OkButtonVisibility = System.Windows.Visibility.Visible;
                        message.CancelButtonVisibility = System.Windows.Visibility.Visible;
                        break;
                    case CustomMessageBoxButton.YesNo:
                        message.YesButtonVisibility = System.Windows.Visibility.Visible;
                        message.NoButtonVisibility = System.Windows.Visibility.Visible;
                        break;
                    case CustomMessageBoxButton.YesNoCancel:
                        message.YesButtonVisibility = System.Windows.Visibility.Visible;
                        message.NoButtonVisibility = System.Windows.Visibility.Visible;
                        message.CancelButtonVisibility = System.Windows.Visibility.Visible;
                        break;
                    default:
                        message.OkButtonVisibility = System.Windows.Visibility.Visible;
                        break;
                }


                // SetControl is called only after all the properties above have been set.
                message.SetControl();
                message.ShowDialog();


            }
            catch (Exception ex)
            {
                LogHelper.instance.log.Error("调用弹出消息 异常：" + ex.Message);
            }
            
            // After a caught exception this is whatever Result the dialog holds, and the log entry
            // is the only sign of failure.
            return message.Result;
        }
        /// <summary>
        /// Text-only form: always the Success image with OK and Cancel, and no exception handling.
        /// </summary>
        public static CustomMessageBoxResult Show(string messageBoxText)
        {
            HMessageBox message = new HMessageBox();
            message.MessageBoxText = messageBoxText;

            message.OkButtonVisibility = System.Windows.Visibility.Hidden;
            message.CancelButtonVisibility = System.Windows.Visibility.Hidden;
            message.YesButtonVisibility = System.Windows.Visibility.Hidden;
            message.NoButtonVisibility = System.Windows.Visibility.Hidden;

            message.ImagePath = @"Resources/Success.png";
            
            message.OkButtonVisibility = System.Windows.Visibility.Visible;
            message.CancelButtonVisibility = System.Windows.Visibility.Visible;

            message.SetControl();
            message.ShowDialog();
            return message.Result;
        }
        /// <summary>
        /// 弹出消息
        /// </summary>
        /// <param name="messageBoxText"></param>
        /// <param name="messageBoxImage"></param>
        /// <returns></returns>
        public static CustomMessageBoxResult Show(string messageBoxText, CustomMessageBoxIcon messageBoxImage)
        {
            // The image is chosen as in the three-argument overload, but the buttons are always OK
            // and Cancel, whatever the icon.
            HMessageBox message = new HMessageBox();
            message.MessageBoxText = messageBoxText;

            message.OkButtonVisibility = System.Windows.Visibility.Hidden;
            message.CancelButtonVisibility = System.Windows.Visibility.Hidden;
            message.YesButtonVisibility = System.Windows.Visibility.Hidden;
            message.NoButtonVisibility = System.Windows.Visibility.Hidden;

            switch (messageBoxImage)
            {
                case CustomMessageBoxIcon.Question://疑问
                    message.ImagePath = @"Resources/alert.png";
                    break;
                case CustomMessageBoxIcon.Error://错误
                    message.ImagePath = @"Resources/Error.png";
                    break;
                case CustomMessageBoxIcon.Warning://警告
                    message.ImagePath = @"Resources/alert.png";
                    break;
                case CustomMessageBoxIcon.Success://成功
                    message.ImagePath = @"Resources/Success.png";
                    break;
                default:
                    break;
            }

           


            message.OkButtonVisibility = System.Windows.Visibility.Visible;
            message.CancelButtonVisibility = System.Windows.Visibility.Visible;



            message.SetControl();
            message.ShowDialog();
            return message.Result;
        }
    }
}
