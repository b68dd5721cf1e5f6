using Sage.UI.AppShell;

namespace Sage.CRE.Business.GL.Desktop
{
	/// <summary>
	/// Task folder policy based on the control file.
	/// </summary>
	public class GLControlFileFolderPolicy : GLControlFilePolicyBase, ITaskFolderPolicy
	{
		#region ITaskFolderPolicy
		/// <summary>
		/// Indicates whether the control file has Sections
		/// </summary>
		public bool ValueForFolder
		{
			get
			{
				// Calls the base evaluation directly, skipping the lock in the task policy
				// subclass; the cached-last-value fallback still applies.
				return base.PolicyValue();
			}
		}
		#endregion
	}
}
