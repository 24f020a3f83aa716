/*
 * A plain data holder with six read-write properties, each backed by a private field. Setters
 * store the value unchanged and do no checks, so any caller may assign null or any text.
 */
using System.Xml.Serialization;

namespace CaldeRia.ClassLib
{
	public class AppInfo
	{
		private string name;
		private string version;
		private int bit;
		private string language;
		private string renderer;
		private string usedPlugins;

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

		public string Version
		{
			get
			{
				return version;
			}
			set
			{
				version = value;
			}
		}

		/// <summary>
		/// Bit is the only non-string member and stays 0 until a caller sets it.
		/// </summary>
		public int Bit
		{
			get
			{
				return bit;
			}
			set
			{
				bit = value;
			}
		}

		public string Language
		{
			get
			{
				return language;
			}
			set
			{
				language = value;
			}
		}

		public string Renderer
		{
			get
			{
				return renderer;
			}
			set
			{
				renderer = value;
			}
		}

		/// <summary>
		/// UsedPlugins is a single string, not a collection, so callers must handle any grouping of
		/// several names inside it.
		/// </summary>
		public string UsedPlugins
		{
			get
			{
				return usedPlugins;
			}
			set
			{
				usedPlugins = value;
			}
		}
	}
}
