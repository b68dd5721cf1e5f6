/*
 * Sets column default values on the GL company or division table held in the working set and
 * pushes the fiscal level and date defaults into that table's existing rows. Every setter that
 * affects those defaults calls RefreshInitialColumns. That method and RetrieveAccountingDates do
 * nothing until OnActivate sets _bActivated, so properties assigned beforehand take effect in one
 * pass at activation. DataTableName selects the table: "GLCompanies" or "GLDivisions", with any
 * other name left untouched. Fiscal and period dates can also come from an accounting-period
 * table, whose later edits are followed through a ColumnChanged handler.
 */
using Sage.AOF;
using Sage.CRE.GeneralLedger.Public;
using System;
using System.Data;

namespace Sage.Business.CRE.GeneralLedger
{
    public class PrefixColumnInitializerAgent : Agent
    {
        #region Private Members

        private bool _bPopulateDataFolderInformation = false;
        /// <summary>
        /// Gate for RefreshInitialColumns and RetrieveAccountingDates; it is set by OnActivate and
        /// never cleared, so after activation each qualifying setter rewrites the defaults
        /// immediately.
        /// </summary>
        private bool _bActivated = false;
        private string _sDataSetName = "";
        private string _sDataTableName = "";
        private string _sAccountingPeriodTableName = "";
        /// <summary>
        /// Both start true, so FiscalEntityLevel and BalanceSheetLevel report the company level
        /// unless they are set otherwise.
        /// </summary>
        private bool _bSingleCompany = true;
        private bool _bSingleEntity = true;
        /// <summary>
        /// Both start at the current date and time; PeriodEndingDate is replaced by a month-end
        /// date whenever PeriodEndingMonth or FiscalEndingDate is set.
        /// </summary>
        private DateTime _dtFiscalEndingDate = DateTime.Now;
        private DateTime _dtPeriodEndingDate = DateTime.Now;

        #endregion

        public PrefixColumnInitializerAgent()
        {
        }

        protected override void OnActivate()
        {
            // The flag is raised before refreshing, or RefreshInitialColumns would return at once.
            // If RetrieveAccountingDates then sets the dates, the defaults are refreshed again
            // with the retrieved values.
            _bActivated = true;
            RefreshInitialColumns();
            // A period table named before activation is read now.
            RetrieveAccountingDates();
        }

        #region Public Properties
        public string DataSetName
        {
            get { return _sDataSetName; }

            set
            {
                _sDataSetName = value;
                RefreshInitialColumns();
            }
        }

        public string DataTableName
        {
            get { return _sDataTableName; }

            set
            {
                _sDataTableName = value;
                RefreshInitialColumns();
            }
        }

        public bool SingleCompany
        {
            get { return _bSingleCompany; }
            
            set 
            { 
                _bSingleCompany = value; 
                RefreshInitialColumns(); 
            }
        }

        public bool SingleEntity
        {
            get { return _bSingleEntity; }
            
            set 
            { 
                _bSingleEntity = value; 
                RefreshInitialColumns(); 
            }
        }

        /// <summary>
        /// Division level when there are several companies, company level when SingleCompany. The
        /// populate methods use it to decide whether the company or the division table carries the
        /// real fiscal dates.
        /// </summary>
        public int FiscalEntityLevel
        {
            get
            {
                if (!SingleCompany)
                {
                    return GLServiceConstants.DivisionLevel;
                }
                else
                {
                    return GLServiceConstants.CompanyLevel;
                }
            }
        }

        /// <summary>
        /// Same rule keyed on SingleEntity; it supplies the balance-sheet level default.
        /// </summary>
        public int BalanceSheetLevel
        {
            get
            {
                if (!SingleEntity)
                {
                    return GLServiceConstants.DivisionLevel;
                }
                else
                {
                    return GLServiceConstants.CompanyLevel;
                }
            }
        }

        public bool PopulateDataFolderInformation
        {
            get { return _bPopulateDataFolderInformation; }
            
            set 
            { 
                _bPopulateDataFolderInformation = value; 
                RefreshInitialColumns(); 
            }
        }

