using System;
using System.Windows;

namespace Lierda.WPFHelper
{
    public static class DispatcherHelper
    {
        /// <summary>
        /// 在界面线程上执行
        /// </summary>
        public static void Invoke(Action action)
        {
            // Needs Application.Current. Blocks until the action has run, and runs it directly
            // when already on the UI thread.
            Application.Current.Dispatcher.Invoke(action);
        }
    }

    /// <summary>
    /// 消息框，可在后台线程调用，在界面线程上显示
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // Invoke returns the result, so a background caller gets the user's answer.
            return Application.Current.Dispatcher.Invoke(() => System.Windows.MessageBox.Show(text, caption, button, icon));
        }
    }

    public enum CustomMessageBoxButton
    {
        OK,
        OKCancel
    }

    public enum CustomMessageBoxIcon
    {
        /// <summary>
        /// Uses the same value as MessageBoxImage.Warning, so the cast in CustomMessageBox passes
        /// it straight through.
        /// </summary>
        Warning = MessageBoxImage.Warning
    }

    public enum CustomMessageBoxResult
    {
        Yes,
        No
    }

    public static class CustomMessageBox
    {
        /// <summary>
        /// 确定回答Yes，取消回答No
        /// </summary>
        public static CustomMessageBoxResult Show(string text, CustomMessageBoxButton button, CustomMessageBoxIcon icon)
        {
            MessageBoxResult result = MessageBox.Show(text, "提示",
                button == CustomMessageBoxButton.OKCancel ? MessageBoxButton.OKCancel : MessageBoxButton.OK, (MessageBoxImage)icon);
            // Only OK maps to Yes. Cancel or closing the box gives No.
            return result == MessageBoxResult.OK ? CustomMessageBoxResult.Yes : CustomMessageBoxResult.No;
        }
    }
}
