/*
 * Gives every test its own temporary folder as Config.AppSettingsPath and Config.AppConfigPath,
 * and deletes it on Dispose. Config's paths are static, so the assembly attribute turns off
 * parallel runs to keep tests from overwriting each other's paths.
 */
using System;
using System.IO;
using sekaibrowser;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace sekaibrowser.Tests
{
    /// <summary>
    /// テストごとに実行時フォルダ (Config.AppSettingsPath) を一時フォルダに置く
    /// </summary>
    public abstract class TempLayout : IDisposable
    {
        protected readonly string Root;

        protected TempLayout()
        {
            // The "N" format gives 32 hex digits with no hyphens. The trailing backslash lets
            // paths be built by plain concatenation, as in Root + "config".
            Root = Path.Combine(Path.GetTempPath(), "sekaibrowser-" + Guid.NewGuid().ToString("N")) + "\\";
            Directory.CreateDirectory(Root + "config");
            Config.AppSettingsPath = Root;
            Config.AppConfigPath = Root + "config";
        }

        /// <summary>
        /// テストデータ (出力フォルダの data\) をコピーする
        /// </summary>
        protected static void CopyData(string name, string dest)
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name), dest, true);
        }

        public void Dispose()
        {
            // A recursive delete removes everything a test wrote.
            Directory.Delete(Root, true);
        }
    }
}
