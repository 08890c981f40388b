/*
 * A password field made of a PasswordBox and a TextBox stacked in one grid cell, with only one
 * visible at a time. Password writes to both boxes and reads from the visible one. Unmasked swaps
 * which box is shown, carries the text across and, when focus was inside, moves focus to the shown
 * box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace sekaibrowser
{
    /// <summary>
    /// 入力内容を表示にも切り替えられるパスワード欄
    /// </summary>
    public class CustomTextBox : UserControl
    {
        PasswordBox _maskedBox = new PasswordBox();
        TextBox _unmaskedBox = new TextBox();
        bool _unmasked = false;
        bool _switching = false;

        public CustomTextBox()
        {
            Grid grid = new Grid();
            foreach (Control box in new Control[] { _maskedBox, _unmaskedBox })
            {
                //文字色は外側の設定に従う
                box.SetBinding(Control.ForegroundProperty, new Binding("Foreground") { Source = this });
                //内側の切り替えによるフォーカス移動は外へ知らせない
                box.GotFocus += (s, e) => e.Handled = _switching;
                box.LostFocus += (s, e) => e.Handled = _switching;
                grid.Children.Add(box);
            }
            _unmaskedBox.Visibility = Visibility.Collapsed;
            this.Content = grid;
        }

        public string Password
        {
            get { return _unmasked ? _unmaskedBox.Text : _maskedBox.Password; }
            set
            {
                // Both boxes get the value, so either one can be shown without copying.
                _maskedBox.Password = value;
                _unmaskedBox.Text = value;
            }
        }

        /// <summary>
        /// true: 入力内容をそのまま表示する
        /// </summary>
        public bool Unmasked
        {
            get { return _unmasked; }
            set
            {
                if (_unmasked == value)
                    return;

                // The text is read before _unmasked flips, because the getter picks its source box
                // from that flag.
                string password = this.Password;
                bool focused = this.IsKeyboardFocusWithin;
                _unmasked = value;
                this.Password = password;
                _maskedBox.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                _unmaskedBox.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                // Focus moves only after the target box is visible, since a collapsed element
                // cannot take focus.
                if (focused)
                {
                    _switching = true;
                    if (value)
                        _unmaskedBox.Focus();
                    else
                        _maskedBox.Focus();
                    _switching = false;
                }
            }
        }
    }
}
