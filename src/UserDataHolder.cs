/*
 * Holds process-wide user state: the loaded settings, the selected host, a status code and
 * download and connection flags. LoadData parses the config XML into one shared document and wraps
 * its settings node in a UserSettings; SaveData writes that same document back, so changes made
 * through Data reach disk only after SaveData.
 */
using System;
using System.Xml;

namespace sekaibrowser
{
	public static class UserDataHolder
	{
		private static XmlDocument _XMLDomDocument = new XmlDocument();

		public static string CurrentSelectHost = "";

		public static int CurrentStatus = 0;

		private static UserSettings _data;

		//ダウンロードフラグ
		public static bool ServerListDownloaded = false;
		public static bool PubKeyDownloaded = false;

		//接続中フラグ
		public static bool IsConnection = false;


		public static UserSettings Data
		{
			get
			{
				return _data;
			}
			set
			{
				_data = value;
			}
		}

		public static void LoadData()
		{
			try
			{
				try
				{
					_XMLDomDocument.Load(Config.ConfigDatPath);
					XmlNode settingsNode = _XMLDomDocument.SelectSingleNode("/configuration/userSettings/sekaiburowser.Properties.Settings");
					XmlNode useProxyNode = settingsNode.SelectSingleNode("./setting[@name='USEPROXY']");
					// Files without a USEPROXY entry get one with value 0, saved at once, so the
					// USEPROXY property finds a node to read and write.
					if (useProxyNode == null)
					{
						XmlElement settingElement = _XMLDomDocument.CreateElement("setting");
						XmlElement valueElement = _XMLDomDocument.CreateElement("value");
						valueElement.InnerText = "0";
						settingElement.AppendChild(valueElement);
						XmlAttribute nameAttribute = _XMLDomDocument.CreateAttribute("name");
						nameAttribute.Value = "USEPROXY";
						settingElement.Attributes.Append(nameAttribute);
						XmlAttribute serializeAsAttribute = _XMLDomDocument.CreateAttribute("serializeAs");
						serializeAsAttribute.Value = "String";
						settingElement.Attributes.Append(serializeAsAttribute);
						settingsNode.AppendChild(settingElement);
						_XMLDomDocument.Save(Config.ConfigDatPath);
					}
					_data = new UserSettings(settingsNode);
				}
				catch (Exception ex)
				{
					// On any error, including a missing settings node, the file is replaced from
					// its ".tmp" copy and loaded once more; if that copy cannot be used, the first
					// error is rethrown.
					if (!RecoveryConfigFile())
					{
						throw ex;
					}
					_XMLDomDocument.Load(Config.ConfigDatPath);
					_data = new UserSettings(_XMLDomDocument.SelectSingleNode("/configuration/userSettings/sekaiburowser.Properties.Settings"));
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public static bool RecoveryConfigFile()
		{
			try
			{
				System.IO.File.Copy(Config.ConfigDatPath + ".tmp", Config.ConfigDatPath, overwrite: true);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public static void SaveData()
		{
			try
			{
				_XMLDomDocument.Save(Config.ConfigDatPath);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}
}
