/*
 * Enums for the custom message box's buttons, icon and result.
 */
namespace CommonFunc.Tools
{
    /// <summary>
    /// 消息框的返回结果：按下的按钮，关闭窗口而未按按钮时为None
    /// </summary>
    public enum CustomMessageBoxResult
    {
        /// <summary>
        /// HMessageBox parses a button's Tag into this enum by member name, so the names must match
        /// the Tags.
        /// </summary>
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }

    /// <summary>
    /// 消息框显示的按钮
    /// </summary>
    public enum CustomMessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4
    }

    /// <summary>
    /// 消息框显示的图标
    /// </summary>
    public enum CustomMessageBoxIcon
    {
        None = 0,
        Question = 1,
        Error = 2,
        Warning = 3,
        Success = 4
    }
}
