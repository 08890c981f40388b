/*
 * Reads the child elements of /Settings/Regions from the server-list file into RegionsNode, which
 * stays null until LoadData runs; load errors reach the caller.
 */
using System;
using System.Xml;

namespace sekaibrowser
{
	public static class Regions
	{
		private static XmlDocument _XMLDomDocument = new XmlDocument();

		private static XmlNodeList _RegionsNode = null;

		public static XmlNodeList RegionsNode
		{
			get
			{
				return _RegionsNode;
			}
		}

		public static void LoadData()
		{
			try
			{
				_XMLDomDocument.Load(Config.ServerlistPath);
				_RegionsNode = _XMLDomDocument.SelectNodes("/Settings/Regions/*");
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}
}
