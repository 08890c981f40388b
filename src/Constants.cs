/*
 * Supplies connection constants and download locations. The user, ports and remote host come from
 * an XML file read by LoadData; until it succeeds, or if the file is missing or malformed, each
 * property returns its built-in default. The update and server-list locations can be overridden
 * per user by string values under a registry key, falling back to fixed addresses.
 */
using System.Xml;
using Microsoft.Win32;

namespace sekaibrowser
{
    public static class Constants
	{
        public const string SETTINGS_REGKEY = @"Software\Interlink\sekaibrowser\SETTINGS";
		private static XmlDocument _XMLDomDocument = new XmlDocument();

		private static XmlNode _rootNode = null;


		/// <summary>
		/// Any failure is swallowed and leaves _rootNode as it was, so callers never see a load
		/// error, only defaults.
		/// </summary>
		public static void LoadData()
		{
			try
			{
				_XMLDomDocument.Load(Config.ConstantDatPath);
				_rootNode = _XMLDomDocument.SelectSingleNode("/constants");
			}
            catch
            { }
		}

		/// <summary>
		/// A missing entry yields the default, but a present non-numeric value makes int.Parse
		/// throw.
		/// </summary>
		private static int igetval(string key, int defaultval)
		{
			return int.Parse(getval(key, defaultval.ToString()));
		}

		private static string getval(string key, string defaultval)
		{
			if (_rootNode == null)
			{
				return defaultval;
			}
			// Entries have the form of a const element whose name attribute is the key and whose
			// value attribute holds the text.
			XmlNode node = _rootNode.SelectSingleNode("./const[@name='" + key + "']");
			XmlNode value = node == null ? null : node.Attributes.GetNamedItem("value");
			if (value == null)
			{
				return defaultval;
			}
			return value.InnerText;
		}

		public static string update_url
		{
			get
            {
                try
                {
                    // If the key is absent OpenSubKey returns null and GetValue throws, which the
                    // empty catch turns into the fixed address.
                    object v = Registry.CurrentUser.OpenSubKey(SETTINGS_REGKEY).GetValue("UPDATEFILE");
                    if (v != null)
                    {
                        return v.ToString();
                    }
                }
                catch
                {}
                return "https://www.browser-provider.example/support/browser/app_update.xml";
            }
		}

		public static string serverlist_url
		{
			get
			{
                try
                {
                    object v = Registry.CurrentUser.OpenSubKey(SETTINGS_REGKEY).GetValue("SERVERLIST");
                    if (v != null)
                    {
                        return v.ToString();
                    }
                }
                catch
                {
                }
                return "https://www.browser-provider.example/support/browser/serverlist.xml";
			}
		}

		public static string pubkey_url
		{
			get
			{
				return "https://www.browser-provider.example/support/browser/tunnel-account.key";
			}
		}

		public static string SSHUSER
		{
			get
			{
				return getval("SSHUSER", "tunnel-account");
			}
		}

		public static int LPORT
		{
			get
			{
				return igetval("LPORT", 5555);
			}
		}

		public static string RHOST
		{
			get
			{
				return getval("RHOST", "127.0.0.1");
			}
		}

		public static int SSPORT
		{
			get
			{
				return igetval("SSPORT", 443);
			}
		}

		public static int RPORT
		{
			get
			{
				return igetval("RPORT", 3128);
			}
		}
	}
}
