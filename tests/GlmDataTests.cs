/*
 * Tests the GLM data commands against a sample data folder. It covers creating master.GLM, reading
 * and saving tables through the "GLData" data set of a TaskSession, and refusing a stale save or
 * an empty key. It also checks closing prior periods, 13-period usage, list counts and
 * intercompany updates. Some results are read back through the commands and some by direct SQL on
 * the GLM with SampleFolder.Glm.
 */
using System;
using System.Data;
using System.IO;
using Sage.AOF;
using Sage.Data.AOF;
using Sage.CRE.GeneralLedger.Public;
using Xunit;

namespace GL.Tests
{
	[Collection("data folder")]
	public class GlmDataTests
	{
		private readonly string _folder = SampleFolder.Create();

		private DataTable Glm(string sql) { return SampleFolder.Glm(_folder, sql); }

		/// <summary>
		/// The table commands leave their tables in a DataSet stored under "GLData" in the session.
		/// </summary>
		private static DataTable Table(TaskSession session, string name) { return ((DataSet)session.GetValue("GLData")).Tables[name]; }

		[Fact]
		public void CreateGLMWritesTheHeaderRecordsFromTheAccountSections()
		{
			// The extra field code section is added before CreateGLM, so the header is built from
			// three sections. That gives the expected lengths 2, 6 and 11, the same ones the
			// account list tests set by hand, and a prefix section count of 3.
			SampleFolder.Sql(_folder, "INSERT INTO FieldCodeSections VALUES (9, 3, 4, '-')");
			TaskSession session = SampleFolder.Run("CreateGLM");
			Assert.True(File.Exists(Path.Combine(_folder, "master.GLM")));
			// PERCODE is read back through a separate GetFiscalControls run, not from the session
			// of CreateGLM.
			Assert.Equal((short)1, Table(SampleFolder.Run("GetFiscalControls"), GLServiceConstants.FiscalControlsTableName).Rows[0]["PERCODE"]);
			DataRow format = Table(session, GLServiceConstants.AccountFormatTableName).Rows[0];
			Assert.Equal(new object[] { true, (short)2, (short)6, (short)11, (short)4 }, new[] { format["CREATED"], format["ALEN"], format["BLEN"], format["CLEN"], format["BSLEN"] });
			Assert.Equal(3, SampleFolder.Run("GetPrefixSectionCount").GetValue("PrefixSectionCount"));
		}

		[Fact]
		public void ASavedChangeIsReadBackAndAStaleOneIsRefused()
		{
			SampleFolder.Run("CreateGLM");
			// The first session adds "GJ" and saves it. A second read, called stale, sees
			// "General".
			TaskSession session = SampleFolder.Run("GetJournals");
			Table(session, GLServiceConstants.JournalsTableName).Rows.Add("GJ", "General");
			SampleFolder.Run("UpdateJournals", session);
			TaskSession stale = SampleFolder.Run("GetJournals");
			Assert.Equal("General", Table(stale, GLServiceConstants.JournalsTableName).Rows[0]["JDESC"]);

			// The first session then saves "Mine", so the stale copy no longer matches the GLM.
			// Its "Theirs" save is refused with RowColumnException, and a fresh read still shows
			// "Mine".
			Table(session, GLServiceConstants.JournalsTableName).Rows[0]["JDESC"] = "Mine";
			SampleFolder.Run("UpdateJournals", session);
			Table(stale, GLServiceConstants.JournalsTableName).Rows[0]["JDESC"] = "Theirs";
			Assert.Throws<RowColumnException>(() => SampleFolder.Run("UpdateJournals", stale));
			Assert.Equal("Mine", Table(SampleFolder.Run("GetJournals"), GLServiceConstants.JournalsTableName).Rows[0]["JDESC"]);
		}

		[Fact]
		public void AnEmptyKeyIsRefusedOnEntry()
		{
			DataTable journals = Table(SampleFolder.Run("GetJournals"), GLServiceConstants.JournalsTableName);
			// The empty key is refused when the row is added to the table, before any update
			// command runs.
			Assert.Throws<RowColumnException>(() => journals.Rows.Add("", "No id"));
		}

