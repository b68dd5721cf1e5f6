/*
 * Seeds the general-ledger company, division and base-account tables held in the working set with
 * their first records, and stores the full suspense account for later use. OnActivate first asks
 * the data folder service whether a master .glm file exists. That flag, kept in _bGLMExists,
 * decides the mode: on a new database suspense records are added, and on import those are skipped
 * and the existing data is queried to avoid duplicate keys. Company and division creation each
 * activate a PrefixColumnInitializerAgent on their table so new rows pick up its column defaults.
 * All suspense and sample codes are built from section lengths that FieldSectionLength caches in
 * the working set.
 */
using Sage.AOF;
using Sage.Business.AOF;
using Sage.Data.AOF;
using Sage.Data.CRE;
using Sage.CRE.GeneralLedger.Public;
using System;
using System.Collections;
using System.Data;
using System.Text;

namespace Sage.Business.CRE.GeneralLedger
{
    using System.Diagnostics.CodeAnalysis;

    public class InitialGLMRecordsAgent : Agent
    {
        /// <summary>
        /// Working-set key under which UpdateHeaderSuspenseAccount stores the formatted all-nines
        /// suspense account; it is written only for a new database, never on import.
        /// </summary>
        public const string FULL_SUSPENSE_ACCOUNT_WORKING_SET_KEY = "FullSuspenseAccount";
        #region Private members

        /// <summary>
        /// Set only by TestGLMExistence, which OnActivate runs first; until then it is false, so
        /// the existence checks return false without querying.
        /// </summary>
        private bool _bGLMExists = false;
        private string _sDivisionValue = string.Empty;
        /// <summary>
        /// Command and parameter names FieldSectionLength uses to ask the accounting database for
        /// the length of one section of a field code.
        /// </summary>
        private const string _sGetFieldCodeSectionLengthCommand = "GL_Entity_Commands:GetFieldCodeSectionLength";
        private const string _sFieldCodeInput = "@fieldCode";
        private const string _sFieldCodeSectionInput = "@fieldSection";
        private const string _sFieldCodeSectionLengthReturnVal = "FieldCodeSectionLength";
        #endregion

