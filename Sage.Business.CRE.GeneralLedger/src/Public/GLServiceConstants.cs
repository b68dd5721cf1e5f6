namespace Sage.CRE.GeneralLedger.Public
{
	/// <summary>
	/// Names and values the GL agents and services share: working-set and table names, the
	/// account field code and its sections, levels and base account codes.
	/// </summary>
	public sealed class GLServiceConstants
	{
		private GLServiceConstants() { }

		public const string AccountingPeriodTableName = "GLAccountingPeriods";
		public const string FiscalYearEnd = "FiscalYearEnd";
		public const string EntryMonth = "EntryMonth";
		public const string IntercompanyAccountsTableName = "GLIntercompanyAccounts";
		public const string IntercompanyPayableBaseAccount = "IntercompanyPayableBaseAccount";
		public const string IntercompanyReceivableBaseAccount = "IntercompanyReceivableBaseAccount";
		public const string IntercompanyUsage = "IntercompanyUsage";
		public const string FiscalControlsTableName = "GLFiscalControls";
		public const string AccountFormatTableName = "GLAccountFormat";
		public const string JournalsTableName = "GLJournals";
		public const string PrefixTableName = "GLPrefix";
		public const string AccountsTableName = "GLAccounts";
		public const string BaseAccountsTableName = "GLBaseAccounts";

		/// <summary>The custom field code of a GL account and its company, division and base sections.</summary>
		public const int AccountCustomFieldCode = 9;
		public const int AccountCompanyCustomSectionCode = 1;
		public const int AccountDivisionCustomSectionCode = 2;
		public const int AccountBaseCustomSectionCode = 4;

		/// <summary>Fiscal and balance-sheet levels: the company (prefix A) or the division (prefix AB).</summary>
		public const int CompanyLevel = 1;
		public const int DivisionLevel = 2;

		/// <summary>BSICSTS values.</summary>
		public const short BaseAccountIntercompanyType_NotIntercompany = 0;
		public const short BaseAccountIntercompanyType_Both = 3;

		/// <summary>BSTYPE of the suspense base account.</summary>
		public const short BaseAccountTypes_Suspense = 9;
	}
}
