/*
 * Tests the entity commands that read and save companies, divisions, base accounts, default
 * accounts and fiscal controls in the sample folder. Each Get command puts its table into GLData
 * in a new session. Edits to that table are saved by running the matching Update command on that
 * session. Creating a GLM changes which store the reads come back from, and the tests follow the
 * data across that change. The loaded tables also enforce column rules, such as unique ids, a
 * required description and linked columns, which the tests exercise.
 */
using System;
using System.Data;
using Sage.AOF;
using Sage.Data.AOF;
using Sage.CRE.GeneralLedger.Public;
using Xunit;

namespace GL.Tests
{
	[Collection("data folder")]
	public class SetupEntitiesTests
	{
		private readonly string _folder = SampleFolder.Create();

		/// <summary>
		/// The session is handed back so that the matching Update command can run on it.
		/// </summary>
		private static DataTable Get(string command, string table, out TaskSession session)
		{
			session = SampleFolder.Run(command);
			return ((DataSet)session.GetValue("GLData")).Tables[table];
		}

		[Theory]
		[InlineData("GLCompanies", "PAPRFX", "10", "PADESC", false)]
		[InlineData("GLCompanies", "PAPRFX", "10", "PADESC", true)]
		[InlineData("GLDivisions", "PBPRFX", "10-001", "PBDESC", false)]
		[InlineData("GLDivisions", "PBPRFX", "10-001", "PBDESC", true)]
		[InlineData("GLBaseAccounts", "BSBASE", "1000", "BSTITLE", false)]
		[InlineData("GLBaseAccounts", "BSBASE", "1000", "BSTITLE", true)]
		public void AnAddedChangedOrDeletedRowIsReadBackFromTheSameStore(string entity, string key, string id, string description, bool glm)
		{
			// The GLM case creates master.GLM first and runs the same round trip against it; the
			// last assert checks that the file exists only in that case.
			if (glm) SampleFolder.Run("CreateGLM");
			TaskSession session;
			DataTable table = Get("Get" + entity, entity, out session);
			DataRow row = table.NewRow();
			row[key] = id;
			row[description] = "First";
			table.Rows.Add(row);
			SampleFolder.Run("Update" + entity, session);

			// Every check reads from a new session, so each value comes from the store and not
			// from the edited table.
			table = Get("Get" + entity, entity, out session);
			Assert.Equal("First", table.Rows[0][description]);
			table.Rows[0][description] = "Second";
			SampleFolder.Run("Update" + entity, session);

			table = Get("Get" + entity, entity, out session);
			Assert.Equal("Second", table.Rows[0][description]);
			table.Rows[0].Delete();
			Assert.Equal(0, table.Rows.Count);
			// The deletion is saved, and a fresh read finds no rows.
			SampleFolder.Run("Update" + entity, session);
			Assert.Equal(0, Get("Get" + entity, entity, out session).Rows.Count);
			Assert.Equal(glm, System.IO.File.Exists(System.IO.Path.Combine(_folder, "master.GLM")));
		}

		[Fact]
		public void DefaultAccountsAreSavedInTheConfigFileUntilThereIsAGLM()
		{
			TaskSession session;
			DataTable defaults = Get("GetGLDefaultAccounts", "GLDefaultAccounts", out session);
			defaults.Rows.Add(defaults.NewRow());
			defaults.Rows[0]["REACCT"] = "10-001-3000";
			// Without a GLM, the saved REACCT is read back from a new session.
			SampleFolder.Run("UpdateDefaultAccounts", session);
			Assert.Equal("10-001-3000", Get("GetGLDefaultAccounts", "GLDefaultAccounts", out session).Rows[0]["REACCT"]);

			SampleFolder.Run("CreateGLM");
			defaults = Get("GetGLDefaultAccounts", "GLDefaultAccounts", out session);
			// After CreateGLM, reads come from the GLM, whose row does not hold the earlier value,
			// so REACCT is DBNull.
			Assert.Equal(DBNull.Value, defaults.Rows[0]["REACCT"]);
			defaults.Rows[0]["REACCT"] = "20-001-3000";
			SampleFolder.Run("UpdateDefaultAccounts", session);
			Assert.Equal("20-001-3000", Get("GetGLDefaultAccounts", "GLDefaultAccounts", out session).Rows[0]["REACCT"]);
			// Fiscal controls are read in a session of their own after the update.
			Assert.Equal((short)1, ((DataSet)SampleFolder.Run("GetFiscalControls").GetValue("GLData")).Tables[GLServiceConstants.FiscalControlsTableName].Rows[0]["PERCODE"]);
		}

		[Fact]
		public void DefaultAccountsWithoutAGLMCanBeChangedAndPrefilledOnceStored()
		{
			TaskSession session;
			DataTable defaults = Get("GetGLDefaultAccounts", "GLDefaultAccounts", out session);
			defaults.Rows.Add(defaults.NewRow());
			defaults.Rows[0]["SPSACCT"] = "10-001-1000";
			defaults.Rows[0]["REACCT"] = "10-001-3000";
			SampleFolder.Run("UpdateDefaultAccounts", session);
			defaults = Get("GetGLDefaultAccounts", "GLDefaultAccounts", out session);
			// The second update changes only REACCT, and the stored row keeps SPSACCT.
			defaults.Rows[0]["REACCT"] = "10-001-3100";
			SampleFolder.Run("UpdateDefaultAccounts", session);
			DataRow stored = Get("GetGLDefaultAccounts", "GLDefaultAccounts", out session).Rows[0];
			Assert.Equal(new object[] { "10-001-1000", "10-001-3100" }, new[] { stored["SPSACCT"], stored["REACCT"] });
			// A prefill then still writes REACCT over the stored value.
			Prefill("10-001-3000");
		}