        public DateTime FiscalEndingDate
        {
            get { return _dtFiscalEndingDate; }

            set 
            { 
                // Re-assigning the current month rebuilds PeriodEndingDate against the new year
                // end, and that in turn triggers a refresh.
                _dtFiscalEndingDate = value;

                // Pass this value through to the period end date to reconcile the presented dates
                PeriodEndingMonth = PeriodEndingMonth;
            }
        }

        public DateTime PeriodEndingDate
        {
            get { return _dtPeriodEndingDate; }

            set 
            { 
                _dtPeriodEndingDate = value;
                RefreshInitialColumns(); 
            }
        }

        public int PeriodEndingMonth
        {
            get { return _dtPeriodEndingDate.Month; }

            set 
            { 
                // Takes the last day of the given month in the year of the fiscal year end. For
                // example, with a year end in June, month 9 first gives the end of September of
                // that year, which is later than the year end, so September of the prior year is
                // used instead. value must be 1–12, or the DateTime constructor throws.
                DateTime ending = new DateTime(FiscalEndingDate.Year, value, DateTime.DaysInMonth(FiscalEndingDate.Year, value));

                // If you bring a year closer to the beginning of a period, the resulting
                // value will be greater than the fiscal ending date, creating inconsistencies.
                if (ending > FiscalEndingDate)
                {
                    ending = new DateTime(FiscalEndingDate.Year - 1, value, DateTime.DaysInMonth(FiscalEndingDate.Year - 1, value));
                }

                PeriodEndingDate = ending;
            }
        }

