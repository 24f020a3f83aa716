/*
 * Describes one file entry for XML and JSON serialization. Path becomes the element's text
 * content, and every other property becomes an XML attribute. Each accessor only reads or writes
 * its backing field, so Size, MD5 and the two existence flags are only as accurate as whoever set
 * them.
 */
using Newtonsoft.Json;
using System.IO;
using System.Xml.Serialization;

namespace CaldeRia.ClassLib
{
	public class Asset
	{
		private string path;
		private string mappingPath;
		private string md5;
		private long size;
		private bool isExist;
		private bool isMissing;
		private string folder;
		private string node;
		private string nodeType;
		private string serverPath;
		private string exProperty;
		private string regex;

		/// <summary>
		/// With [XmlText], Path is written as the element's inner text, so each serialized asset
		/// element carries exactly one path string.
		/// </summary>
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
		public string MappingPath
		{
			get
			{
				return mappingPath;
			}
			set
			{
				mappingPath = value;
			}
		}

		[XmlAttribute]
		public string MD5
		{
			get
			{
				return md5;
			}
			set
			{
				md5 = value;
			}
		}

		[XmlAttribute]
		public long Size
		{
			get
			{
				return size;
			}
			set
			{
				size = value;
			}
		}

		/// <summary>
		/// IsExist and IsMissing are independent booleans. Nothing keeps them opposite, so both can
		/// be true, or both false as they are by default.
		/// </summary>
		[XmlAttribute]
		public bool IsExist
		{
			get
			{
				return isExist;
			}
			set
			{
				isExist = value;
			}
		}

		[XmlAttribute]
		public bool IsMissing
		{
			get
			{
				return isMissing;
			}
			set
			{
				isMissing = value;
			}
		}

		[XmlAttribute]
		public string Folder
		{
			get
			{
				return folder;
			}
			set
			{
				folder = value;
			}
		}

		[XmlAttribute]
		public string Node
		{
			get
			{
				return node;
			}
			set
			{
				node = value;
			}
		}

		[XmlAttribute]
		public string NodeType
		{
			get
			{
				return nodeType;
			}
			set
			{
				nodeType = value;
			}
		}

		[XmlAttribute]
		public string ServerPath
		{
			get
			{
				return serverPath;
			}
			set
			{
				serverPath = value;
			}
		}

		[XmlAttribute]
		public string ExProperty
		{
			get
			{
				return exProperty;
			}
			set
			{
				exProperty = value;
			}
		}

		/// <summary>
		/// Regex is written to XML as an attribute, but [JsonIgnore] drops it from Newtonsoft.Json
		/// output and input, so a JSON round trip loses it.
		/// </summary>
		[XmlAttribute]
		[JsonIgnore]
		public string Regex
		{
			get
			{
				return regex;
			}
			set
			{
				regex = value;
			}
		}
	}
}
