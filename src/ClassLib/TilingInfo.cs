/*
 * Describes one tile by its row, column, width, height and two X/Y pairs. All eight values are
 * stored as string XML attributes. SubTaskItem keeps a list of these in TilingInfoList.
 */
using System.Xml.Serialization;

namespace CaldeRia.ClassLib
{
	public class TilingInfo
	{
		private string row;
		private string column;
		private string width;
		private string height;
		private string x1;
		private string y1;
		private string x2;
		private string y2;

		[XmlAttribute]
		public string Row
		{
			get
			{
				return row;
			}
			set
			{
				row = value;
			}
		}

		[XmlAttribute]
		public string Column
		{
			get
			{
				return column;
			}
			set
			{
				column = value;
			}
		}

		[XmlAttribute]
		public string Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}

		[XmlAttribute]
		public string Height
		{
			get
			{
				return height;
			}
			set
			{
				height = value;
			}
		}

		/// <summary>
		/// Nothing ties X1/Y1/X2/Y2 to Width and Height or checks their order. Because they are
		/// strings, both numeric parsing and any consistency checks fall to the caller.
		/// </summary>
		[XmlAttribute]
		public string X1
		{
			get
			{
				return x1;
			}
			set
			{
				x1 = value;
			}
		}

		[XmlAttribute]
		public string Y1
		{
			get
			{
				return y1;
			}
			set
			{
				y1 = value;
			}
		}

		[XmlAttribute]
		public string X2
		{
			get
			{
				return x2;
			}
			set
			{
				x2 = value;
			}
		}

		[XmlAttribute]
		public string Y2
		{
			get
			{
				return y2;
			}
			set
			{
				y2 = value;
			}
		}
	}
}