		[Fact]
		public void CloseAllPriorPeriodsClosesPrefixABEntitiesThroughTheStoredProcedure()
		{
			// With no GLM, the command neither throws nor creates master.GLM.
			SampleFolder.Run("CloseAllPriorPeriods");
			Assert.False(File.Exists(Path.Combine(_folder, "master.GLM")));
			SampleFolder.Run("CreateGLM");
			// Prefix A '10' has PAFISC 2 and PAU13PA 0, and prefix '20' has 1 and 1. The AB rows
			// '10-001' and '10-002' sit under '10' with PBU13PA 1 and 0, and '20-001' sits under
			// '20' with 1.
			Glm("INSERT INTO GLM_MASTER_ACCOUNT_PREFIX_A (PAPRFX, PAFISC, PAU13PA) VALUES ('10', 2, 0), ('20', 1, 1);"
				+ "INSERT INTO GLM_MASTER_ACCOUNT_PREFIX_AB (PBPRFX, PBALTA, PBU13PA) VALUES ('10-001', '10', 1), ('10-002', '10', 0), ('20-001', '20', 1)");
			SampleFolder.Run("CloseAllPriorPeriods");
			// The AB rows under '10' get period 1 left null and periods 2, 12 and 25 set. Periods
			// 13 and 26 are set only for '10-001', whose PBU13PA is 1. The AB row under '20' is
			// not closed; prefix A '20' gets PAPCL13 instead. The values come back as long.
			DataRowCollection rows = Glm("SELECT PBPCL1, PBPCL2, PBPCL12, PBPCL13, PBPCL25, PBPCL26 FROM GLM_MASTER_ACCOUNT_PREFIX_AB ORDER BY PBPRFX").Rows;
			Assert.Equal(new object[] { DBNull.Value, 1L, 1L, 1L, 1L, 1L }, rows[0].ItemArray);
			Assert.Equal(new object[] { DBNull.Value, 1L, 1L, DBNull.Value, 1L, DBNull.Value }, rows[1].ItemArray);
			Assert.Equal(DBNull.Value, rows[2]["PBPCL2"]);
			Assert.Equal(1L, Glm("SELECT PAPCL13 FROM GLM_MASTER_ACCOUNT_PREFIX_A WHERE PAPRFX = '20'").Rows[0][0]);
		}

		[Fact]
		public void ThirteenPeriodUsageIsReadFromTheGLM()
		{
			SampleFolder.Run("CreateGLM");
			// Right after CreateGLM no row uses 13 periods. A single AB row with PBU13PA 1 turns
			// the usage to 1 and makes EntryMonth read-only without any CURRENT.glt file.
			Assert.Equal(0, SampleFolder.Run("GLUses13PeriodAccounting_Summarized").GetValue("GL13PeriodAccountingUsage"));
			Glm("INSERT INTO GLM_MASTER_ACCOUNT_PREFIX_AB (PBPRFX, PBU13PA) VALUES ('10-001', 1)");
			Assert.Equal(1, SampleFolder.Run("GLUses13PeriodAccounting_Summarized").GetValue("GL13PeriodAccountingUsage"));
			DataTable periods = (DataTable)SampleFolder.Run("GetAccountingPeriods").GetValue(GLServiceConstants.AccountingPeriodTableName);
			Assert.True(periods.Columns[GLServiceConstants.EntryMonth].ReadOnly);
		}

		[Fact]
		public void ListsCountsAndIntercompanyUpdatesComeFromTheGLMRows()
		{
			SampleFolder.Run("CreateGLM");
			// Prefix A '10' is intercompany (PAIC 1) while its division '10-001' is not (PBIC 0).
			// This data is expected to give one prefix A conflict.
			Glm("INSERT INTO GLM_MASTER_ACCOUNT_PREFIX_A (PAPRFX, PADESC, PAIC) VALUES ('10', 'Main', 1), ('20', 'Other', 0);"
				+ "INSERT INTO GLM_MASTER_ACCOUNT_PREFIX_AB (PBPRFX, PBIC) VALUES ('10-001', 0);"
				+ "INSERT INTO GLM_MASTER_BASE_ACCOUNT (BSBASE, BSTITLE) VALUES ('1000', 'Cash');"
				+ "INSERT INTO GLM_MASTER_ACCOUNT (AACCT, ATITLE) VALUES ('10-001-1000', 'Cash')");
			Assert.Equal(2, ((DataTable)SampleFolder.Run("GetPrefixA").GetValue(GLServiceConstants.PrefixTableName)).Rows.Count);
			Assert.Equal("10-001-1000", ((DataTable)SampleFolder.Run("GetAccounts").GetValue(GLServiceConstants.AccountsTableName)).Rows[0]["AACCT"]);
			Assert.Equal(2, SampleFolder.Run("GetPrefixACount").GetValue("PrefixACount"));
			Assert.Equal(1, SampleFolder.Run("GetBaseAccountsCount").GetValue("BaseAccountsCount"));
			TaskSession session = new TaskSession();
			// Inputs go into the same session under @ names. The count is expected to find the one
			// division '10-001'.
			session.SetValue("@divisionId", "10-001");
			Assert.Equal(1, SampleFolder.Run("GLDivisionsCountForDivisionId", session).GetValue("DivisionsCount"));
			Assert.Equal(1, SampleFolder.Run("GLPrefixAIntercompanyConflictCount").GetValue("GLIntercompanyConflictCount"));
			// After @intercompany true is sent through GLPrefixBIntercompanyUpdate, the prefix B
			// conflict count is expected to be 1.
			session.SetValue("@intercompany", true);
			SampleFolder.Run("GLPrefixBIntercompanyUpdate", session);
			Assert.Equal(1, SampleFolder.Run("GLPrefixBIntercompanyConflictCount").GetValue("GLIntercompanyConflictCount"));
		}
	}
}
