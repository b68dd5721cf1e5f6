/*
 * Validates the account prefix typed into the PBPRFX column of a table before the change is
 * accepted. On activation, Attach hooks a ColumnChanging handler onto the table found by GetTable.
 * That handler splits the proposed prefix into sections with FormattingService. It then checks the
 * company section against CompanyPrefix and, for single-entity companies, rejects a division
 * section made only of zeroes. A failed check is posted to the message board and thrown as a
 * RowColumnException, so the new value never reaches the row.
 */
using System;
using System.Data;
using Sage.AOF;
using Sage.Business.AOF;
using Sage.CRE.GeneralLedger.Public;
using Sage.Data.AOF;
using Sage.Messaging;

namespace Sage.Business.CRE.GeneralLedger
{
    public class DivisionSupressionAgent : Agent
    {
		/// <summary>
		/// Created once by Handler and reused, so Attach and Detach subscribe and unsubscribe the
		/// same delegate instance.
		/// </summary>
		private DataColumnChangeEventHandler _dcce = null;
		/// <summary>
		/// Created on first use by GetSection and kept for later calls.
		/// </summary>
		private FormattingService _fs = null;

		private string _sDataSetName = "";
		private string _sDataTableName = "";
		private string _sCompanyPrefix = "";
		/// <summary>
		/// Defaults to true, so the balance-sheet division check runs unless a caller turns it off.
		/// </summary>
		private bool _bSingleEntity = true;


		public DivisionSupressionAgent()
		{
		}


		protected override void OnActivate()
		{
			Attach();
		}


		public void Detach()
		{
			DataTable dt = GetTable();
			// If the table cannot be found or has no PBPRFX column, Detach does nothing, matching
			// the cases where Attach would not have subscribed.
			if ( null != dt && dt.Columns.Contains(ColumnName) )
			{
				dt.ColumnChanging -= Handler;
			}
		}


		public void Attach()
		{
			DataTable dt = GetTable();
			if ( null != dt && dt.Columns.Contains(ColumnName) )
			{
				dt.ColumnChanging += Handler;
			}
		}


		public string DataSetName
		{
			get
			{
				return _sDataSetName;
			}
			set
			{
				_sDataSetName = value;
			}
		}


        public string DataTableName	
		{
			get
			{
				return _sDataTableName;
			}
			set
			{
				_sDataTableName = value;
			}
		}


        public string CompanyPrefix
		{
			get
			{
				return _sCompanyPrefix;
			}
			set
			{
				_sCompanyPrefix = value;
			}
		}


		public bool SingleEntity
		{
			get
			{
				return _bSingleEntity;
			}
			set
			{
				_bSingleEntity = value;
			}
		}


		private static string ColumnName
		{
			get
			{
				return "PBPRFX";
			}
		}


		private DataColumnChangeEventHandler Handler
		{
			get
			{
				if (null == _dcce)
				{
					_dcce = new DataColumnChangeEventHandler(dt_ColumnChanging);
				}
				return _dcce;
			}
		}


        /// <summary>
        /// Looks in the named DataSet first and falls back to a DataTable stored directly in the
        /// working set under DataTableName; returns null when the table name is empty or neither
        /// lookup finds it.
        /// </summary>
        private DataTable GetTable()
        {
            DataTable ret = null;

            if (this.DataTableName == null || this.DataTableName.Length == 0)
            {
                return ret;
            }

            DataSet ds = null;
            if (this.DataSetName != null && this.DataSetName.Length > 0
                && workingSet.Contains(this.DataSetName))
            {
                ds = (DataSet)this.workingSet.GetValue(this.DataSetName);
            }

            if (ds != null && ds.Tables.Contains(this.DataTableName))
            {
                ret = ds.Tables[this.DataTableName];
            }

            if (ret == null && this.workingSet.Contains(this.DataTableName))
            {
                ret = (DataTable)this.workingSet.GetValue(this.DataTableName);
            }

            return ret;
        }


		private void dt_ColumnChanging(object sender, DataColumnChangeEventArgs e)
		{
			// An empty proposed value skips both checks, so clearing the prefix is always let
			// through.
			if ( e.Column.ColumnName.Equals(ColumnName) && e.ProposedValue.ToString().Length > 0 )
			{
				// Need to check for company prefix mismatch (if applicable)
				if ( null != CompanyPrefix && CompanyPrefix.Length > 0 )
				{
					// For example, with CompanyPrefix "01", a prefix whose company section comes
					// back as "02" is rejected. Because ReportError throws, the division check
					// below never runs after a company mismatch.
					string sPrefix = GetSection(GLServiceConstants.AccountCompanyCustomSectionCode, e.ProposedValue);
					if ( this.CompanyPrefix != sPrefix )
					{
						ReportError(e.Row, e.Column, "The entry must begin with the overall company number '"
								+ this.CompanyPrefix + "' you entered above and be of the proper format.", DataRowAction.Change);
					}
				}

				// Need to check for balance sheet div section only for single-entity company
				// because it blocks access to the next form, which generates the balance sheet
				// entity for single-entity companies
				if ( this.SingleEntity )
				{
					string sDivision = GetSection(GLServiceConstants.AccountDivisionCustomSectionCode, e.ProposedValue);
					// The first non-zero character ends the handler without error: "010" returns
					// at '1', while "000" falls through to the error. An empty division section
					// also falls through, because the loop never runs.
					foreach (char c in sDivision)
					{
						if ( c != '0' )
						{
							// Found a valid value in the second division, so no error!
							return;
						}
					}

					// There are no non-zeroes in division section, so it's a balance sheet entity
					ReportError(e.Row, e.Column, "A balance sheet entry (second section ending with all zeroes) is not valid here.  A balance sheet entry will automatically be created for you by the system.", DataRowAction.Change);
				}
			}
		}


		/// <summary>
		/// The message is sent on the message board of a new WorkingSet under the "Validator"
		/// descriptor, and the same exception is then thrown out of the ColumnChanging event. An
		/// empty message does neither.
		/// </summary>
		private static void ReportError(DataRow row, DataColumn column, string strError, DataRowAction action)
		{
			if ( strError.Length > 0 )
			{
				// Let's send this out
				WorkingSet ws = new WorkingSet();
				RowColumnException ex = new RowColumnException(row, column.ColumnName, strError, action);
				ws.MessageBoard().SendMessage(
					new MessageTypeDescriptor("Validator").Xml,
					ex
				);

				// We can't break...but the Database will bomb out
				throw ex; 
			}
		}


		/// <summary>
		/// Returns the requested section of the proposed PBPRFX value, using the master account
		/// prefix AB format.
		/// </summary>
		private string GetSection(int iSectionNum, object oProposedValue)
		{
			if (null == _fs)
			{
				_fs = new FormattingService();
			}

			return _fs.GetSection(
				"GLM_MASTER_ACCOUNT_PREFIX_AB", ColumnName,
				iSectionNum, oProposedValue.ToString());
		}

    }
}
