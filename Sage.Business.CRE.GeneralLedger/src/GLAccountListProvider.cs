/*
 * Supplies list providers for general ledger account lookups, chosen by a legacy section number,
 * and holds a set of internal command-name constants. The factory maps section 0 to full accounts
 * and the base-account sections to base accounts. The prefix sections go to one of three prefix
 * providers, picked by how many prefix sections the ledger defines. Each concrete provider only
 * names its entity, operation set, table and columns for the ListProvider base. The prefix
 * providers share a base that adds two computed columns to the loaded table, fills them on first
 * use and rebuilds the view's row filter whenever either filter property is set.
 */
using System;
using System.Data;

using Sage.AOF;
using Sage.Business.AOF;
using Sage.Data.CRE;

namespace Sage.Business.CRE.GeneralLedger
{
    #region GLAccountListProviderFactory

    public class GLAccountListProviderFactory : IListProviderFactory
    {
        #region IListProviderFactory Members

        /// <summary>
        /// Only legacy parameters carry a section number, so any other parameter object yields null
        /// instead of a provider. Section numbers outside the listed cases, such as 12 or -1, throw
        /// ArgumentException, so callers must handle both outcomes.
        /// </summary>
        public IListProvider Create(IListProviderFactoryParams param)
        {
            IListProviderFactoryLegacyParams legacyParams = param as IListProviderFactoryLegacyParams;

            if (legacyParams == null)
            {
                return null;
            }

            switch (legacyParams.SectionNumber)
            {
                case 0: // Single: Full Account selected
                    return new GLFullAccountListProvider();

                case 1: // Single: Prefix Only
                case 2:
                case 3:
                case 6: // Prefix A is part of a Multi Section, thus we'd expect the query would use a filter parameter to specifiy which list
                case 9: // Prefix AB is part of a Multi Section, thus we'd expect the query would use a filter parameter to specifiy which list
                case 10:
                case 11:
                    // The prefix provider returned depends on the ledger's prefix section count,
                    // not on the section number, so sections 1, 6 and 10 all get the same provider
                    // type for a given ledger.
                    return CreatePrefixListProvider(param);

                case 4: // Single: Base Account w/o Suffix
                case 5: // Single: Base Account w/Suffix
                case 7: // Multi: Base Account w/o Suffix
                case 8: // Multi: Base Account w/o Suffix
                    // Single and multi base-account sections, with or without suffix, share one
                    // provider with no extra filtering.
                    return new GLBaseAccountListProvider();

                default:
                    throw new ArgumentException("Invalid GL section number");
            }
        }

        /// <summary>
        /// Reads the number of prefix sections from the first cell of the first table returned by
        /// the GLPrefix entity's GLPrefixSectionCount operation set. The query runs on every call,
        /// and the cell is unboxed straight to int, so it must hold an Int32. A count of 2 gives
        /// the AB provider. Any count other than 1, 2 or 3 returns null, which Create passes back
        /// unchanged.
        /// </summary>
        private IListProvider CreatePrefixListProvider(IListProviderFactoryParams param)
        {
            DataSet prefixSectionCount = EntityServiceFactory.Create(CRESessionFactory.GetCRESession())
                .GetEntity("GLPrefix", "GLPrefixSectionCount");

            switch ((int)prefixSectionCount.Tables[0].Rows[0][0])
            {
                case 1:
                    return new GLPrefixAListProvider(param);
                case 2:
                    return new GLPrefixABListProvider(param);
                case 3:
                    return new GLPrefixABCListProvider(param);
                default:
                    return null;
            }
        }

        #endregion
    }

    #endregion

    #region GLFullAccountListProvider

    /// <summary>
    /// Lists complete account numbers from GLAccount, keyed and displayed by AACCT with ATITLE as a
    /// second visible column, and adds no row filtering.
    /// </summary>
    class GLFullAccountListProvider : ListProvider
    {
        public override string ValueMember
        {
            get { return "AACCT"; }
        }

        public override string DisplayMember
        {
            get { return "AACCT"; }
        }

        public override string DisplayMemberVerbose
        {
            get { return "AACCT"; }
        }

        protected override string EntityName
        {
            get { return "GLAccount"; }
        }

        protected override string OperationSet
        {
            get { return "GLAccountList"; }
        }

        public override string MetaDataTableName
        {
            get { return "GLM_MASTER_ACCOUNT"; }
        }

