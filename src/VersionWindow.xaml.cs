/*
 * A version dialog that shows the running assembly's version.
 */
using System.Windows;

namespace sekaibrowser
{
    /// <summary>
    /// VersionWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class VersionWindow : Window
    {
        public VersionWindow()
        {
            InitializeComponent();
            VersionText.Text = "バージョン " + App.GetVersion().ToString(3);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
