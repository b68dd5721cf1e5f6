/*
 * Tests the control file policies. Each policy is set up from a ControlFileInfo XML element and a
 * shell whose Data holds the data folder. When its lookup fails, the policy logs a warning to
 * EventLogger and Result stays false. Tests clear EventLogger.Entries first because that log is
 * static and shared.
 */
using Sage.CRE.Business.GL.Desktop;
using Sage.Diagnostics;
using Sage.LS1.Messaging.Interfaces;
using Sage.UI.AppShell;
using Xunit;

namespace GL.Tests
{
	public class PolicyTests
	{
		private const string HasSections = "<ControlFileInfo Method=\"HasSections\" FieldCode=\"9\"/>";

		private static AppShell Shell(string folder)
		{
			AppShell shell = new AppShell();
			shell.Data["DataFolder"] = folder;
			return shell;
		}

		[Fact]
		public void TheObjectFactoryRefusesTheDeveloperIdAndTheLastValueStays()
		{
			EventLogger.Entries.Clear();
			GLControlFilePolicy policy = new GLControlFilePolicy();
			policy.DoInitializeFromXml(Shell("/data/one"), HasSections);
			policy.ApplyTaskPolicy();
			Assert.False(policy.Result);
			// The description is built from the Method attribute.
			Assert.Equal("- Result of TS Control File HasSections", policy.GetPolicyDescription(true));
			string entry = Assert.Single(EventLogger.Entries);
			Assert.StartsWith("Warning [Control File setting policy] Unable to get HasSections from control file\n", entry);
			Assert.Contains("YOUR-DEVELOPER-ID", entry);

			GLControlFileFolderPolicy folderPolicy = new GLControlFileFolderPolicy();
			// The folder policy compares NumSections with CompareValue, and because the lookup
			// fails, ValueForFolder is false.
			folderPolicy.DoInitializeFromXml(Shell("/data/one"), "<ControlFileInfo Method=\"NumSections\" FieldCode=\"9\" CompareValue=\"3\"/>");
			Assert.False(folderPolicy.ValueForFolder);
		}

		[Fact]
		public void AMissingRequiredAttributeIsRefused()
		{
			// XML without the Method attribute is rejected with ArgumentException.
			Assert.Throws<System.ArgumentException>(() => new GLControlFilePolicy().DoInitializeFromXml(Shell("/data/one"), "<ControlFileInfo FieldCode=\"9\"/>"));
		}

		[Fact]
		public void DataFolderAndCustomDescriptionMessagesApplyThePolicyAgain()
		{
			AppShell shell = Shell("/data/one");
			GLControlFilePolicy policy = new GLControlFilePolicy();
			policy.DoInitializeFromXml(shell, "<ControlFileInfo Method=\"NumSections\" FieldCode=\"9\"/>");
			EventLogger.Entries.Clear();
			shell.Data["DataFolder"] = "/data/two";
			// Both the local data folder message and the global custom descriptions message apply
			// the policy again, so two failed lookups are logged after the clear.
			LocalMessageDispatcher.Dispatcher.SendMessage("DATA_FOLDER_CHANGED", null);
			GlobalMessageDispatcher.Dispatcher.SendMessage("CustomDescriptions.Changed", null);
			Assert.Equal(2, EventLogger.Entries.FindAll(e => e.Contains("Unable to get NumSections")).Count);
		}
	}
}