        protected override string VisibleColumns
        {
            get { return "AACCT, ATITLE"; }
        }
    }
    #endregion

    #region GLPrefixListProviderBase
    /// <summary>
    /// Extends the loaded table with a computed balance-sheet prefix for each row and a Y/N flag
    /// for whether the row is itself that prefix, then filters the view on those columns.
    /// Subclasses supply only names, and the column their ValueMember returns is the one each row's
    /// prefix is computed from.
    /// </summary>
    abstract class GLPrefixListProviderBase : ListProvider
    {
        #region Constructors - IListProviderFactory
        /// <summary>
        /// A view named BalanceSheet or Balance Sheet, in any letter case, turns on the
        /// balance-sheet-only filter. The setter calls SetRowFilter, so rows are annotated and
        /// filtered while this constructor runs. The subclass overrides used then return constants,
        /// so they already give the right names.
        /// </summary>
        public GLPrefixListProviderBase(IListProviderFactoryParams param)
        {
            if (String.Compare(param.ViewName, "BalanceSheet", true) == 0 ||
                String.Compare(param.ViewName, "Balance Sheet", true) == 0)
            {
                ShowBalanceSheetPrefixesOnly = true;
            }
        }
        #endregion

        #region Data Members
        /// <summary>
        /// Set only after every row has been annotated, so the per-row work is done once. If that
        /// loop throws, the next filter change starts it again.
        /// </summary>
        private bool _bInitializedFilterData = false;
        private bool _bShowBalanceSheetPrefixesOnly;
        /// <summary>
        /// Null or empty means no prefix filter is applied.
        /// </summary>
        private String _balanceSheetPrefixFilter = null;
        #endregion

        #region Filtering

        /// <summary>
        /// True overrides any BalanceSheetPrefixFilter value; false falls back to that filter if
        /// one is set.
        /// </summary>
        [FilterProperty("ShowBalanceSheetPrefixesOnly")]
        private bool ShowBalanceSheetPrefixesOnly
        {
            get
            {
                return _bShowBalanceSheetPrefixesOnly;
            }
            set
            {
                _bShowBalanceSheetPrefixesOnly = value;
                SetRowFilter();
            }
        }

        /// <summary>
        /// Exact match on the computed BSPrefix column, applied only while
        /// ShowBalanceSheetPrefixesOnly is false. The attribute names it BalanceSheetAccountFilter,
        /// which differs from the property name.
        /// </summary>
        [FilterProperty("BalanceSheetAccountFilter")]
        private String BalanceSheetPrefixFilter
        {
            get
            {
                return _balanceSheetPrefixFilter;
            }
            set
            {
                _balanceSheetPrefixFilter = value;
                SetRowFilter();
            }
        }

        #endregion

        #region Overides

