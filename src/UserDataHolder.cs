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
					XmlNode xmlNode = _XMLDomDocument.SelectSingleNode("/configuration/userSettings/sekaiburowser.Properties.Settings");
					XmlNode xmlNode2 = xmlNode.SelectSingleNode("./setting[@name='USEPROXY']");
					if (xmlNode2 == null)
					{
						XmlElement xmlElement = _XMLDomDocument.CreateElement("setting");
						XmlElement xmlElement2 = _XMLDomDocument.CreateElement("value");
						xmlElement2.InnerText = "0";
						xmlElement.AppendChild(xmlElement2);
						XmlAttribute xmlAttribute = _XMLDomDocument.CreateAttribute("name");
						xmlAttribute.Value = "USEPROXY";
						xmlElement.Attributes.Append(xmlAttribute);
						XmlAttribute xmlAttribute2 = _XMLDomDocument.CreateAttribute("serializeAs");
						xmlAttribute2.Value = "String";
						xmlElement.Attributes.Append(xmlAttribute2);
						xmlNode.AppendChild(xmlElement);
						_XMLDomDocument.Save(Config.ConfigDatPath);
					}
					_data = new UserSettings(xmlNode);
				}
				catch (Exception ex)
				{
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
			bool result = false;
			try
			{
				System.IO.File.Copy(Config.ConfigDatPath + ".tmp", Config.ConfigDatPath, overwrite: true);
				result = true;
				return result;
			}
			catch
			{
				return result;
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
