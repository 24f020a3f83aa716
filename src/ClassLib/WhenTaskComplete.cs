/*
 * Holds two independent boolean flags, NeedAssembly and AutoDownload, which are both false by
 * default and never checked against each other.
 */
namespace CaldeRia.ClassLib
{
	public class WhenTaskComplete
	{
		private bool needAssembly;
		private bool autoDownload;

		public bool NeedAssembly
		{
			get
			{
				return needAssembly;
			}
			set
			{
				needAssembly = value;
			}
		}

		public bool AutoDownload
		{
			get
			{
				return autoDownload;
			}
			set
			{
				autoDownload = value;
			}
		}
	}
}
