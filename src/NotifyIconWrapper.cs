/*
 * Puts the application icon in the system tray for the life of this object. Double-clicking
 * restores the main window, and a menu item closes it. changeicon swaps the icon to show a status,
 * and Dispose removes it.
 */
using System;
using System.Windows;
using System.Windows.Forms;

namespace sekaibrowser
{
    /// <summary>
    /// タスクトレイの通知アイコン
    /// </summary>
    public class NotifyIconWrapper : IDisposable
    {
        NotifyIcon _notifyIcon = new NotifyIcon();

        public NotifyIconWrapper()
        {
            _notifyIcon.Text = "セカイブラウザ";
            _notifyIcon.Icon = Properties.Resources._16px_32bit;
            //接続中は隠れているメインウィンドウを戻す
            _notifyIcon.DoubleClick += (s, e) =>
            {
                Window w = System.Windows.Application.Current.MainWindow;
                w.Visibility = Visibility.Visible;
                w.WindowState = WindowState.Normal;
                w.Activate();
            };
            //終了はメインウィンドウを閉じる (確認と後始末はメインウィンドウが行う)
            _notifyIcon.ContextMenuStrip = new ContextMenuStrip();
            _notifyIcon.ContextMenuStrip.Items.Add("終了", null, (s, e) => System.Windows.Application.Current.MainWindow.Close());
            // The icon appears only once this is set, after its text, image and menu are ready.
            _notifyIcon.Visible = true;
        }

        /// <summary>
        /// 状態のアイコンに切り替える 0:未接続 1:空き 2:取り込み中 3:混雑
        /// </summary>
        /// <param name="status"></param>
        public void changeicon(int status)
        {
            // Any value outside 1 to 3, including 0, shows the plain icon.
            switch (status)
            {
                case 1:
                    _notifyIcon.Icon = Properties.Resources._16px_32bit_g;
                    break;
                case 2:
                    _notifyIcon.Icon = Properties.Resources._16px_32bit_y;
                    break;
                case 3:
                    _notifyIcon.Icon = Properties.Resources._16px_32bit_r;
                    break;
                default:
                    _notifyIcon.Icon = Properties.Resources._16px_32bit;
                    break;
            }
        }

        public void Dispose()
        {
            // Hiding the icon first removes it from the tray before the component is released.
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
        }
    }
}
