/*
 * Replaces the contents of a base-account table in the working set with the rows of a
 * chart-of-accounts view. OnActivate resolves the table, clears it, then copies each view row's
 * account, title and type into a new row. Every copied account is marked as not intercompany.
 */
using Sage.AOF;
using Sage.CRE.GeneralLedger.Public;
using System;
using System.Data;

namespace Sage.Business.CRE.GeneralLedger
{
    public class PrefillBaseAccountsAgent : Agent
    {
        #region Members
        private string _sDataViewName = "";
        private string _sDataSetName = "";
        private string _sDataTableName = "";
        #endregion

        public PrefillBaseAccountsAgent()
        {
            // Nothing currently necessary
        }

        protected override void OnActivate()
        {
            // Setup the base account table to receive the chart of accounts values
            DataTable dt = GetBaseAccountsTable();

            // Attempt to clear out all rows
            if (null != dt)
            {
                // The table is cleared before the view is checked, so it ends up empty when the
                // view name is unset or not in the working set.
                dt.Rows.Clear();
            }

            if ((null != DataViewName) && (0 != DataViewName.Length) &&
                workingSet.Contains(DataViewName))
            {
                DataView chartInformation = (DataView)workingSet.GetValue(DataViewName);

                if ((null != chartInformation) && (null != dt))
                {
                    // Iterates the view, not its underlying table, so rows come in the view's sort
                    // order and rows excluded by its filter are not copied.
                    for (int iCount = 0; iCount < chartInformation.Count; iCount++)
                    {
                        // Add each data row from the view
                        DataRow row = dt.NewRow();

                        row.BeginEdit();
                        row["BSBASE"] = chartInformation[iCount]["Account"];
                        row["BSTITLE"] = chartInformation[iCount]["Title"];
                        row["BSTYPE"] = chartInformation[iCount]["AccountTypeEnum"];
                        row["BSICSTS"] = GLServiceConstants.BaseAccountIntercompanyType_NotIntercompany;
                        row.EndEdit();

                        dt.Rows.Add(row);
                    }
                }
            }
        }

        #region Public Properties

        public string DataViewName
        {
            get { return _sDataViewName; }
            set { _sDataViewName = value; }
        }

        public string DataSetName
        {
            get { return _sDataSetName; }
            set { _sDataSetName = value; }
        }

        public string DataTableName
        {
            get { return _sDataTableName; }
            set { _sDataTableName = value; }
        }
        #endregion

        #region Private Helper Methods

        /// <summary>
        /// Resolves the target by DataTableName, first inside the DataSet named DataSetName and
        /// then as a table stored directly in the working set. It returns null when DataTableName
        /// is empty or neither lookup finds it.
        /// </summary>
        private DataTable GetBaseAccountsTable()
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
    }
}
