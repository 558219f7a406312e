namespace MultiConf.Classes
{
	public partial class ProjectFile
	{
		/// <summary>
		/// Image indexes of the project tree (MainForm's imageForTreeView): a group holding user
		/// values, a group whose registers are all kept, a group whose registers are all set
		/// to their defaults.
		/// </summary>
		public enum TreeImages
		{
			GroupUser = 1,
			GroupPreserved = 2,
			GroupDefault = 3
		}
	}
}