        /// <summary>
        /// Setting this after activation reads the dates immediately; before activation the read is
        /// deferred to OnActivate.
        /// </summary>
        public string AccountingPeriodTableName
        {
            get { return _sAccountingPeriodTableName; }

            set 
            { 
                _sAccountingPeriodTableName = value; 
                RetrieveAccountingDates(); 
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Selects the populate routine by exact table name; a missing table or any other name
        /// leaves everything unchanged.
        /// </summary>
        private void RefreshInitialColumns()
        {
            if (!_bActivated)
                return;

            DataTable dt = GetTable();

            if (null != dt)
            {
                if ("GLCompanies" == DataTableName)
                {
                    PopulateCompanyTable(dt);
                }
                else if ("GLDivisions" == DataTableName)
                {
                    PopulateDivisionTable(dt);
                }
            }
        }

        private void PopulateCompanyTable(DataTable dt)
        {
            if (null == dt)
                return;

            //1. Populate Variables

            //1.a Update Fiscal Entity Level (default)
            dt.Columns["PAFISC"].DefaultValue = FiscalEntityLevel;

            //1.b Update Balance Sheet Level
            if (GLServiceConstants.CompanyLevel == FiscalEntityLevel)
            {
                // Default to the same level as the Fiscal year
                dt.Columns["PABLLVL"].DefaultValue = BalanceSheetLevel;
                // Real period and fiscal dates are used only in this branch. In the branch below
                // they default to year 1, January 1 (the DateTime minimum), and the balance-sheet
                // level defaults to 1.
                dt.Columns["PAPDATE"].DefaultValue = PeriodEndingDate;
                dt.Columns["PAFDATE"].DefaultValue = FiscalEndingDate;
            }
            else
            {
                // Default to the most encompassing level possible
                dt.Columns["PABLLVL"].DefaultValue = 1;
                dt.Columns["PAPDATE"].DefaultValue = new DateTime(1, 1, 1);
                dt.Columns["PAFDATE"].DefaultValue = new DateTime(1, 1, 1);
            }

            //1.c Populate Data Folder Info (description and address only stored when importing a file
            ICompanyInfo ci = (new CompanyInfoServices()).GetCompanyInfo();

            // Data-folder company name and address become defaults only when requested. Otherwise
            // all seven columns default to an empty string, which is what rows created after the
            // flag is switched off receive.
            if (PopulateDataFolderInformation)
            {
                // Keeps the first 30 characters, so a 35-character name loses its last 5.
                string sDescription = ci.CompanyName;
                // The maximum length of the PADESC column is 30, so let's trim the company name if necessary.
                if (sDescription.Length > 30)
                    sDescription = sDescription.Remove(30, sDescription.Length - 30);

                dt.Columns["PADESC"].DefaultValue = sDescription;
                dt.Columns["PAADDR1"].DefaultValue = ci.Address1;
                dt.Columns["PAADDR2"].DefaultValue = ci.Address2;
                dt.Columns["PACITY"].DefaultValue = ci.City;
                dt.Columns["PASTATE"].DefaultValue = ci.State;
                dt.Columns["PAZIP"].DefaultValue = ci.Zip;
                dt.Columns["PAPHONE"].DefaultValue = ci.Phone;
            }
            else
            {
                dt.Columns["PADESC"].DefaultValue = "";
                dt.Columns["PAADDR1"].DefaultValue = "";
                dt.Columns["PAADDR2"].DefaultValue = "";
                dt.Columns["PACITY"].DefaultValue = "";
                dt.Columns["PASTATE"].DefaultValue = "";
                dt.Columns["PAZIP"].DefaultValue = "";
                dt.Columns["PAPHONE"].DefaultValue = "";
            }

            // Only non-deleted rows with a non-empty PAPRFX are updated, and within them only
            // PAFISC, PABLLVL, PAPDATE and PAFDATE. A cell already holding DBNull keeps it; any
            // other value is replaced by the new default.
            foreach (DataRow row in dt.Rows)
            {
                // Ignore the blank rows as these indicate the end of the dt
                // row may be null, or deleted by the user
                if (null != row && DataRowState.Deleted != row.RowState)
                {
                    if (row["PAPRFX"].ToString().Length > 0)
                    {
                        foreach (DataColumn col in dt.Columns)
                        {
                            if (null != col)
                            {
                                string sProperty = col.ColumnName;
                                if ("PAFISC" == sProperty || "PABLLVL" == sProperty ||
                                  "PAPDATE" == sProperty || "PAFDATE" == sProperty)
                                {
                                    if ((null != dt.Columns[sProperty].DefaultValue) &&
                                        (Type.GetType("System.DBNull") != row[sProperty].GetType()))
                                    {
                                        row[sProperty] = dt.Columns[sProperty].DefaultValue;
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Mirrors PopulateCompanyTable for the PB columns, except that no fiscal level column is
        /// set and real dates are used only when the fiscal level is the division.
        /// </summary>
        private void PopulateDivisionTable(DataTable dt)
        {
            if (null == dt)
                return;

            if ((GLServiceConstants.DivisionLevel == FiscalEntityLevel))
            {
                // Default to the same level as the Fiscal year
                dt.Columns["PBBLLVL"].DefaultValue = BalanceSheetLevel;
                dt.Columns["PBPDATE"].DefaultValue = PeriodEndingDate;
                dt.Columns["PBFDATE"].DefaultValue = FiscalEndingDate;
            }
            else
            {
                // Default to the most encompassing level possible
                dt.Columns["PBBLLVL"].DefaultValue = 1;
                dt.Columns["PBPDATE"].DefaultValue = new DateTime(1, 1, 1);
                dt.Columns["PBFDATE"].DefaultValue = new DateTime(1, 1, 1);
            }

            // Populate Data Folder Info (description and address only stored when importing a file
            ICompanyInfo ci = (new CompanyInfoServices()).GetCompanyInfo();

            if (PopulateDataFolderInformation)
            {
                string sDescription = ci.CompanyName;
                if (sDescription.Length > 30)
                    sDescription = sDescription.Remove(30, sDescription.Length - 30);

                dt.Columns["PBDESC"].DefaultValue = sDescription;
                dt.Columns["PBADDR1"].DefaultValue = ci.Address1;
                dt.Columns["PBADDR2"].DefaultValue = ci.Address2;
                dt.Columns["PBCITY"].DefaultValue = ci.City;
                dt.Columns["PBSTATE"].DefaultValue = ci.State;
                dt.Columns["PBZIP"].DefaultValue = ci.Zip;
                dt.Columns["PBPHONE"].DefaultValue = ci.Phone;
            }
            else
            {
                dt.Columns["PBDESC"].DefaultValue = "";
                dt.Columns["PBADDR1"].DefaultValue = "";
                dt.Columns["PBADDR2"].DefaultValue = "";
                dt.Columns["PBCITY"].DefaultValue = "";
                dt.Columns["PBSTATE"].DefaultValue = "";
                dt.Columns["PBZIP"].DefaultValue = "";
                dt.Columns["PBPHONE"].DefaultValue = "";
            }

            // Same filter as the company loop: non-deleted rows with a non-empty PBPRFX, updating
            // only those PBBLLVL, PBPDATE and PBFDATE cells that are not DBNull.
            foreach (DataRow row in dt.Rows)
            {
                // Ignore the blank rows as these indicate the end of the dt
                // row may be null, or deleted by the user
                if ((null != row) && (DataRowState.Deleted != row.RowState) && (row["PBPRFX"].ToString().Length > 0))
                {
                    foreach (DataColumn col in dt.Columns)
                    {
                        if (null != col)
                        {
                            string sProperty = col.ColumnName;
                            if ("PBBLLVL" == sProperty || "PBPDATE" == sProperty || "PBFDATE" == sProperty)
                            {
                                if ((null != dt.Columns[sProperty].DefaultValue) &&
                                    (Type.GetType("System.DBNull") != row[sProperty].GetType()))
                                {
                                    row[sProperty] = dt.Columns[sProperty].DefaultValue;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the fiscal year end and entry month from the first row, so the table must have at
        /// least one row. The year end is set before the month so the month resolves against it.
        /// Each call that gets this far adds a further ColumnChanged subscription.
        /// </summary>
        private void RetrieveAccountingDates()
        {
            if (!_bActivated)
                return;

            if ((null != AccountingPeriodTableName) &&
                (0 < AccountingPeriodTableName.Length) &&
                workingSet.Contains(AccountingPeriodTableName))
            {
                DataTable dt = (DataTable)workingSet.GetValue(AccountingPeriodTableName);

                if (null != dt)
                {
                    FiscalEndingDate = (DateTime)dt.Rows[0][GLServiceConstants.FiscalYearEnd];
                    PeriodEndingMonth = Convert.ToUInt16(dt.Rows[0][GLServiceConstants.EntryMonth]);

                    dt.ColumnChanged +=
                        new DataColumnChangeEventHandler(dt_ColumnChanged);
                }
            }
        }

        /// <summary>
        /// Same lookup as the other table helpers in these agents: the named DataSet first, then a
        /// table stored directly under DataTableName, with null when the name is empty or nothing
        /// resolves.
        /// </summary>
        private DataTable GetTable()
        {
            DataTable returnValue = null;

            // The current package's specs only needs a DataTable... this feature is
            // the basis for a match merge, but the research has not been completed for
            // DataSet implementation.
            if (null == DataTableName || 0 == DataTableName.Length)
            {
                return returnValue;
            }

            DataSet ds = null;

            if ((null != DataSetName) && (0 != DataSetName.Length) &&
                workingSet.Contains(DataSetName))
            {
                ds = (DataSet)workingSet.GetValue(DataSetName);
            }

            if ((null != ds) && ds.Tables.Contains(DataTableName))
            {
                returnValue = ds.Tables[DataTableName];
            }

            if ((null == returnValue) && workingSet.Contains(DataTableName))
            {
                returnValue =
                    (DataTable)workingSet.GetValue(DataTableName);
            }

            return returnValue;
        }

        #endregion

        #region Data Change Event

        /// <summary>
        /// Follows later edits to the accounting-period table: a new entry month or fiscal year end
        /// is applied from the proposed value, which recomputes PeriodEndingDate and refreshes the
        /// defaults.
        /// </summary>
        private void dt_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            if (e.Column.ColumnName == GLServiceConstants.EntryMonth)
            {
                PeriodEndingMonth = Convert.ToUInt16(e.ProposedValue);
            }
            else if (e.Column.ColumnName == GLServiceConstants.FiscalYearEnd)
            {
                FiscalEndingDate = (DateTime)e.ProposedValue;
            }
        }

        #endregion
    }
}