		[Fact]
		public void ACompanyIdSavedByAnotherSessionSinceTheReadIsRefused()
		{
			SampleFolder.Run("CreateGLM");
			TaskSession first, second;
			DataTable companies = Get("GetGLCompanies", "GLCompanies", out first);
			// A second session saves company 40 after the first has read its table.
			Get("GetGLCompanies", "GLCompanies", out second).Rows.Add("40", "Other");
			SampleFolder.Run("UpdateGLCompanies", second);
			DataRow row = companies.NewRow();
			// The id check consults the stored data, so 40 is refused although the first session's
			// own table lacks it.
			Assert.Equal("The id '40' is already in use.", Assert.Throws<RowColumnException>(() => row["PAPRFX"] = "40").Message);
			row["PAPRFX"] = "41";
			row["PADESC"] = "Mine";
			companies.Rows.Add(row);
			SampleFolder.Run("UpdateGLCompanies", first);
			// The first session's update adds only its own row, leaving two companies.
			Assert.Equal(2, Get("GetGLCompanies", "GLCompanies", out first).Rows.Count);
		}

		[Fact]
		public void ADivisionPrefixFillsItsSectionsAndBadEntriesAreRefused()
		{
			TaskSession session;
			DataTable divisions = Get("GetGLDivisions", "GLDivisions", out session);
			DataRow row = divisions.NewRow();
			row["PBDESC"] = "Main";
			row["PBPRFX"] = "10-001";
			divisions.Rows.Add(row);
			// Adding the row splits the prefix at the dash into PBALTA and PBALTB.
			Assert.Equal(new object[] { "10", "001" }, new[] { row["PBALTA"], row["PBALTB"] });

			DataRow nameless = divisions.NewRow();
			nameless["PBPRFX"] = "10-002";
			// A row without PBDESC is refused when it is added.
			Assert.Throws<RowColumnException>(() => divisions.Rows.Add(nameless));
			DataRow duplicate = divisions.NewRow();
			// A duplicate id is refused as soon as it is entered, before the row is added.
			Assert.Throws<RowColumnException>(() => duplicate["PBPRFX"] = "10-001");
		}

		[Fact]
		public void TheIntercompanyCheckboxFollowsBSICSTSBothWays()
		{
			SampleFolder.Run("CreateGLM");
			TaskSession session;
			DataTable accounts = Get("GetGLBaseAccounts", "GLBaseAccounts", out session);
			accounts.Rows.Add("1000", "Cash", 1, GLServiceConstants.BaseAccountIntercompanyType_Both);
			accounts.Rows.Add("2000", "Payables", 1, GLServiceConstants.BaseAccountIntercompanyType_NotIntercompany);
			SampleFolder.Run("UpdateGLBaseAccounts", session);

			accounts = Get("GetGLBaseAccounts", "GLBaseAccounts", out session);
			DataRow cash = accounts.Rows[0], payables = accounts.Rows[1];
			// IntercompanyUsage reads true for Both and false for NotIntercompany.
			Assert.Equal(new object[] { true, false }, new[] { cash[GLServiceConstants.IntercompanyUsage], payables[GLServiceConstants.IntercompanyUsage] });
			// Setting either column updates the other in the same row: true gives Both, false
			// gives NotIntercompany, and setting BSICSTS to Both gives true.
			payables[GLServiceConstants.IntercompanyUsage] = true;
			Assert.Equal(GLServiceConstants.BaseAccountIntercompanyType_Both, payables["BSICSTS"]);
			cash[GLServiceConstants.IntercompanyUsage] = false;
			Assert.Equal(GLServiceConstants.BaseAccountIntercompanyType_NotIntercompany, cash["BSICSTS"]);
			cash["BSICSTS"] = GLServiceConstants.BaseAccountIntercompanyType_Both;
			Assert.Equal(true, cash[GLServiceConstants.IntercompanyUsage]);
			DataRow again = accounts.NewRow();
			// A base account that is already stored is refused on entry.
			Assert.Throws<RowColumnException>(() => again["BSBASE"] = "1000");
		}

		[Fact]
		public void PrefillFillsAndSavesTheRetainedEarningsAccount()
		{
			Prefill("10-001-3000");
		}

		/// <summary>
		/// Two rows share the name GLRetainedEarnings, and only the first one's account is listed
		/// in the accounts table; the expected REACCT is that first account.
		/// </summary>
		private static void Prefill(string account)
		{
			TaskSession session = new TaskSession();
			DataTable named = new DataTable();
			named.Columns.Add("Name");
			named.Columns.Add("Account");
			named.Rows.Add("GLRetainedEarnings", account);
			named.Rows.Add("GLRetainedEarnings", "99-999-9999");
			session.SetValue("DefaultAccounts", new DataView(named));
			DataTable accounts = new DataTable(GLServiceConstants.AccountsTableName);
			accounts.Columns.Add("AACCT");
			accounts.Rows.Add(account);
			session.SetValue(GLServiceConstants.AccountsTableName, accounts);
			SampleFolder.Run("PrefillGLAccountsFromConfiguration", session);
			Assert.Equal(account, Get("GetGLDefaultAccounts", "GLDefaultAccounts", out session).Rows[0]["REACCT"]);
		}
	}
}
