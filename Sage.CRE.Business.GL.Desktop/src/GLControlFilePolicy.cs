using System;
using Sage.LS1.Messaging.Interfaces;
using Sage.UI.AppShell;

namespace Sage.CRE.Business.GL.Desktop
{
	/// <summary>
	/// Task Policy implementation. This Progid will be of the form "Product.Component.sitePolicy" for all site specific policies.
	/// </summary>
	public class GLControlFilePolicy : GLControlFilePolicyBase
	{
		private static readonly string	DATA_FOLDER_CHANGED		= "DATA_FOLDER_CHANGED";
		private static readonly string	CUSTOM_DESCRIPTIONS_CHANGED = "CustomDescriptions.Changed";

		#region Constructor
		#endregion 

		#region ITaskPolicy Implementation

		/// <summary>
		/// This method is used to initialize this policy implementation from an XML string.
		/// </summary>
		/// <param name="appshell">IAppShell interface.</param>
		/// <param name="xmlInfo">XML string.</param>
		public override void DoInitializeFromXml(IAppShell appshell, string xmlInfo)
		{
			base.DoInitializeFromXml(appshell, xmlInfo);
			RegisterMessageHandlers();
		}

		/// <summary>
		/// This method returns the policy value.
		/// </summary>
		/// <returns>
		/// True/False depending on implementation.
		/// </returns>
		protected override bool PolicyValue()
		{
			// Serializes evaluations across all instances of this type, since they share the
			// cached-result logic and create COM objects per call.
			lock(typeof(GLControlFilePolicy))
			{
				return base.PolicyValue();
			}
		}
		#endregion

		#region Private Methods
		private void RegisterMessageHandlers()
		{
			// The handler is registered by method name, so renaming OnDataFolderChanged silently
			// stops data-folder updates.
			LocalMessageDispatcher.RegisterMessageTargetDelegate(DATA_FOLDER_CHANGED, this, "OnDataFolderChanged");
			// Custom description changes arrive on the global dispatcher, unlike data-folder
			// changes which are local; both rely on the named handler methods.
			GlobalMessageDispatcher.RegisterMessageTargetDelegate(CUSTOM_DESCRIPTIONS_CHANGED, this, "OnCustomDescriptionsChanged");
		}

		private void OnCustomDescriptionsChanged(string xmlTypeDescriptor, object argument)
		{
			base.ApplyTaskPolicy();
		}
		#endregion

		private void DataFolderChanged()
		{
			// Reloads the folder from the shell before re-evaluating, so the policy reads the
			// newly selected ledger.
			DataFolder = AppShellData(DATAFOLDER_KEY);

			ApplyTaskPolicy();
		}

		/// <summary>
		/// This method handles the data folder changed event.
		/// </summary>
		private void OnDataFolderChanged( string xmlTypeDescriptor, Object argument)
		{
			DataFolderChanged();
		}
	}
}
