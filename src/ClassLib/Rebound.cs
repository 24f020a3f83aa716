/*
 * Holds three string settings with no serialization attributes. VRPhoton holds one instance as
 * Primary and another as Secondary.
 */
namespace CaldeRia.ClassLib
{
	public class Rebound
	{
		private string engine;
		private string mode;
		private string outputFileName;

		public string Engine
		{
			get
			{
				return engine;
			}
			set
			{
				engine = value;
			}
		}

		public string Mode
		{
			get
			{
				return mode;
			}
			set
			{
				mode = value;
			}
		}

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
	}
}