        #region Public properties
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public string BaseAccountDataTableName { get; set; }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public string CompanyABN { get; set; }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public string CompanyDataTableName { get; set; }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public string CompanyFederalID { get; set; }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public string CompanyValue { get; set; }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public string ConnectionKey { get; set; }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public short CurrentMonth { get; set; }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public string DataSetName { get; set; }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public string DefaultAccountsDataTableName { get; set; }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public string DivisionDataTableName { get; set; }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public string DivisionValue
        {
            get { return _sDivisionValue; }

            set
            {
                _sDivisionValue = value;

                // Take the Company value from the company section of the division value
                if (SingleCompany)
                {
                    FormattingService formattingService = new FormattingService();
                    // The SingleCompany check above runs at assignment time, so SingleCompany has
                    // to be set before DivisionValue; otherwise CompanyValue keeps whatever was
                    // assigned to it directly and is not re-derived later.
                    CompanyValue = formattingService.GetSection("GLM_MASTER_ACCOUNT_PREFIX_AB", "PBPRFX", GLServiceConstants.AccountCompanyCustomSectionCode, value);
                }
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public DateTime FiscalYearEnd { get; set; }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public bool SingleCompany { get; set; }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public bool SingleEntity { get; set; }

        /// <summary>
        /// Each access resolves the table again through GetTable, so it yields null whenever
        /// DataSetName or the table name does not resolve in the working set.
        /// </summary>
        private DataTable GetBaseAccountDataTable { get { return GetTable(DataSetName, BaseAccountDataTableName); } }
        private DataTable GetCompanyDataTable { get { return GetTable(DataSetName, CompanyDataTableName); } }
        private DataTable GetDefaultAccountsDataTable { get { return GetTable(DataSetName, DefaultAccountsDataTableName); } }
        private DataTable GetDivisionDataTable { get { return GetTable(DataSetName, DivisionDataTableName); } }

        /// <summary>
        /// Defaults to multi-company, multi-entity mode. CurrentMonth must still be set to 1–12
        /// before activation, because company and division creation pass it to
        /// PrefixColumnInitializerAgent.PeriodEndingMonth, which builds a DateTime from it and
        /// rejects month 0.
        /// </summary>
        public InitialGLMRecordsAgent()
        {
            SingleEntity = false;
            SingleCompany = false;
            CurrentMonth = 0;
        }
        #endregion

        /// <summary>
        /// Builds an example prefix in which each section is as long as its configured length, led
        /// by 1 and padded with 0. With a company length of 2 and a division length of 3, the raw
        /// text is "10" + "100" = "10100" before the prefix mask is applied; a section of length 0
        /// contributes nothing.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static string SampleDivision(WorkingSet ws)
        {
            FormattingService service = new FormattingService();

            StringBuilder companyBuilder = new StringBuilder(StringLengthBuilder(CompanyLength(ws), '0'));

            // Guards the write to index 0, which would throw on an empty builder when the section
            // length is 0.
            if (companyBuilder.Length > 0)
            {
                companyBuilder[0] = '1';
            }

            StringBuilder divisionBuilder = new StringBuilder(StringLengthBuilder(DivisionLength(ws), '0'));

            if (divisionBuilder.Length > 0)
            {
                divisionBuilder[0] = '1';
            }

            // The prefix is the accumulation of the company and division.  Therefore,
            // we have to add both custom node lengths and include a dash (-) in the correct position.
            return service.FormatText("GLM_MASTER_ACCOUNT_PREFIX_AB", "PBPRFX", companyBuilder.Append(divisionBuilder).ToString());
        }

        /// <summary>
        /// TestGLMExistence must run before the creators and the header update, since each of them
        /// branches on the flag it sets.
        /// </summary>
        protected override void OnActivate()
        {
            // Checks for the existence of a .glm (general ledger master) file which
            // will indicate if this is a utility run.
            TestGLMExistence();

            CreateCompanyRecords();

            CreateDivisionRecords();

            CreateBaseAccounts();

            UpdateHeaderSuspenseAccount();
        }

        /// <summary>
        /// Returns true only when the count command returns exactly 1 for this prefix; a missing
        /// result, 0 or any other count gives false. On a new database it returns false without
        /// opening a connection.
        /// </summary>
        private bool CompanyExists(string sCompany)
        {
            if (!_bGLMExists)
                return false;

            // Create the service
            EntityService glService = new EntityService(GetConnection(workingSet, ConnectionKey));

            Hashtable inputs = new Hashtable();

            inputs.Add("@companyId", sCompany);

            string[] returnParameters = { "CompaniesCount" };

            Hashtable returnedTables = glService.ExecuteAndReturn(
                "GL_Entity_Commands:GLCompaniesCountForCompanyId", inputs, returnParameters);

            return returnedTables.ContainsKey(returnParameters[0]) 
                && (1 == Convert.ToInt16(returnedTables[returnParameters[0]]))
                ;
        }

        /// <summary>
        /// For a new database, adds one suspense base account whose code is the base section length
        /// in nines (a base length of 4 gives "9999"), typed as suspense and not intercompany. On
        /// import, or when the table cannot be resolved, it returns without change.
        /// </summary>
        private void CreateBaseAccounts()
        {
            // skip if we're importing -- we don't need extra records here.
            if (_bGLMExists)
                return;

            // Setup the base account code table
            DataTable baseAccountTable = GetBaseAccountDataTable;

            if (baseAccountTable == null)
                return;

            // Create the suspense base account record
            DataRow dataRow = baseAccountTable.NewRow();
            dataRow.BeginEdit();
            dataRow["BSBASE"] = BaseSuspense(workingSet);
            
            FormattingService service = new FormattingService();
            dataRow["BSTITLE"] = service.ReplaceDescriptions("Suspense [9I]");

            dataRow["BSTYPE"] = GLServiceConstants.BaseAccountTypes_Suspense;
            dataRow["BSICSTS"] = GLServiceConstants.BaseAccountIntercompanyType_NotIntercompany;
            dataRow.EndEdit();
            baseAccountTable.Rows.Add(dataRow);
        }

        /// <summary>
        /// Does nothing when the company table is missing or CompanyValue is null or empty; in that
        /// case the column initializer is not run either.
        /// </summary>
        private void CreateCompanyRecords()
        {
            DataTable companyTable = GetCompanyDataTable;

            if ((null == companyTable) || (null == CompanyValue) || (0 == CompanyValue.Length))
                return;

            // Get the module date information.
            PrefixColumnInitializerAgent pcin = new PrefixColumnInitializerAgent();

            // The initializer's setters only refresh once it is active, so its defaults for the
            // company table are applied by Activate itself, before NewRow below copies column
            // defaults into the new row.
            pcin.DataSetName = DataSetName;
            pcin.DataTableName = CompanyDataTableName;
            // FiscalEndingDate is assigned before PeriodEndingMonth so the month is resolved
            // against this fiscal year end rather than the initializer's default of the current
            // date.
            pcin.FiscalEndingDate = FiscalYearEnd;
            pcin.PeriodEndingMonth = CurrentMonth;
            pcin.SingleCompany = SingleCompany;
            pcin.SingleEntity = SingleEntity;
            pcin.PopulateDataFolderInformation = true;
            pcin.Activate(workingSet);

            // If we're importing an existing database, we'll need to avoid duplicate keys.
            if (_bGLMExists && CompanyExists(CompanyValue))
                return;

            // Create the company record
            DataRow row = companyTable.NewRow();

            row.BeginEdit();

            row["PAPRFX"] = CompanyValue;

            // Federal ID and ABN are written only in single-company mode; otherwise those columns
            // keep the defaults NewRow gave them.
            if (SingleCompany)
            {
                row["PAFEDID"] = CompanyFederalID;
                row["PAABN"] = CompanyABN;
            }

            row.EndEdit();

            companyTable.Rows.Add(row);

            // skip if we're importing.  This is just a clean database
            if (!_bGLMExists)
            {
                // Because the initializer is now active, this setter re-runs its refresh. That
                // blanks the description and address defaults, so the suspense row does not
                // receive the data-folder company details. It also reapplies the level and date
                // defaults to existing rows that have a prefix.
                pcin.PopulateDataFolderInformation = false;

                row = companyTable.NewRow();
                row.BeginEdit();
                // The suspense company code is the company section length in nines and is not
                // masked, for example "99" for length 2; PASUSP flags the row as the suspense
                // record.
                row["PAPRFX"] = CompanySuspense(workingSet);
                row["PADESC"] = "Suspense";
                row["PASUSP"] = true;
                row.EndEdit();
                companyTable.Rows.Add(row);
            }
        }

        /// <summary>
        /// Adds up to three division rows: a balance-sheet division when SingleEntity, a
        /// profit-and-loss division when SingleCompany, and a suspense division for a new database.
        /// On import, the first two are skipped when a division with that prefix already exists,
        /// and no suspense row is added.
        /// </summary>
        private void CreateDivisionRecords()
        {
            DataTable divisionTable = GetDivisionDataTable;

            if ((null == divisionTable))
                return;

            // Get the module date information.
            PrefixColumnInitializerAgent pcin = new PrefixColumnInitializerAgent();

            // As with companies, activating here sets the division table's level, date and
            // data-folder defaults before any NewRow call below.
            pcin.DataSetName = DataSetName;
            pcin.DataTableName = DivisionDataTableName;
            pcin.FiscalEndingDate = FiscalYearEnd;
            pcin.PeriodEndingMonth = CurrentMonth;
            pcin.SingleCompany = SingleCompany;
            pcin.SingleEntity = SingleEntity;
            pcin.PopulateDataFolderInformation = true;
            pcin.Activate(workingSet);

            FormattingService service = new FormattingService();

            if (SingleEntity)
            {
                // If we're importing an existing database, we'll need to avoid duplicate keys.
                if (!_bGLMExists || !DivisionExists(DivisionBalance(CompanyValue, workingSet)))
                {
                    DataRow row = divisionTable.NewRow();

                    row.BeginEdit();

                    // The description is set only when SingleCompany. Otherwise PBDESC falls back
                    // to the column default, which at this point is the data-folder company name
                    // trimmed to 30 characters.
                    if(SingleCompany)
                        row["PBDESC"] = service.ReplaceDescriptions("Balance Sheet [9IP]");

                    row["PBPRFX"] = DivisionBalance(CompanyValue, workingSet);

                    row.EndEdit();

                    divisionTable.Rows.Add(row);
                }

            }

            // This row and the balance-sheet row are both added in the same run when SingleCompany
            // and SingleEntity are both true.
            if (SingleCompany)
            {
                // If we're importing an existing database, we'll need to avoid duplicate keys.
                if (!_bGLMExists || !DivisionExists(DivisionValue))
                {
                    DataRow row = divisionTable.NewRow();

                    row.BeginEdit();

                    row["PBDESC"] = service.ReplaceDescriptions("P&L [9IP]");
                    row["PBPRFX"] = DivisionValue;
                    
                    row.EndEdit();

                    divisionTable.Rows.Add(row);
                }
            }

            // Re-runs the initializer's refresh with data-folder details off, so the suspense row
            // below gets empty address defaults rather than the company's.
            pcin.PopulateDataFolderInformation = false;

            if (!_bGLMExists)
            {
                DataRow row = divisionTable.NewRow();

                row.BeginEdit();
                // The suspense division spans the company and division sections, all nines;
                // lengths 2 and 3 give "99999" before the prefix mask is applied.
                row["PBPRFX"] = DivisionSuspense(workingSet);
                row["PBDESC"] = "Suspense";
                row["PBSUSP"] = true;
                row.EndEdit();

                divisionTable.Rows.Add(row);
            }
        }

        /// <summary>
        /// Same rule as CompanyExists: true only when the count for this prefix is exactly 1, and
        /// false without any query on a new database.
        /// </summary>
        private bool DivisionExists(string sDivision)
        {
            if (!_bGLMExists)
                return false;

            // Create the service
            EntityService glService = new EntityService(GetConnection(workingSet, ConnectionKey));

            Hashtable inputs = new Hashtable();

            inputs.Add("@divisionId", sDivision);

            string[] returnParameters = { "DivisionsCount" };

            Hashtable returnedTables = glService.ExecuteAndReturn(
                "GL_Entity_Commands:GLDivisionsCountForDivisionId", inputs, returnParameters);

            return returnedTables.ContainsKey(returnParameters[0])
                && (1 == Convert.ToInt16(returnedTables[returnParameters[0]]))
                ;
        }

        /// <summary>
        /// Returns the connection stored in the working set under the key, or null when the key is
        /// null, empty or absent.
        /// </summary>
        private static IConnectionInfo GetConnection(WorkingSet workingSet, string connectionKey)
        {
            IConnectionInfo returnValue = null;

            if ((null != connectionKey) &&
                (0 != connectionKey.Length) &&
                workingSet.Contains(connectionKey))
            {
                returnValue = (IConnectionInfo)(workingSet.GetValue(connectionKey));
            }

            return returnValue;
        }

        /// <summary>
        /// Looks the table up first inside the named DataSet, then as a DataTable stored directly
        /// under the table name, and returns null if neither resolves; a null or empty table name
        /// skips the fallback lookup.
        /// </summary>
        private DataTable GetTable(string sDataSetName, string sDataTableName)
        {
            DataTable returnValue = null;
            DataSet ds = null;

            if ((null != sDataSetName) &&
                (0 != sDataSetName.Length) &&
                workingSet.Contains(sDataSetName))
            {
                ds = (DataSet)(workingSet.GetValue(sDataSetName));
            }

            if ((null != ds) && ds.Tables.Contains(sDataTableName))
            {
                returnValue = ds.Tables[sDataTableName];
            }

            if ((null == returnValue) &&
                (null != sDataTableName) &&
                (0 != sDataTableName.Length) &&
                workingSet.Contains(sDataTableName))
            {
                returnValue =
                  (DataTable)(workingSet.GetValue(sDataTableName));
            }

            return returnValue;
        }

        /// <summary>
        /// The flag becomes true only when the returned value equals a boxed true. A missing result
        /// leaves it unchanged, and any other value sets it to false.
        /// </summary>
        private void TestGLMExistence()
        {
            // Create the service
            EntityService glService = new EntityService(GetConnection(workingSet, ConnectionKey));

            Hashtable inputs = new Hashtable();

            inputs.Add("@filename", "master");
            inputs.Add("@extension", "glm");

            string[] returnParameters = { "FileExists" };

            Hashtable returnedTables = glService.ExecuteAndReturn(
                "DataFolderConfigurationService:FileExists", inputs, new string[] { "FileExists" });

            if (returnedTables.ContainsKey(returnParameters[0]))
                _bGLMExists = returnedTables[returnParameters[0]].Equals(true);
        }

        /// <summary>
        /// Only the first row of the default-accounts table is updated; a missing or empty table is
        /// left alone, and nothing is stored in the working set.
        /// </summary>
        private void UpdateHeaderSuspenseAccount()
        {
            // skip if we're importing.
            if (_bGLMExists)
                return;

            DataTable headerTable = GetDefaultAccountsDataTable;

            if ((null == headerTable) || (0 == headerTable.Rows.Count))
                return;

            headerTable.Rows[0].BeginEdit();
            // The full suspense account is all three section lengths in nines, so lengths 2, 3 and
            // 4 give nine nines, formatted with the full account mask.
            string fullSuspenseAccount = FullSuspense(workingSet);
            headerTable.Rows[0]["SPSACCT"] = fullSuspenseAccount;
            headerTable.Rows[0].EndEdit();
            // Stored under the public key so later readers of the same working set get exactly the
            // value written to SPSACCT.
            workingSet.SetValue(FULL_SUSPENSE_ACCOUNT_WORKING_SET_KEY, fullSuspenseAccount);
        }

        #region Private helper methods

        private static int CompanyLength(WorkingSet ws)
        {
            return FieldSectionLength(ws, "CompanyLength", GLServiceConstants.AccountCustomFieldCode, GLServiceConstants.AccountCompanyCustomSectionCode);
        }

        private static int DivisionLength(WorkingSet ws)
        {
            return FieldSectionLength(ws, "DivisionLength", GLServiceConstants.AccountCustomFieldCode, GLServiceConstants.AccountDivisionCustomSectionCode);
        }

        private static int BaseLength(WorkingSet ws)
        {
            return FieldSectionLength(ws, "BaseLength", GLServiceConstants.AccountCustomFieldCode, GLServiceConstants.AccountBaseCustomSectionCode);
        }

        /// <summary>
        /// Reads the length from the working set under sFieldName when it is there; otherwise it
        /// queries the accounting connection and caches any returned value, so later calls with the
        /// same working set skip the query. It returns 0 when the command yields nothing, and a
        /// zero length makes every code built from it empty.
        /// </summary>
        private static int FieldSectionLength(WorkingSet ws, string sFieldName, int iFieldCode, int iSectionCode)
        {
            int returnValue = 0;

            if ((null != ws) && ws.Contains(sFieldName))
            {
                returnValue = Convert.ToInt16(ws.GetValue(sFieldName));
            }
            else
            {
                EntityService entityService = new EntityService(CurrentConnectionInfo.GetAccountingInfo());
                if (null != entityService)
                {
                    // incase this returns null, make sure the fields are existing.
                    Hashtable inputs = new Hashtable();
                    inputs[_sFieldCodeInput] = iFieldCode;
                    inputs[_sFieldCodeSectionInput] = iSectionCode;

                    string[] returnParameters = { _sFieldCodeSectionLengthReturnVal };

                    Hashtable returnedTables = entityService.ExecuteAndReturn(_sGetFieldCodeSectionLengthCommand, inputs, returnParameters);

                    if (returnedTables.ContainsKey(returnParameters[0]))
                    {
                        returnValue = Convert.ToInt16(returnedTables[returnParameters[0]]);
                        if (null != ws)
                            ws.SetValue(sFieldName, returnValue);
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Unlike DivisionSuspense and FullSuspense, the company suspense code is returned without
        /// applying a mask.
        /// </summary>
        private static string CompanySuspense(WorkingSet ws)
        {
            return StringLengthBuilder(CompanyLength(ws), '9');
        }

        private static string DivisionSuspense(WorkingSet ws)
        {
            FormattingService service = new FormattingService();
            return service.FormatText("GLM_MASTER_ACCOUNT_PREFIX_AB", "PBPRFX", StringLengthBuilder(CompanyLength(ws) + DivisionLength(ws), '9'));
        }

        private static string FullSuspense(WorkingSet ws)
        {
            FormattingService service = new FormattingService();
            return service.FormatText("GLM_MASTER_ACCOUNT", "AACCT", StringLengthBuilder(CompanyLength(ws) + DivisionLength(ws) + BaseLength(ws), '9'));
        }

        /// <summary>
        /// Appends division-length zeros to the given company section and applies the prefix mask;
        /// company "01" with division length 3 gives "01000" before masking. CreateDivisionRecords
        /// calls it both for the existence check and for the row value.
        /// </summary>
        private static string DivisionBalance(string sCompany, WorkingSet ws)
        {
            StringBuilder builder = new StringBuilder();

            builder.Append(sCompany);
            builder.Append(StringLengthBuilder(DivisionLength(ws), '0'));

            FormattingService service = new FormattingService();
            return service.FormatText("GLM_MASTER_ACCOUNT_PREFIX_AB", "PBPRFX", builder.ToString());
        }

        private static string BaseSuspense(WorkingSet ws)
        {
            return StringLengthBuilder(BaseLength(ws), '9');
        }

        /// <summary>
        /// Returns cFill repeated length times; a zero or negative length gives an empty string.
        /// </summary>
        private static string StringLengthBuilder(int length, char cFill)
        {
            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < length; i++)
            {
                builder.Append(cFill);
            }

            return builder.ToString();
        }

        #endregion
    }
}
