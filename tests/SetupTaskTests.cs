/*
 * Tests the setup task manager, which is loaded from its assembly by type name and called through
 * reflection from the sample folder as the current directory. Each task id opens the GL file, has
 * GLSetupLauncher report the screen it shows, and closes the file. The tests check those reports
 * and the open handle list of XioFileLibrary.
 */
using System;
using System.IO;
using System.Reflection;
using Sage.CRE300.GLSetup.Setup;
using Xio;
using Xunit;

namespace GL.Tests
{
	[Collection("data folder")]
	public class SetupTaskTests
	{
		private readonly string _folder = SampleFolder.Create();
		/// <summary>
		/// Loaded once; passing true makes a missing type fail the class when it loads.
		/// </summary>
		private static readonly Type TaskType = Type.GetType("GLSetupTaskManager, GLSetupTask", true);

		/// <summary>Creates the task by its type name and starts it in the data folder, as the desktop does.</summary>
		private int Start(short taskId, object task = null)
		{
			// The task finds the GL file through the current directory, so the directory is moved
			// to the sample folder first.
			Directory.SetCurrentDirectory(_folder);
			GLSetupLauncher.Reports.Clear();
			try
			{
				return (int)TaskType.GetMethod("StartTask").Invoke(task ?? Activator.CreateInstance(TaskType, true), new object[] { taskId });
			}
			catch (TargetInvocationException e)
			{
				// Rethrows the inner exception so that tests can assert the task's own exception
				// type.
				throw e.InnerException;
			}
		}

		[Theory]
		[InlineData(1, "AccountSetup file=")]
		[InlineData(4, "PrefixSetup prefixType=3 rls=False file=")]
		[InlineData(5, "BaseAccountSetup file=")]
		public void EachTaskLaunchesItsScreenOnTheOpenGLFileAndClosesIt(short taskId, string screen)
		{
			File.WriteAllText(Path.Combine(_folder, "MASTER.glm"), "");
			Assert.Equal(1, Start(taskId));
			Assert.StartsWith(screen, Assert.Single(GLSetupLauncher.Reports));
			// The report shows the screen ended, and no handle is left open afterwards.
			Assert.Contains("audit=False ended=True", GLSetupLauncher.Reports[0]);
			Assert.Empty(XioFileLibrary.OpenHandles);
		}

		[Fact]
		public void WithoutTheGLFileNoScreenOpens()
		{
			Assert.Contains("master.GLM", Assert.Throws<InvalidOperationException>(() => Start(1)).Message);
			Assert.Empty(GLSetupLauncher.Reports);
		}

		[Fact]
		public void CloseFilesSkipsUnopenedHandlesAndExitClosesWhatIsLeftOpen()
		{
			File.WriteAllText(Path.Combine(_folder, "master.GLM"), "");
			object task = Activator.CreateInstance(TaskType, true);
			// CloseFiles on a new task that opened nothing must not throw.
			TaskType.GetMethod("CloseFiles", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(task, null);

			short handle = XioFileLibrary.Open(Path.Combine(_folder, "master.glm"));
			Assert.Contains(handle, XioFileLibrary.OpenHandles);
			Type module = Type.GetType("Module1, GLSetupTask", true);
			// Module1's static constructor is forced to run before the module uninitializer's
			// SingletonDomainUnload is invoked directly, which closes the handle opened above
			// without unloading the test's domain.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(module.TypeHandle);
			Type uninitializer = Type.GetType("CrtImplementationDetails.ModuleUninitializer, GLSetupTask", true);
			object instance = uninitializer.GetField("_ModuleUninitializer", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			uninitializer.GetMethod("SingletonDomainUnload", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(instance, new object[] { null, EventArgs.Empty });
			Assert.Empty(XioFileLibrary.OpenHandles);
		}
	}
}
