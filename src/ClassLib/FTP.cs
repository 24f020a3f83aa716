/*
 * Groups a path with host, user, pass and port values for XML serialization. Path is the element
 * text, and the other four are attributes.
 */
using System.IO;
using System.Xml.Serialization;

namespace CaldeRia.ClassLib
{
	public class FTP
	{
		private string path;
		private string host;
		private string user;
		private string pass;
		private string port;

		[XmlText]
		public string Path
		{
			get
			{
				return path;
			}
			set
			{
				path = value;
			}
		}

		[XmlAttribute]
		public string Host
		{
			get
			{
				return host;
			}
			set
			{
				host = value;
			}
		}

		[XmlAttribute]
		public string User
		{
			get
			{
				return user;
			}
			set
			{
				user = value;
			}
		}

		[XmlAttribute]
		public string Pass
		{
			get
			{
				return pass;
			}
			set
			{
				pass = value;
			}
		}

		/// <summary>
		/// Port is stored as a string, so a non-numeric value is accepted here and any conversion
		/// to a number is left to callers.
		/// </summary>
		[XmlAttribute]
		public string Port
		{
			get
			{
				return port;
			}
			set
			{
				port = value;
			}
		}
	}
}
