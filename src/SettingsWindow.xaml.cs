/*
 * A settings dialog that loads the region list and startup options from the shared user data and
 * writes them back on OK. The startup option is applied by creating or deleting a shortcut in the
 * user's Startup folder before the values are saved. The dialog closes whether or not saving
 * succeeded.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml;
using IWshRuntimeLibrary;

namespace sekaibrowser
{
    /// <summary>
    /// SettingsWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();

            //サーバーリストの地域
            if (Regions.RegionsNode != null)
            {
                // Regions are listed in node order, so the index selected in the box is the index
                // stored in SELECTION.
                foreach (XmlNode node in Regions.RegionsNode)
                {
                    RegionBox.Items.Add(node.Attributes.GetNamedItem("name").Value);
                }
            }
            RegionBox.SelectedIndex = UserDataHolder.Data.SELECTION;
            StartupCheck.IsChecked = UserDataHolder.Data.STARTUP == 1;
            AutoStartCheck.IsChecked = UserDataHolder.Data.AUTOSTART == 1;
        }

        /// <summary>
        /// スタートアップフォルダのショートカット
        /// </summary>
        private static string StartupShortcutPath
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\" + Config.ProductName + ".lnk"; }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (StartupCheck.IsChecked == true)
                {
                    // The shortcut is made through the WScript.Shell COM object. Saving overwrites
                    // any shortcut at that path and points it at the running executable.
                    IWshShell shell = (IWshShell)Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
                    IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(StartupShortcutPath);
                    shortcut.TargetPath = System.Reflection.Assembly.GetEntryAssembly().Location;
                    shortcut.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                    shortcut.Save();
                }
                else if (File.Exists(StartupShortcutPath))
                {
                    File.Delete(StartupShortcutPath);
                }

                // With no region list the box stays at -1, and the stored selection is kept.
                if (RegionBox.SelectedIndex >= 0)
                    UserDataHolder.Data.SELECTION = RegionBox.SelectedIndex;
                UserDataHolder.Data.STARTUP = StartupCheck.IsChecked == true ? 1 : 0;
                UserDataHolder.Data.AUTOSTART = AutoStartCheck.IsChecked == true ? 1 : 0;
                UserDataHolder.SaveData();
            }
            catch (Exception exc)
            {
                // An exception at any step, including the shortcut, skips every step after it,
                // SaveData among them.
                SBCommon.SystemLog.WriteLine(exc);
                MessageBox.Show("設定を保存できませんでした。", "セカイブラウザ",
                                MessageBoxButton.OK, MessageBoxImage.Error);
            }
            this.Close();
        }
    }
}
