/*
 * Groups the Scale and Step strings with two Rebound objects, Primary and Secondary, each of which
 * stays null until assigned. SubTaskItem references this type through its VRPhoton property.
 */
namespace CaldeRia.ClassLib
{
	public class VRPhoton
	{
		private string scale;
		private string step;
		private Rebound primary;
		private Rebound secondary;

		public string Scale
		{
			get
			{
				return scale;
			}
			set
			{
				scale = value;
			}
		}

		public string Step
		{
			get
			{
				return step;
			}
			set
			{
				step = value;
			}
		}

		public Rebound Primary
		{
			get
			{
				return primary;
			}
			set
			{
				primary = value;
			}
		}

		public Rebound Secondary
		{
			get
			{
				return secondary;
			}
			set
			{
				secondary = value;
			}
		}
	}
}
