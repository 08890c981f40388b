/*
 * Reads and writes the current user's WinINet proxy settings. The server and bypass strings live
 * in the registry under Internet Settings and are read back through GetValue. Enabling or
 * disabling the proxy sends a flags value plus those strings to InternetSetOption as one
 * per-connection option list. Notify then makes running programs reload the settings, a step
 * DisableProxyNC leaves out.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace sekaibrowser
{
    /// <summary>
    /// Windows (WinINet) のプロキシ設定
    /// </summary>
    public class CEngine
    {
        /// <summary>
        /// The path is under HKEY_CURRENT_USER, and only its ProxyServer and ProxyOverride values
        /// are touched here.
        /// </summary>
        private const string INTERNET_SETTINGS = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";
        private const int INTERNET_OPTION_REFRESH = 37;
        private const int INTERNET_OPTION_SETTINGS_CHANGED = 39;

        /// <summary>
        /// dwSize holds this structure's own marshaled size. pszConnection stays zero, which
        /// WinINet takes as the default connection. pOptions points at dwOptionCount consecutive
        /// option entries.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct INTERNET_PER_CONN_OPTION_LIST
        {
            public int dwSize;
            public IntPtr pszConnection;
            public int dwOptionCount;
            public int dwOptionError;
            public IntPtr pOptions;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct INTERNET_PER_CONN_OPTION
        {
            public int dwOption;
            public OptionValue Value;
        }

        /// <summary>
        /// All three fields start at offset 0, so this acts as a C union as wide as its largest
        /// member. dwValue carries the flags and pszValue carries the strings.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct OptionValue
        {
            [FieldOffset(0)]
            public int dwValue;
            [FieldOffset(0)]
            public IntPtr pszValue;
            [FieldOffset(0)]
            public System.Runtime.InteropServices.ComTypes.FILETIME ftValue;
        }

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);

        public string GetProxyName()
        {
            return GetValue("ProxyServer");
        }

        public string GetProxyOverride()
        {
            return GetValue("ProxyOverride");
        }

        /// <summary>
        /// This only writes the registry value. WinINet sees it once EnableProxy or DisableProxy
        /// runs.
        /// </summary>
        public void SetProxyName(string name)
        {
            SetValue("ProxyServer", name);
        }

        public void SetProxyOverride(string bypass)
        {
            SetValue("ProxyOverride", bypass);
        }

        /// <summary>
        /// プロキシを有効にして，実行中のプログラムに知らせる
        /// </summary>
        /// <param name="server"></param>
        public void EnableProxy(string server)
        {
            // The server comes from the argument, but the bypass list is re-read from the
            // registry, so call SetProxyOverride first if it should change.
            SetPerConnOptions(PerConnFlags.PROXY_TYPE_DIRECT | PerConnFlags.PROXY_TYPE_PROXY, server, GetProxyOverride());
            Notify();
        }

        /// <summary>
        /// プロキシを無効にして，実行中のプログラムに知らせる
        /// </summary>
        public void DisableProxy()
        {
            DisableProxyNC();
            Notify();
        }

        /// <summary>
        /// プロキシを無効にする (通知なし)
        /// </summary>
        public void DisableProxyNC()
        {
            // Only the flags become direct. The stored server and bypass are passed back
            // unchanged, so they stay in place.
            SetPerConnOptions(PerConnFlags.PROXY_TYPE_DIRECT, GetProxyName(), GetProxyOverride());
        }

        /// <summary>
        /// This returns null when the key is missing or the value is not a string.
        /// </summary>
        private static string GetValue(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(INTERNET_SETTINGS))
            {
                return key == null ? null : key.GetValue(name) as string;
            }
        }

        private static void SetValue(string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(INTERNET_SETTINGS))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// SETTINGS_CHANGED marks the settings as changed, and REFRESH then makes WinINet reread
        /// them.
        /// </summary>
        private static void Notify()
        {
            InternetSetOption(IntPtr.Zero, INTERNET_OPTION_SETTINGS_CHANGED, IntPtr.Zero, 0);
            InternetSetOption(IntPtr.Zero, INTERNET_OPTION_REFRESH, IntPtr.Zero, 0);
        }

        /// <summary>
        /// INTERNET_OPTION_PER_CONNECTION_OPTION でフラグ，サーバー，除外を書く
        /// </summary>
        private static void SetPerConnOptions(PerConnFlags flags, string server, string bypass)
        {
            // The fixed order is flags, server, bypass. The finally block frees the two strings by
            // these indexes.
            INTERNET_PER_CONN_OPTION[] options = new INTERNET_PER_CONN_OPTION[3];
            options[0].dwOption = (int)PerConnOption.INTERNET_PER_CONN_FLAGS;
            options[0].Value.dwValue = (int)flags;
            options[1].dwOption = (int)PerConnOption.INTERNET_PER_CONN_PROXY_SERVER;
            options[1].Value.pszValue = Marshal.StringToHGlobalUni(server);
            options[2].dwOption = (int)PerConnOption.INTERNET_PER_CONN_PROXY_BYPASS;
            options[2].Value.pszValue = Marshal.StringToHGlobalUni(bypass);

            // This is the stride including padding. In a 64-bit process the 4-byte id is padded to
            // 8 before the 8-byte union, giving 16, so entries sit at offsets 0, 16 and 32.
            int optionSize = Marshal.SizeOf(typeof(INTERNET_PER_CONN_OPTION));
            IntPtr pOptions = Marshal.AllocCoTaskMem(optionSize * options.Length);
            INTERNET_PER_CONN_OPTION_LIST list = new INTERNET_PER_CONN_OPTION_LIST();
            list.dwSize = Marshal.SizeOf(list);
            list.dwOptionCount = options.Length;
            list.pOptions = pOptions;
            IntPtr pList = Marshal.AllocCoTaskMem(list.dwSize);
            try
            {
                for (int i = 0; i < options.Length; i++)
                {
                    // The last argument is false because the fresh memory holds no earlier
                    // structure to release.
                    Marshal.StructureToPtr(options[i], new IntPtr(pOptions.ToInt64() + i * optionSize), false);
                }
                Marshal.StructureToPtr(list, pList, false);
                InternetSetOption(IntPtr.Zero, (int)InternetOption.INTERNET_OPTION_PER_CONNECTION_OPTION, pList, list.dwSize);
            }
            finally
            {
                // The buffers are freed only after InternetSetOption returns, each with the
                // allocator it came from.
                Marshal.FreeHGlobal(options[1].Value.pszValue);
                Marshal.FreeHGlobal(options[2].Value.pszValue);
                Marshal.FreeCoTaskMem(pOptions);
                Marshal.FreeCoTaskMem(pList);
            }
        }
    }
}
