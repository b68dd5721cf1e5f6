/*
 * Rejects an entry made only of '9's in one configured column of a working-set table. When
 * activated, the agent finds the table by DataSetName and DataTableName and hooks its
 * ColumnChanging event. For the configured column, the handler unformats the proposed text with
 * MetaTableName and MetaFieldName. If every remaining character is '9', it posts a
 * RowColumnException to the global message board and throws it. The properties must be set before
 * activation, since Attach reads them then.
 */
using System;
using System.Data;
using Sage.AOF;

using Sage.Data.AOF;

namespace Sage.Business.CRE.GeneralLedger
{
    public class SuspenseSupressionAgent : Sage.AOF.Agent
    {
        #region Construction
        /// <summary>
        /// Created on the first non-empty proposed value and reused for later checks.
        /// </summary>
        private FormattingService _fs;
        public SuspenseSupressionAgent()
            : base()
        { }
        #endregion

        private string _sDataSetName = "";
        private string _sDataTableName = "";
        private string _sColumnName = "";
        private string _sMetaTableName = "";
        private string _sMetaFieldName = "";

        /// <summary>
        /// Built once and reused, so Attach and Detach pass the same delegate to the event.
        /// </summary>
        private DataColumnChangeEventHandler _dcce = null;
        private DataColumnChangeEventHandler Handler
        {
            get
            {
                if (_dcce == null)
                {
                    _dcce = new DataColumnChangeEventHandler(this.dt_ColumnChanging);
                }
                return _dcce;
            }
        }

        protected override void OnActivate()
        {
            this.Attach();
        }

        public void Detach()
        {
            DataTable dt = this.GetTable();
            if (dt != null)
            {
                // Detach mirrors Attach's checks, so a table without the column, or a missing
                // table, is silently skipped.
                if (dt.Columns.Contains(this.ColumnName) == true)
                {
                    dt.ColumnChanging -= this.Handler;
                }
            }
        }

        public void Attach()
        {
            DataTable dt = this.GetTable();
            if (dt != null)
            {
                if (dt.Columns.Contains(this.ColumnName) == true)
                {
                    dt.ColumnChanging += this.Handler;
                }
            }
        }

        #region Properties

        public string DataSetName
        {
            get
            {
                return this._sDataSetName;
            }
            set
            {
                this._sDataSetName = value;
            }

        }

        public string DataTableName
        {
            get
            {
                return this._sDataTableName;
            }
            set
            {
                this._sDataTableName = value;
            }
        }

        public string ColumnName
        {
            get
            {
                return this._sColumnName;
            }
            set
            {
                this._sColumnName = value;
            }
        }

        public string MetaTableName
        {
            get { return this._sMetaTableName; }
            set { this._sMetaTableName = value; }
        }

        public string MetaFieldName
        {
            get { return this._sMetaFieldName; }
            set { this._sMetaFieldName = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Looks first for the table inside the named DataSet in the working set. If that fails, it
        /// looks for a DataTable stored in the working set under DataTableName. With no table name
        /// it returns null.
        /// </summary>
        private DataTable GetTable()
        {
            DataTable dt = null;

            if (this.DataTableName == null || this.DataTableName.Length == 0)
            {
                return dt;
            }

            DataSet ds = null;

            // Load that dataset
            if (this.DataSetName != null && this.DataSetName.Length > 0)
            {
                if (this.workingSet.Contains(this.DataSetName) == true)
                {
                    ds = (DataSet)this.workingSet.GetValue(this.DataSetName);
                }
            }

            // Get the table in the dataset, or from the working set
            if (ds != null)
            {
                if (ds.Tables.Contains(this.DataTableName) == true)
                {
                    dt = ds.Tables[this.DataTableName];
                }
            }
            // This also covers a DataSet that exists but lacks the table.
            if (dt == null)
            {
                if (this.workingSet.Contains(this.DataTableName) == true)
                {
                    dt = (DataTable)this.workingSet.GetValue(this.DataTableName);
                }
            }

            return dt;
        }

        private void dt_ColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            // ColumnChanging fires for every column of the table, so all other columns are
            // ignored.
            if (e.Column.ColumnName.Equals(this.ColumnName) == true)
            {
                // Empty text, including DBNull, whose ToString is empty, is not checked.
                if (e.ProposedValue.ToString().Length > 0)
                {
                    if (_fs == null)
                    {
                        _fs = new FormattingService();
                    }
                    // The check runs on the unformatted text, so formatting characters added by
                    // the mask do not count as non-'9's. For example, "9909" returns at the '0',
                    // while "9999" falls through to the error.
                    string unformattedText = _fs.UnformatText(this.MetaTableName, this.MetaFieldName, e.ProposedValue.ToString());
                    foreach (char c in unformattedText)
                    {
                        if (c != '9')
                        {
                            return;
                        }
                    }
                    ReportError(e.Row, e.Column, "A suspense entry (i.e. all '9's) is not valid.  A suspense entry will automatically be created for you.", DataRowAction.Change);
                }
            }
        }

        /// <summary>
        /// The exception is sent to listeners under the "Validator" message type and then thrown.
        /// Throwing from ColumnChanging makes the column assignment fail, so the proposed value is
        /// not stored.
        /// </summary>
        private static void ReportError(DataRow row, DataColumn column, string strError, DataRowAction action)
        {
            if (strError.Length > 0)
            {
                // A fresh WorkingSet is used only to reach the global message board.
                WorkingSet workingSet = new WorkingSet();
                RowColumnException validationException = new RowColumnException(row, column.ColumnName, strError, action);
                workingSet.MessageBoard(WorkingSetScope.Global).SendMessage(new Sage.Messaging.MessageTypeDescriptor("Validator").Xml, validationException);
                throw validationException;
            }
        }

        #endregion

    }
}
