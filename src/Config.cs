/*
 * Builds each file-system location the program uses from one per-user base folder under the local
 * application data directory, nested by the resource company and product names. Static field
 * initializers run in declaration order, so the browser, user-data, extension and plug-in paths
 * capture the base folder as it was at type initialization; assigning AppSettingsPath later does
 * not move them, and each has its own setter. The config-file properties instead recompute from
 * AppConfigPath on every read.
 */
using System;

namespace sekaibrowser
{
	public static class Config
	{
		public static string CompanyName = sekaibrowser.Properties.Resources.CompanyName;

		public static string ProductName = sekaibrowser.Properties.Resources.ProductName;

		/// <summary>
		/// The trailing backslash lets later paths append names directly, e.g. base plus "config".
		/// </summary>
		private static string _AppSettingsPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + CompanyName + "\\" + ProductName + "\\";

		private static string _AppConfigPath = _AppSettingsPath + "config";

		private static string _browserPath = _AppSettingsPath + "chrome-win\\chrome.exe";
		private static string _userdataPath = _AppSettingsPath + "UserData";
		/// <summary>
		/// Built from the initial user-data path; setting UserDataPath later leaves this value
		/// unchanged.
		/// </summary>
		private static string _db_file = _userdataPath + "\\Default\\Local Storage\\chrome-extension_ggmdpepbjljkkkdaklfihhngmmgmpggp_0.localstorage";
		private static string _extentionPath = _AppSettingsPath + "extension\\\\sbauth\\1.0.0";
		private static string _PepperFlashPath = _AppSettingsPath + "PepperFlash\\pepflashplayer32_20_0_0_286.dll";

		public static string AppSettingsPath
		{
			get
			{
				return _AppSettingsPath;
			}
			set
			{
				_AppSettingsPath = value;
			}
		}

		public static string AppConfigPath
		{
			get
			{
				return _AppConfigPath;
			}
			set
			{
				_AppConfigPath = value;
			}
		}

		/// <summary>
		/// Recomputed on each read, so setting AppConfigPath redirects this and the other XML file
		/// paths at once.
		/// </summary>
		public static string ConfigDatPath
		{
			get
			{
				return AppConfigPath + "\\config.xml";
			}
		}

		public static string UpdateXmlPath
		{
			get
			{
				return AppConfigPath + "\\update.xml";
			}
		}

		public static string ServerlistPath
		{
			get
			{
				return AppConfigPath + "\\serverlist.xml";
			}
		}

		public static string PubkeyPath
		{
			get
			{
				return AppConfigPath + "\\id_rsa";
			}
		}

		public static string SSHConfigPath
		{
			get
			{
				return AppConfigPath + "\\config.txt";
			}
		}

		public static string BrowserPath
		{
			get { return _browserPath; }
			set { _browserPath = value; }
		}

		public static string UserDataPath
		{
			get { return _userdataPath; }
			set { _userdataPath = value; }
		}

		public static string DBFilePath
		{
			get { return _db_file; }
			set { _db_file = value; }
		}

		public static string ExtentionPath
		{
			get { return _extentionPath; }
			set { _extentionPath = value; }
		}

		public static string PepperFlashPath
		{
			get { return _PepperFlashPath; }
			set { _PepperFlashPath = value; }
		}

		public static string ConstantDatPath
		{
			get
			{
				return AppConfigPath + "\\const.xml";
			}
		}
	}
}
