using System;
using System.Windows;

namespace sekaibrowser
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 実行中のプログラムのバージョン
        /// </summary>
        /// <returns></returns>
        public static Version GetVersion()
        {
            return typeof(App).Assembly.GetName().Version;
        }
    }
}
