/*
 * Reads the child elements of /Settings/ServerList from the server-list file into SettingsNode,
 * null until LoadData runs; Regions parses that file separately.
 */
using System;
using System.Xml;

namespace sekaibrowser
{
	public static class ServerList
	{
		private static XmlDocument _XMLDomDocument = new XmlDocument();

		private static XmlNodeList _SettingsNode = null;

		public static XmlNodeList SettingsNode
		{
			get
			{
				return _SettingsNode;
			}
		}

		public static void LoadData()
		{
			try
			{
				_XMLDomDocument.Load(Config.ServerlistPath);
				_SettingsNode = _XMLDomDocument.SelectNodes("/Settings/ServerList/*");
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}
}
