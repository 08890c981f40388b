/*
 * Helpers for stored credentials and key files. Passwords are encrypted with Windows DPAPI for the
 * current user and kept as Base64. The proxy user and password are written to a text file for a
 * browser extension. The key file's access list can be narrowed to the current user on NT 6 and
 * later.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;

namespace sekaibrowser
{
    public static class Util
    {
        /// <summary>
        /// パスワードを現在の Windows ユーザー用に暗号化する (Base64)
        /// </summary>
        /// <param name="passwd"></param>
        /// <returns></returns>
        public static string pwdenc(string passwd)
        {
            // No extra entropy is given, so any process running as the same Windows user can
            // decrypt the result.
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(passwd), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// pwdenc で暗号化したパスワードを戻す．戻せない値は空文字
        /// </summary>
        /// <param name="encrypted"></param>
        /// <returns></returns>
        public static string pwddec(string encrypted)
        {
            try
            {
                // Bad Base64, data from another user and null input all end in the catch and
                // return an empty string.
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(encrypted), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 拡張機能 sbauth が読む認証情報 ProxyAuth.txt を書く
        /// </summary>
        /// <param name="user"></param>
        /// <param name="pass"></param>
        public static void UpdateProxyAuth(string user, string pass)
        {
            // This overwrites the file with exactly two lines: the user, then the password.
            File.WriteAllLines(Config.ExtentionPath + "\\ProxyAuth.txt", new string[] { user, pass });
        }

        /// <summary>
        /// 鍵ファイルの権限設定が必要な OS (Vista 以降) か
        /// </summary>
        /// <returns></returns>
        public static bool IsPermissionOver()
        {
            OperatingSystem os = Environment.OSVersion;
            // Major version 6 is Vista, while XP (5.x) returns false.
            return os.Platform == PlatformID.Win32NT && os.Version.Major >= 6;
        }

        /// <summary>
        /// 鍵ファイルを現在のユーザーだけが読めるようにする (ssh は他人が読める秘密鍵を拒否する)
        /// </summary>
        public static void Change_FilePermission()
        {
            FileSecurity fs = new FileSecurity();
            // Inheritance is turned off and inherited entries are dropped, so the rule added next
            // is the only one left.
            fs.SetAccessRuleProtection(true, false);
            fs.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User,
                                                      FileSystemRights.FullControl,
                                                      AccessControlType.Allow));
            File.SetAccessControl(Config.PubkeyPath, fs);
        }
    }
}
