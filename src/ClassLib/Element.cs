/*
 * A serializable record whose three string properties all map to XML attributes. Index is a
 * string, so callers must parse it before sorting or counting with it.
 */
using System.Xml.Serialization;

namespace CaldeRia.ClassLib
{
	public class Element
	{
		private string outputFileName;
		private string name;
		private string index;

		[XmlAttribute]
		public string OutputFileName
		{
			get
			{
				return outputFileName;
			}
			set
			{
				outputFileName = value;
			}
		}

		[XmlAttribute]
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		[XmlAttribute]
		public string Index
		{
			get
			{
				return index;
			}
			set
			{
				index = value;
			}
		}
	}
}
