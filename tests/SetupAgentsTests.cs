/*
 * Tests the setup agents that seed, fill in and guard the company, division, base account and
 * default account tables. Each test loads these tables into the session's GLData data set through
 * the entity commands, names the data set and table on an agent and activates it. It then checks
 * the rows the agent wrote or the edits it refused. Some agents act once on Activate, while the
 * prefix initializer keeps reacting to later property changes and edits of the periods table. Each
 * test runs against a new sample folder made current by the _folder initializer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Sage.AOF;
using Sage.Business.CRE.GeneralLedger;
using Sage.Data.AOF;
using Sage.Messaging;
using Sage.CRE.GeneralLedger.Public;
using Xunit;

namespace GL.Tests
{
	[Collection("data folder")]
	public class SetupAgentsTests
	{
		/// <summary>
		/// The entity commands below are given no folder, so they act on the one made current here.
		/// </summary>
		private readonly string _folder = SampleFolder.Create();

		/// <summary>A task session holding GLData with the company, division, base account and default accounts tables.</summary>
		private static TaskSession Session()
		{
			TaskSession session = new TaskSession();
			// Each Get command adds its table to the same session's GLData, so all four tables are
			// there together for the agents.
			foreach (string command in new[] { "GetGLCompanies", "GetGLDivisions", "GetGLBaseAccounts", "GetGLDefaultAccounts" })
			{
				SampleFolder.Run(command, session);
			}
			return session;
		}

		/// <summary>
		/// Expects GLData to hold a DataSet; an unknown table name gives null.
		/// </summary>
		private static DataTable Table(WorkingSet session, string name) { return ((DataSet)session.GetValue("GLData")).Tables[name]; }

		private static string[] Column(DataTable table, string column)
		{
			List<string> values = new List<string>();
			// An empty filter with the column as the sort key returns every row in that column's
			// order, so the checks don't depend on insertion order; DBNull comes out as an empty
			// string.
			foreach (DataRow row in table.Select("", column)) values.Add(row[column].ToString());
			return values.ToArray();
		}

		private static InitialGLMRecordsAgent Initial()
		{
			InitialGLMRecordsAgent agent = new InitialGLMRecordsAgent();
			agent.DataSetName = "GLData";
			agent.CompanyDataTableName = "GLCompanies";
			agent.DivisionDataTableName = "GLDivisions";
			agent.BaseAccountDataTableName = "GLBaseAccounts";
			agent.DefaultAccountsDataTableName = "GLDefaultAccounts";
			// With a single company and a single entity, the tests expect company 10 and its
			// 10-000 division to be derived from DivisionValue.
			agent.SingleCompany = true;
			agent.SingleEntity = true;
			agent.DivisionValue = "10-001";
			agent.CompanyFederalID = "93-1234567";
			agent.CompanyABN = "51 824 753 556";
			agent.FiscalYearEnd = new DateTime(2026, 12, 31);
			agent.CurrentMonth = 6;
			return agent;
		}

		[Fact]
		public void InitialRecordsOfANewLedger()
		{
			TaskSession session = Session();
			// Adds a blank row so that Rows[0] exists for the suspense account check below.
			Table(session, "GLDefaultAccounts").Rows.Add(Table(session, "GLDefaultAccounts").NewRow());
			Initial().Activate(session);

			DataTable companies = Table(session, "GLCompanies");
			// Besides company 10, the agent adds the suspense company 99 and marks it suspended in
			// PASUSP.
			Assert.Equal(new[] { "10", "99" }, Column(companies, "PAPRFX"));
			DataRow company = companies.Select("PAPRFX = '10'")[0];
			// The federal id and ABN come from the agent, and the description and address, which
			// the agent is not given, come from the data folder.
			Assert.Equal(new object[] { "93-1234567", "51 824 753 556", "Sample Construction Company of", "100 Main Street" }, new[] { company["PAFEDID"], company["PAABN"], company["PADESC"], company["PAADDR1"] });
			Assert.Equal(true, companies.Select("PAPRFX = '99'")[0]["PASUSP"]);
			DataTable divisions = Table(session, "GLDivisions");
			// Division 10-001 is joined by its company's 10-000 and the suspense 99-999.
			Assert.Equal(new[] { "10-000", "10-001", "99-999" }, Column(divisions, "PBPRFX"));
			Assert.Equal(new[] { "Balance Sheet Prefix", "P&L Prefix", "Suspense" }, Column(divisions, "PBDESC"));
			DataRow suspense = Table(session, "GLBaseAccounts").Rows[0];
			Assert.Equal(new object[] { "9999", "Suspense Account" }, new[] { suspense["BSBASE"], suspense["BSTITLE"] });
			// The suspense division plus base 9999 gives the default suspense account, which is
			// also stored in the session under the key.
			Assert.Equal("99-999-9999", Table(session, "GLDefaultAccounts").Rows[0]["SPSACCT"]);
			Assert.Equal("99-999-9999", session.GetValue(InitialGLMRecordsAgent.FULL_SUSPENSE_ACCOUNT_WORKING_SET_KEY));
			Assert.Equal(3, session.GetValue("DivisionLength"));
			Assert.Equal("10-100", InitialGLMRecordsAgent.SampleDivision(session));
		}

		[Fact]
		public void WithAGLMOnlyTheMissingRecordsAreAdded()
		{
			// With a GLM that already holds company 10 and division 10-001, only 10-000 is added.
			// No suspense company, division or base account is made, and no suspense key is
			// stored.
			SampleFolder.Run("CreateGLM");
			TaskSession seed = Session();
			DataRow company = Table(seed, "GLCompanies").NewRow();
			company["PAPRFX"] = "10";
			Table(seed, "GLCompanies").Rows.Add(company);
			DataRow division = Table(seed, "GLDivisions").NewRow();
			division["PBDESC"] = "P&L";
			division["PBPRFX"] = "10-001";
			Table(seed, "GLDivisions").Rows.Add(division);
			// Saved from a separate session so that the test's own session reads them back as
			// existing records.
			SampleFolder.Run("UpdateGLCompanies", seed);
			SampleFolder.Run("UpdateGLDivisions", seed);

			TaskSession session = Session();
			Initial().Activate(session);
			Assert.Equal(new[] { "10" }, Column(Table(session, "GLCompanies"), "PAPRFX"));
			Assert.Equal(new[] { "10-000", "10-001" }, Column(Table(session, "GLDivisions"), "PBPRFX"));
			Assert.Equal(0, Table(session, "GLBaseAccounts").Rows.Count);
			Assert.False(session.Contains(InitialGLMRecordsAgent.FULL_SUSPENSE_ACCOUNT_WORKING_SET_KEY));
		}

		[Fact]
		public void PrefixColumnDefaultsArePushedAndFollowTheAccountingPeriods()
		{
			TaskSession session = Session();
			DataTable companies = Table(session, "GLCompanies");
			DataRow existing = companies.NewRow();
			existing["PAPRFX"] = "10";
			// The row starts at division level with both dates at an earlier year end, so each
			// pushed value shows up as a change.
			existing["PAFISC"] = (short)GLServiceConstants.DivisionLevel;
			existing["PAPDATE"] = existing["PAFDATE"] = new DateTime(2025, 12, 31);
			companies.Rows.Add(existing);
			PrefixColumnInitializerAgent agent = new PrefixColumnInitializerAgent();
			agent.DataSetName = "GLData";
			agent.DataTableName = "GLCompanies";
			agent.FiscalEndingDate = new DateTime(2026, 12, 31);
			agent.PeriodEndingMonth = 6;
			agent.PopulateDataFolderInformation = true;
			// Activate rewrites the existing row. A single company gives company level, the period
			// date is the month end of PeriodEndingMonth in the fiscal year, and the fiscal date
			// is FiscalEndingDate.
			agent.Activate(session);
			Assert.Equal(new object[] { (short)GLServiceConstants.CompanyLevel, new DateTime(2026, 6, 30), new DateTime(2026, 12, 31) }, new[] { existing["PAFISC"], existing["PAPDATE"], existing["PAFDATE"] });
			// New rows get the data folder's company description because
			// PopulateDataFolderInformation is set.
			Assert.Equal("Sample Construction Company of", companies.NewRow()["PADESC"]);

			// Changing SingleCompany after activation pushes the values again at once: division
			// level and a period date of DateTime.MinValue.
			agent.SingleCompany = false;
			Assert.Equal(GLServiceConstants.DivisionLevel, Convert.ToInt32(existing["PAFISC"]));
			Assert.Equal(new DateTime(1, 1, 1), existing["PAPDATE"]);

			agent.SingleCompany = true;
			DataTable periods = new DataTable();
			periods.Columns.Add(GLServiceConstants.FiscalYearEnd, typeof(DateTime));
			periods.Columns.Add(GLServiceConstants.EntryMonth, typeof(ushort));
			periods.Rows.Add(new DateTime(2027, 3, 31), 9);
			session.SetValue(GLServiceConstants.AccountingPeriodTableName, periods);
			// Once AccountingPeriodTableName names a table in the session, the period date follows
			// that table. Entry month 9 with a March year end gives the September month end before
			// it, not PeriodEndingMonth.
			agent.AccountingPeriodTableName = GLServiceConstants.AccountingPeriodTableName;
			Assert.Equal(new DateTime(2026, 9, 30), existing["PAPDATE"]);
			// An edit to the periods row is picked up without another Activate; entry month 2
			// gives the last day of February, here the 28th.
			periods.Rows[0][GLServiceConstants.EntryMonth] = 2;
			Assert.Equal(new DateTime(2027, 2, 28), existing["PAPDATE"]);

			// A new agent with no FiscalEndingDate takes the fiscal date from the periods table's
			// year end.
			agent = new PrefixColumnInitializerAgent();
			agent.AccountingPeriodTableName = GLServiceConstants.AccountingPeriodTableName;
			agent.DataSetName = "GLData";
			agent.DataTableName = "GLCompanies";
			agent.Activate(session);
			Assert.Equal(new DateTime(2027, 3, 31), existing["PAFDATE"]);
		}

		[Fact]
		public void BaseAccountsArePrefilledFromAChartAndCleared()
		{
			TaskSession session = Session();
			DataTable chart = new DataTable();
			chart.Columns.Add("Account");
			chart.Columns.Add("Title");
			chart.Columns.Add("AccountTypeEnum", typeof(short));
			chart.Rows.Add("1000", "Cash", 1);
			chart.Rows.Add("2000", "Payables", 2);
			session.SetValue("Chart", new DataView(chart));
			DataTable accounts = Table(session, "GLBaseAccounts");
			// This existing row is dropped, since after the prefill only the chart's two accounts
			// remain.
			accounts.Rows.Add("5000", "Old", 1, GLServiceConstants.BaseAccountIntercompanyType_Both);
			PrefillBaseAccountsAgent prefill = new PrefillBaseAccountsAgent();
			prefill.DataViewName = "Chart";
			prefill.DataSetName = "GLData";
			prefill.DataTableName = "GLBaseAccounts";
			prefill.Activate(session);
			Assert.Equal(new[] { "1000", "2000" }, Column(accounts, "BSBASE"));
			// Prefilled accounts start with intercompany status 0, because the chart has no such
			// column.
			Assert.Equal(new[] { "0", "0" }, Column(accounts, "BSICSTS"));

			accounts.Rows[0]["BSICSTS"] = GLServiceConstants.BaseAccountIntercompanyType_Both;
			ClearBaseAccountsICUsageAgent clear = new ClearBaseAccountsICUsageAgent();
			clear.DataSetName = "GLData";
			clear.DataTableName = "GLBaseAccounts";
			clear.Activate(session);
			// The clear agent sets BSICSTS back to 0 on every row, including the one set to Both.
			Assert.Equal(new[] { "0", "0" }, Column(accounts, "BSICSTS"));
		}

		[Fact]
		public void SuppressedEntriesAreRefusedAndReportedOnTheValidatorChannel()
		{
			List<string> reported = new List<string>();
			// Unsubscribed in finally, so a failed assert cannot leave this handler on the shared
			// board.
			MessageHandler handler = (descriptor, message) => { reported.Add(((Exception)message).Message); return null; };
			MessageBoard.Process.Subscribe("Validator", handler);
			try
			{
				TaskSession session = Session();
				DataTable divisions = Table(session, "GLDivisions");
				DivisionSupressionAgent division = new DivisionSupressionAgent();
				division.DataSetName = "GLData";
				division.DataTableName = "GLDivisions";
				division.CompanyPrefix = "10";
				division.Activate(session);
				DataRow row = divisions.NewRow();
				// With CompanyPrefix 10, a prefix from another company and the company's own
				// 10-000 are both refused, each with one report.
				Assert.Throws<RowColumnException>(() => row["PBPRFX"] = "20-001");
				Assert.Throws<RowColumnException>(() => row["PBPRFX"] = "10-000");
				row["PBPRFX"] = "10-001";
				// After Detach the agent no longer checks, so 20-000 is accepted without a report.
				division.Detach();
				row["PBPRFX"] = "20-000";
				Assert.Equal(2, reported.Count);

				SuspenseSupressionAgent suspense = new SuspenseSupressionAgent();
				suspense.DataSetName = "GLData";
				suspense.DataTableName = "GLDivisions";
				suspense.ColumnName = "PBPRFX";
				suspense.MetaTableName = "GLM_MASTER_ACCOUNT_PREFIX_AB";
				suspense.MetaFieldName = "PBPRFX";
				suspense.Activate(session);
				// The suspense prefix 99-999 is refused and reported as a suspense entry, while
				// 99-990 passes.
				Assert.Throws<RowColumnException>(() => row["PBPRFX"] = "99-999");
				row["PBPRFX"] = "99-990";
				Assert.Equal(3, reported.Count);
				Assert.Contains("suspense entry", reported[2]);
			}
			finally
			{
				MessageBoard.Process.Unsubscribe("Validator", handler);
			}
		}
	}
}