        /// <summary>
        /// Adds the two computed string columns on first access. The BSPrefix check stops later
        /// reads from adding them again, which DataColumnCollection.Add would reject as a duplicate
        /// name. Both stay null until PrepareForFilter fills them.
        /// </summary>
        public override DataTable UnfilteredDataTable
        {
            get
            {
                DataTable udtable = base.UnfilteredDataTable;
                if (udtable.Columns["BSPrefix"] == null)
                {
                    udtable.Columns.Add("BSPrefix", typeof(System.String));
                    udtable.Columns.Add("IsBSPrefix", typeof(System.String));
                }
                return udtable;
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the filter from both properties each time either changes, annotating rows first
        /// so the filter's columns hold values.
        /// </summary>
        private void SetRowFilter()
        {
            SortableDataView sdView = this.DataView as SortableDataView;
            PrepareForFilter();
            if (this.ShowBalanceSheetPrefixesOnly)
            {
                sdView.UnderlyingDataView.RowFilter = "IsBSPrefix = 'Y'";
            }
            else if (!String.IsNullOrEmpty(this.BalanceSheetPrefixFilter))
            {
                // Doubling quotes keeps an apostrophe literal: a filter of A'B becomes BSPrefix =
                // 'A''B'.
                sdView.UnderlyingDataView.RowFilter = "BSPrefix = '" + this.BalanceSheetPrefixFilter.Replace("'", "''") + "'";
            }
            else
            {
                sdView.UnderlyingDataView.RowFilter = String.Empty;
            }
        }

        /// <summary>
        /// Stores each row's formatted balance-sheet prefix in BSPrefix and marks IsBSPrefix Y when
        /// that prefix equals the row's own value, ignoring case.
        /// </summary>
        private void PrepareForFilter()
        {
            if (!_bInitializedFilterData)
            {
                GLAccountServices accountServices = new GLAccountServices();
                FormattingService formattingService = new FormattingService();
                foreach (DataRow row in UnfilteredDataTable.Rows)
                {
                    // The as cast turns DBNull into null, so a row with no value passes null to
                    // GetBalanceSheetPrefix.
                    String value = row[this.ValueMember] as string;
                    // Both are compared formatted: the balance-sheet prefix comes back unformatted.
                    String prefix = formattingService.FormatText(MetaDataTableName, ValueMember, accountServices.GetBalanceSheetPrefix(value));
                    row["BSPrefix"] = prefix;
                    // For example, a row valued 1000 whose formatted prefix is 1000 gets Y, while
                    // a row valued 1100 with prefix 1000 gets N and is hidden by the
                    // balance-sheet-only filter.
                    row["IsBSPrefix"] = String.Compare(prefix, value, true) == 0 ? "Y" : "N";
                }
                _bInitializedFilterData = true;
            }
        }
    }
    #endregion

    #region GLPrefixAListProvider

    /// <summary>
    /// First prefix level, reading PAPRFX values with their PADESC descriptions from the GLPrefix
    /// entity.
    /// </summary>
    class GLPrefixAListProvider : GLPrefixListProviderBase
    {
        public GLPrefixAListProvider(IListProviderFactoryParams param)
            : base(param) { }

        public override string ValueMember
        {
            get
            {
                return "PAPRFX";
            }
        }

        public override string DisplayMember
        {
            get
            {
                return "PAPRFX";
            }
        }

        public override string DisplayMemberVerbose
        {
            get
            {
                return "PAPRFX";
            }
        }

        protected override string EntityName
        {
            get
            {
                return "GLPrefix";
            }
        }

        public override string MetaDataTableName
        {
            get
            {
                return "GLM_MASTER_ACCOUNT_PREFIX_A";
            }
        }

        protected override string OperationSet
        {
            get
            {
                return "GLPrefixAList";
            }
        }

        protected override string VisibleColumns
        {
            get
            {
                return "PAPRFX, PADESC";
            }
        }
    }
    #endregion

    #region GLPrefixABListProvider

    /// <summary>
    /// Second prefix level: the same shape as the A provider, with PB columns and its own operation
    /// set and metadata table.
    /// </summary>
    class GLPrefixABListProvider : GLPrefixListProviderBase
    {
        public GLPrefixABListProvider(IListProviderFactoryParams param)
            : base(param) { }

        public override string ValueMember
        {
            get
            {
                return "PBPRFX";
            }
        }

        public override string DisplayMember
        {
            get
            {
                return "PBPRFX";
            }
        }

        public override string DisplayMemberVerbose
        {
            get
            {
                return "PBPRFX";
            }
        }

        protected override string EntityName
        {
            get
            {
                return "GLPrefix";
            }
        }

        protected override string OperationSet
        {
            get
            {
                return "GLPrefixABList";
            }
        }

        public override string MetaDataTableName
        {
            get
            {
                return "GLM_MASTER_ACCOUNT_PREFIX_AB";
            }
        }

        protected override string VisibleColumns
        {
            get
            {
                return "PBPRFX, PBDESC";
            }
        }
    }
    #endregion

    #region GLPrefixABCListProvider

    /// <summary>
    /// Third prefix level, using the PC columns; otherwise the same as the A and AB providers.
    /// </summary>
    class GLPrefixABCListProvider : GLPrefixListProviderBase
    {
        public GLPrefixABCListProvider(IListProviderFactoryParams param)
            : base(param) { }

        public override string ValueMember
        {
            get
            {
                return "PCPRFX";
            }
        }

        public override string DisplayMember
        {
            get
            {
                return "PCPRFX";
            }
        }

        public override string DisplayMemberVerbose
        {
            get
            {
                return "PCPRFX";
            }
        }

        protected override string EntityName
        {
            get
            {
                return "GLPrefix";
            }
        }

        protected override string OperationSet
        {
            get
            {
                return "GLPrefixABCList";
            }
        }

        public override string MetaDataTableName
        {
            get
            {
                return "GLM_MASTER_ACCOUNT_PREFIX_ABC";
            }
        }

        protected override string VisibleColumns
        {
            get
            {
                return "PCPRFX, PCDESC";
            }
        }
    }
    #endregion

    #region GLBaseAccountListProvider

    /// <summary>
    /// Lists base accounts from GLBaseAccount by BSBASE with their titles, and, like the
    /// full-account provider, adds no filtering.
    /// </summary>
    class GLBaseAccountListProvider : ListProvider
    {
        public override string ValueMember
        {
            get { return "BSBASE"; }
        }

        public override string DisplayMember
        {
            get { return "BSBASE"; }
        }

        public override string DisplayMemberVerbose
        {
            get { return "BSBASE"; }
        }

        protected override string EntityName
        {
            get { return "GLBaseAccount"; }
        }

        protected override string OperationSet
        {
            get { return "GLBaseAccountList"; }
        }

        public override string MetaDataTableName
        {
            get { return "GLM_MASTER_BASE_ACCOUNT"; }
        }

        protected override string VisibleColumns
        {
            get { return "BSBASE, BSTITLE"; }
        }
    }
    #endregion


    /// <summary>
    /// Holds names of commands and usage keys, with GLM and Config variants for getting and
    /// updating companies, divisions, base accounts and default accounts. The private constructor
    /// means the class is used only through its constants.
    /// </summary>
    internal class InternalGLServiceConstants
    {
        private InternalGLServiceConstants()
        { }

        public const string GLCompanies_FromGLM_GetCommand       = "GetGLCompanies_FromGLM";
        public const string GLCompanies_FromConfig_GetCommand    = "GetGLCompanies_FromConfig";
        public const string GLCompanies_InGLM_UpdateCommand      = "UpdateCompanies_InGLM";
        public const string GLCompanies_InConfig_UpdateCommand   = "UpdateCompanies_InConfig";

        public const string GLDivisions_FromGLM_GetCommand       = "GetGLDivisions_FromGLM";
        public const string GLDivisions_FromConfig_GetCommand    = "GetGLDivisions_FromConfig";
        public const string GLDivisions_InGLM_UpdateCommand      = "UpdateGLDivisions_InGLM";
        public const string GLDivisions_InConfig_UpdateCommand   = "UpdateGLDivisions_InConfig";

        public const string GLBaseAccounts_FromGLM_GetCommand    = "GetGLBaseAccounts_FromGLM";
        public const string GLBaseAccounts_FromConfig_GetCommand = "GetGLBaseAccounts_FromConfig";
        public const string GLBaseAccounts_InGLM_UpdateCommand   = "UpdateGLBaseAccounts_InGLM";
        public const string GLBaseAccounts_InConfig_UpdateCommand = "UpdateGLBaseAccounts_InConfig";

        public const string GLDefaultAccounts_FromGLM_GetCommand    = "GetGLDefaultAccounts_FromGLM";
        public const string GLDefaultAccounts_FromConfig_GetCommand = "GetGLDefaultAccounts_FromConfig";
        public const string GLDefaultAccounts_InGLM_UpdateCommand   = "UpdateGLDefaultAccounts_InGLM";
        public const string GLDefaultAccounts_InConfig_UpdateCommand = "UpdateGLDefaultAccounts_InConfig";

        public const string GLAccountingPeriods_ReadOnlyPeriodsCommand = "ReadOnlyAccountingPeriods";

        public const string GLUses13PeriodAccountingSummarized_GetCommand   = "GLUses13PeriodAccounting_Summarized";
        public const string GLUses13PeriodAccountingSummarized_Usage        = "GL13PeriodAccountingUsage";

        public const string GLUses13PeriodAccounting_FromGLM_GetCommand         = "GLUses13PeriodAccounting_FromGLM";
        public const string GLUses13PeriodAccounting_ControlUsage               = "Control_U13PA";
        public const string GLUses13PeriodAccounting_PrefixAUsage               = "PrefixA_U13PA";
        public const string GLUses13PeriodAccounting_PrefixABUsage              = "PrefixAB_U13PA";
        public const string GLUses13PeriodAccounting_PrefixABCUsage             = "PrefixABC_U13PA";

        public const string DoCloseAllPriorPeriods = "DoCloseAllPriorPeriods";

        public const string PrefillGLAccountsFromConfiguration_Internal = "PrefillGLAccountsFromConfiguration_Internal";
    }
}
