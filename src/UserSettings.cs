/*
 * Typed view over a settings XML node: each property reads or writes the value child of the
 * setting element whose name attribute matches. Writes change the shared document in memory only;
 * UserDataHolder.SaveData must persist them.
 */
using System;
using System.Xml;
namespace sekaibrowser
{
	[Serializable()]
	public class UserSettings
	{
		private XmlNode _rootNode;

		public string SSNAME = "";

		public UserSettings(XmlNode rootNode)
		{
			_rootNode = rootNode;
		}

		/// <summary>
		/// Any failure, a missing entry or non-numeric text, returns defaultVal, which is 0 for
		/// every caller here, so "abc" reads as 0.
		/// </summary>
		private int igetval(string key, int defaultVal = 0)
		{
			try
			{
				return int.Parse(getval(key));
			}
			catch
			{
				return defaultVal;
			}
		}

		private string getval(string key)
		{
			// A missing setting or value element makes this throw; string properties have no
			// default.
			return _rootNode.SelectSingleNode("./setting[@name='" + key + "']").SelectSingleNode("./value").InnerText;
		}

		private void setval(string key, int value)
		{
			setval(key, value.ToString());
		}

		private void setval(string key, string value)
		{
			// Writing a key absent from the file throws as well, since no element is created;
			// USEPROXY is therefore added at load time.
			_rootNode.SelectSingleNode("./setting[@name='" + key + "']").SelectSingleNode("./value").InnerText = value;
		}

		public string RADUSER
		{
			get
			{
				return getval("RADUSER");
			}
			set
			{
				setval("RADUSER", value);
			}
		}

		public string RADPASS
		{
			get
			{
				return getval("RADPASS");
			}
			set
			{
				setval("RADPASS", value);
			}
		}

		public string SSHOST
		{
			get
			{
				return getval("SSHOST");
			}
			set
			{
				setval("SSHOST", value);
			}
		}

		public int SSPORT
		{
			get
			{
				return igetval("SSPORT");
			}
			set
			{
				setval("SSPORT", value);
			}
		}

		public string HPOS
		{
			get
			{
				return getval("HPOS");
			}
			set
			{
				setval("HPOS", value);
			}
		}

		public string WPOS
		{
			get
			{
				return getval("WPOS");
			}
			set
			{
				setval("WPOS", value);
			}
		}

		public int SAVEINFO
		{
			get
			{
				return igetval("SAVEINFO");
			}
			set
			{
				setval("SAVEINFO", value);
			}
		}

		public int SELECTION
		{
			get
			{
				return igetval("SELECTION");
			}
			set
			{
				setval("SELECTION", value);
			}
		}

		public int STARTUP
		{
			get
			{
				return igetval("STARTUP");
			}
			set
			{
				setval("STARTUP", value);
			}
		}

		public int AUTOSTART
		{
			get
			{
				return igetval("AUTOSTART");
			}
			set
			{
				setval("AUTOSTART", value);
			}
		}

		public int USEPROXY
		{
			get
			{
				return igetval("USEPROXY");
			}
			set
			{
				setval("USEPROXY", value);
			}
		}
	}
}
