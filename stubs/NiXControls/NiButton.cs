// Stand-in: 入手できないコントロールライブラリ NiXControls の代わり。
// MainWindow.xaml が使う NiButton (Content, Click, IsEnabled) を通常の WPF ボタンとして提供する。
namespace NiXControls
{
    public class NiButton : System.Windows.Controls.Button
    {
    }
}
