/*
 * A data holder with five properties and no serialization attributes, so XmlSerializer would write
 * each one as a child element.
 */
namespace CaldeRia.ClassLib
{
	public class ExtendInfo
	{
		private string userSID;
		private string userName;
		private string projectDirName;
		private string sceneNo;
		private bool isSpaceNotEnough;

		public string UserSID
		{
			get
			{
				return userSID;
			}
			set
			{
				userSID = value;
			}
		}

		public string UserName
		{
			get
			{
				return userName;
			}
			set
			{
				userName = value;
			}
		}

		public string ProjectDirName
		{
			get
			{
				return projectDirName;
			}
			set
			{
				projectDirName = value;
			}
		}

		/// <summary>
		/// SceneNo is text rather than a number, and IsSpaceNotEnough stays false until a caller
		/// sets it.
		/// </summary>
		public string SceneNo
		{
			get
			{
				return sceneNo;
			}
			set
			{
				sceneNo = value;
			}
		}

		public bool IsSpaceNotEnough
		{
			get
			{
				return isSpaceNotEnough;
			}
			set
			{
				isSpaceNotEnough = value;
			}
		}
	}
}
