/*
 * Declares a fixed-layout argument record and the numeric codes for WinINet per-connection proxy
 * options. Each string in ArgData is marshaled inline as a fixed-length character buffer, which
 * gives the struct a set native size. The enums carry values that match WinINet's
 * INTERNET_OPTION_PER_CONNECTION_OPTION, PROXY_TYPE_* and INTERNET_PER_CONN_* constants.
 */
using System;
using System.Runtime.InteropServices;
namespace sekaibrowser
{
    [Serializable]
    public struct ArgData
    {
        /// <summary>
        /// ByValTStr embeds the text in a buffer of SizeConst characters, and one of them is the
        /// terminating null, so at most 255 characters survive marshaling here and longer strings
        /// are cut off.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string appName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string forwarding;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string sshServer;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string sshPort;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string configFile;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string privateKeyFile;
    }

    public enum InternetOption : uint
    {
        INTERNET_OPTION_PER_CONNECTION_OPTION = 75
    }

    /// <summary>
    /// Values are single bits, so they can be combined, for example DIRECT | PROXY gives 3.
    /// </summary>
    [Flags]
    public enum PerConnFlags
    {
        PROXY_TYPE_DIRECT = 0x00000001, // direct to net
        PROXY_TYPE_PROXY = 0x00000002, // via named proxy
        PROXY_TYPE_AUTO_PROXY_URL = 0x00000004, // autoproxy URL
        PROXY_TYPE_AUTO_DETECT = 0x00000008  // use autoproxy detection
    }

    public enum PerConnOption
    {
        INTERNET_PER_CONN_FLAGS = 1,
        INTERNET_PER_CONN_PROXY_SERVER = 2,
        INTERNET_PER_CONN_PROXY_BYPASS = 3,
        INTERNET_PER_CONN_AUTOCONFIG_URL = 4
    }
}
