/*
 * Tests the general ledger entity commands through the service host, mostly on a sample folder
 * where CreateGLM has not run. It covers the transaction entity layout, accounting periods and
 * when their columns become read-only, intercompany accounts, and 13-period usage. It also checks
 * the errors for an unknown command or for another module's service. Two tests run a command once
 * as the folder stands, then change the folder's system data so that the same command needs a
 * module service that is not installed, and check that the error names that service.
 */
using System;
using System.Data;
using System.IO;
using Sage.AOF;
using Sage.Business.CRE.GeneralLedger;
using Sage.Business.CRE.GeneralLedger.GeneralLedgerServices;
using Sage.CRE.GeneralLedger.Public;
using Xunit;

namespace GL.Tests
{
	[Collection("data folder")]
	public class EntityCommandsTests
	{
		private readonly string _folder = SampleFolder.Create();

		[Fact]
		public void GLTransactionBuilderGivesBatchTransactionAndEntryTables()
		{
			// With these null and empty arguments the entity is expected to be named GLTransaction
			// and to hold Batch, Transaction and Entry in that order.
			DataSet entity = new GLTransactionBuilderUpdater().BuildEntityData(null, "GLTransaction", "", null, null, false, false);
			Assert.Equal("GLTransaction", entity.DataSetName);
			Assert.Equal(new[] { "Batch", "Transaction", "Entry" }, new[] { entity.Tables[0].TableName, entity.Tables[1].TableName, entity.Tables[2].TableName });
		}

		[Fact]
		public void GetAccountingPeriodsIsReadOnlyOnlyWhenTheGLTFileExists()
		{
			// Without a CURRENT.glt file there is one period row and FiscalYearEnd can still be
			// edited.
			DataTable periods = (DataTable)SampleFolder.Run("GetAccountingPeriods").GetValue(GLServiceConstants.AccountingPeriodTableName);
			Assert.Equal(1, periods.Rows.Count);
			Assert.False(periods.Columns[GLServiceConstants.FiscalYearEnd].ReadOnly);

			// An empty file is enough, since only its presence is tested here.
			File.WriteAllText(Path.Combine(_folder, "CURRENT.glt"), "");
			periods = (DataTable)SampleFolder.Run("GetAccountingPeriods").GetValue(GLServiceConstants.AccountingPeriodTableName);
			Assert.True(periods.Columns[GLServiceConstants.FiscalYearEnd].ReadOnly);
			Assert.True(periods.Columns[GLServiceConstants.EntryMonth].ReadOnly);
		}

		[Fact]
		public void UpdateAccountingPeriodsNamesTheMissingServiceOfAnInstalledModule()
		{
			// The first run passes because CM is not marked installed. Setting Installed to 1
			// makes the command need CM_Entity_Commands, and the host throws because that service
			// is not installed.
			SampleFolder.Run("UpdateAccountingPeriods");
			SampleFolder.Sql(_folder, "UPDATE Applications SET Installed = 1 WHERE Abbr = 'CM'");
			Exception error = Assert.Throws<InvalidOperationException>(() => SampleFolder.Run("UpdateAccountingPeriods"));
			Assert.Contains("CM_Entity_Commands", error.Message);
		}

		[Fact]
		public void IntercompanyAccountsStartWithOneEmptyRowAndCallActiveInterfaces()
		{
			// The one starting row is expected to hold empty strings, not DBNull, in both
			// base-account columns.
			DataTable accounts = (DataTable)SampleFolder.Run("GetIntercompanyAccounts").GetValue(GLServiceConstants.IntercompanyAccountsTableName);
			Assert.Equal("", accounts.Rows[0][GLServiceConstants.IntercompanyPayableBaseAccount]);
			Assert.Equal("", accounts.Rows[0][GLServiceConstants.IntercompanyReceivableBaseAccount]);

			SampleFolder.Run("UpdateIntercompanyAccounts");
			// Activating an interface whose source is PR makes the update call PR_Entity_Commands,
			// which is not installed.
			SampleFolder.Sql(_folder, "UPDATE Interfaces SET Active = 1 WHERE SourceApp = 'PR'");
			Exception error = Assert.Throws<InvalidOperationException>(() => SampleFolder.Run("UpdateIntercompanyAccounts"));
			Assert.Contains("PR_Entity_Commands", error.Message);
		}

		[Fact]
		public void ReadOnlyAccountingPeriodsLocksTheCallersTable()
		{
			// The caller's own table is placed in the session, so the assert sees the ReadOnly
			// flags through the caller's reference, on a table the command did not build.
			TaskSession session = new TaskSession();
			DataTable periods = new DataTable();
			periods.Columns.Add(GLServiceConstants.FiscalYearEnd, typeof(DateTime));
			periods.Columns.Add(GLServiceConstants.EntryMonth, typeof(ushort));
			session.SetValue(GLServiceConstants.AccountingPeriodTableName, periods);
			SampleFolder.Run("ReadOnlyAccountingPeriods", session);
			Assert.True(periods.Columns[0].ReadOnly && periods.Columns[1].ReadOnly);
		}

		[Fact]
		public void Uses13PeriodAccountingIsZeroWithoutAGLMFile()
		{
			// The folder has no GLM file here, so the usage is expected to be 0 and no error is
			// thrown.
			Assert.Equal(0, SampleFolder.Run("GLUses13PeriodAccounting_Summarized").GetValue("GL13PeriodAccountingUsage"));
		}

		[Fact]
		public void AnUnknownCommandIsNamed()
		{
			// The factory gives null for an unknown command, and the host turns that null into an
			// InvalidOperationException that names the command.
			Assert.Null(new EntityAgentFactory().GetAgent("NoSuchCommand"));
			Assert.Contains("NoSuchCommand", Assert.Throws<InvalidOperationException>(() => SampleFolder.Run("NoSuchCommand")).Message);
		}

		/// <summary>
		/// Each case sets exactly one of the four counts to 1 and the rest to 0. The agent runs
		/// directly on a WorkingSet without the host, and any single count is expected to give a
		/// usage of 1.
		/// </summary>
		[Theory]
		[InlineData("Control_U13PA")]
		[InlineData("PrefixA_U13PA")]
		[InlineData("PrefixAB_U13PA")]
		[InlineData("PrefixABC_U13PA")]
		public void AnyOneOfTheFour13PeriodCountsSetsTheUsage(string count)
		{
			WorkingSet ws = new WorkingSet();
			foreach (string name in new[] { "Control_U13PA", "PrefixA_U13PA", "PrefixAB_U13PA", "PrefixABC_U13PA" })
			{
				ws.SetValue(name, name == count ? 1 : 0);
			}
			new GLUse13PeriodAccountingAgent().Activate(ws);
			Assert.Equal(1, ws.GetValue("GL13PeriodAccountingUsage"));
		}
	}
}
