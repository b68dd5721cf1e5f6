/*
 * Tests the general ledger account lists and account services against a sample data folder. Each
 * test fills the GLM tables with SQL through the SampleFolder helpers. It then builds a list
 * provider from GLAccountListProviderFactory for a section number and an optional view name, and
 * compares the value-member column of every row its data view holds. The account-service test also
 * checks the answers on a folder where CreateGLM has not run yet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Sage.AOF;
using Sage.Business.AOF;
using Sage.Business.CRE.GeneralLedger;
using Xunit;

namespace GL.Tests
{
	/// <summary>
	/// xUnit runs test classes of one collection one after another, so tests that share the "data
	/// folder" collection never run at the same time.
	/// </summary>
	[Collection("data folder")]
	public class AccountListTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so every test gets the folder from its own
		/// SampleFolder.Create call, and Glm writes to that folder.
		/// </summary>
		private readonly string _folder = SampleFolder.Create();

		/// <summary>A GLM of two companies and their divisions, a base account and an account.</summary>
		private void Ledger(int prefixA10Fiscal = 1, int prefixA10Level = 1)
		{
			// CreateGLM runs first so the GLM exists before the SQL below writes its prefix and
			// account rows.
			SampleFolder.Run("CreateGLM");
			// The two parameters set only prefix A '10' (PAFISC and PABLLVL, both 1 by default).
			// Prefix '20' is fixed at 2 and 2, its AB prefixes are at level 2, and only
			// '20-001-0001' exists at ABC level.
			Glm("UPDATE GLM_MASTER_FISCAL_CONTROLS SET FISCLVL = 2;"
				+ "INSERT INTO GLM_MASTER_ACCOUNT_PREFIX_A (PAPRFX, PADESC, PAFISC, PABLLVL) VALUES ('10', 'Main', " + prefixA10Fiscal + ", " + prefixA10Level + "), ('20', 'Other', 2, 2);"
				+ "INSERT INTO GLM_MASTER_ACCOUNT_PREFIX_AB (PBPRFX, PBDESC, PBALTA, PBBLLVL) VALUES ('10-000', 'BS', '10', 1), ('10-001', 'PL', '10', 1), ('20-000', 'BS2', '20', 2), ('20-001', 'PL2', '20', 2);"
				+ "INSERT INTO GLM_MASTER_ACCOUNT_PREFIX_ABC (PCPRFX, PCDESC, PCBLLVL) VALUES ('20-001-0001', 'Job', 2);"
				+ "INSERT INTO GLM_MASTER_BASE_ACCOUNT VALUES ('1000', 'Cash', 1, 0);"
				+ "INSERT INTO GLM_MASTER_ACCOUNT VALUES ('10-001-1000', 'Cash')");
		}

		private void Glm(string sql) { SampleFolder.Glm(_folder, sql); }

		/// <summary>
		/// A null view name leaves ViewName unset. The cast expects the legacy parameters to give a
		/// ListProvider.
		/// </summary>
		private static ListProvider List(int section, string view = null)
		{
			return (ListProvider)new GLAccountListProviderFactory().Create(new ListProviderFactoryLegacyParams { SectionNumber = section, ViewName = view });
		}

		/// <summary>
		/// Reads the rows in the order of the underlying view, so a filter set on the list changes
		/// what is returned.
		/// </summary>
		private static string[] Shown(ListProvider list)
		{
			List<string> values = new List<string>();
			foreach (DataRowView row in list.DataView.UnderlyingDataView) values.Add(row[list.ValueMember].ToString());
			return values.ToArray();
		}

		[Fact]
		public void EachSectionNumberGetsItsList()
		{
			Ledger();
			// Section 0 is expected to be the account list, with AACCT and ATITLE as its visible
			// columns.
			Assert.Equal(new[] { "AACCT", "ATITLE" }, List(0).VisibleColumnNames);
			Assert.Equal(new[] { "10-001-1000" }, Shown(List(0)));
			Assert.Equal(new[] { "1000" }, Shown(List(8)));
			// Section 8 gives the base account and section 6 gives all four AB prefixes, whatever
			// their level.
			Assert.Equal(new[] { "10-000", "10-001", "20-000", "20-001" }, Shown(List(6)));
			// With BLEN and CLEN equal to ALEN, section 1 is expected to take its values from the
			// prefix A column PAPRFX.
			Glm("UPDATE GLM_MASTER_ACCOUNT_FORMAT SET BLEN = ALEN, CLEN = ALEN");
			Assert.Equal("PAPRFX", List(1).ValueMember);
			// 6 and 11 are the lengths of '10-000' and '20-001-0001', so section 11 then lists the
			// one ABC prefix.
			Glm("UPDATE GLM_MASTER_ACCOUNT_FORMAT SET BLEN = 6, CLEN = 11");
			Assert.Equal(new[] { "20-001-0001" }, Shown(List(11)));
			// No section 12 exists, and the error text is expected to contain "section".
			// Parameters that are not the legacy kind give null.
			Assert.Contains("section", Assert.Throws<ArgumentException>(() => List(12)).Message);
			Assert.Null(new GLAccountListProviderFactory().Create(new ListProviderFactoryParams()));
		}

		[Fact]
		public void TheBalanceSheetViewAndFilterShowBalanceSheetPrefixes()
		{
			Ledger();
			// The "balance sheet" view leaves out '10-001' and lists the other three AB prefixes.
			Assert.Equal(new[] { "10-000", "20-000", "20-001" }, Shown(List(2, "balance sheet")));
			ListProvider list = List(2);
			// This filter is expected to give both AB prefixes whose PBALTA is '10'.
			list.SetFilter("BalanceSheetAccountFilter", "10-000");
			Assert.Equal(new[] { "10-000", "10-001" }, Shown(list));
			// Turning on ShowBalanceSheetPrefixesOnly replaces that result with the three
			// balance-sheet prefixes of the view.
			list.SetFilter("ShowBalanceSheetPrefixesOnly", true);
			Assert.Equal(new[] { "10-000", "20-000", "20-001" }, Shown(list));
			// The view named "BalanceSheet" with the flag set to false lists all four AB prefixes.
			list = List(2, "BalanceSheet");
			list.SetFilter("ShowBalanceSheetPrefixesOnly", false);
			Assert.Equal(4, Shown(list).Length);
		}

		[Fact]
		public void AccountServicesReadLevelsAndBalanceSheetPrefixes()
		{
			GLAccountServices services = new GLAccountServices();
			// CreateGLM has not run yet, so the level is expected to be Undefined and the
			// balance-sheet prefix empty.
			Assert.Equal(GLFiscalEntityLevelDataFolderOrPrefix.Undefined, services.GetFiscalEntityLevel());
			Assert.Equal("", services.GetBalanceSheetPrefix("10-001"));

			Ledger();
			// A fresh GLAccountServices is built after each change to the data instead of reusing
			// the earlier one.
			services = new GLAccountServices();
			Assert.Equal(2, services.GetPrefixSectionsCount());
			Assert.Equal(GLFiscalEntityLevelDataFolderOrPrefix.PrefixLevel, services.GetFiscalEntityLevel());
			// For prefix '20-001' the level is expected at prefix B, while the folder as a whole
			// reports PrefixLevel.
			Assert.Equal(GLFiscalEntityLevelDataFolderOrSpecificPrefix.PrefixBLevel, services.GetFiscalEntityLevel("20-001"));
			Assert.Equal("10000", services.GetBalanceSheetPrefix("10-001"));
			Assert.Equal("20-001", services.GetBalanceSheetPrefix("20-001"));

			// Adds a third field code section, as GlmDataTests does, and widens CLEN to 11 so that
			// three-part prefixes give the longer results below.
			SampleFolder.Sql(_folder, "INSERT INTO FieldCodeSections VALUES (9, 3, 4, '-')");
			Glm("UPDATE GLM_MASTER_ACCOUNT_FORMAT SET CLEN = 11");
			services = new GLAccountServices();
			Assert.Equal("100000000", services.GetBalanceSheetPrefix("10-001-0001"));
			Assert.Equal("200010000", services.GetBalanceSheetPrefix("20-001-0001"));
		}
	}
}
