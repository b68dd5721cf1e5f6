using System;
using System.Data;
using Sage.AOF;
using Sage.Business.CRE.GeneralLedger.Entities;
using Sage.CRE.GeneralLedger.Public;
using Sage.Data.AOF;

namespace Sage.Business.CRE.GeneralLedger
{
	/// <summary>
	/// Adds a Boolean checkbox column over BSICSTS and keeps the two in step in both directions
	/// while the table is edited.
	/// </summary>
	public class BaseAccountIntercompanyCheckboxAgent : Agent
	{
		// Flag to prevent us from re-entering ourselves
		private bool _bHandlingColumnChange = false;

		// DataSet that contains zero or more child tables, one of which may be the 
		// intercompany use tabel
		private string _sDataSetName = "";

		// The name of the table to use, which is either a child of the above data set
		// or a free-floating datatable in the WorkingSet
		private string _sDataTableName = "";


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


		public BaseAccountIntercompanyCheckboxAgent()
		{
		}


		protected override void OnActivate()
		{
			// Get the base account data table
			DataTable dt = GetBaseAccountsTable();
			if (dt != null)
			{
				// Add a new column that will be the checkbox we show the user, which means
				// True = "Both", False = "Not Intercompany"
				dt.Columns.Add(GLServiceConstants.IntercompanyUsage, System.Type.GetType("System.Boolean"));

				// Initialize the values based on the stored intercompany status
				foreach ( DataRow row in dt.Rows)
				{
					// Rows with a null BSICSTS leave the checkbox null, so the UI shows neither
					// state for them.
					if ( System.Type.GetType("System.DBNull") != row["BSICSTS"].GetType() )
					{
						row[GLServiceConstants.IntercompanyUsage] = (Convert.ToInt16(row["BSICSTS"]) == GLServiceConstants.BaseAccountIntercompanyType_Both);
					}
				}

				// The handler is attached only after the initial fill, so seeding the checkbox
				// does not write back into BSICSTS.
				dt.ColumnChanged += new DataColumnChangeEventHandler(dt_ColumnChanged);
			}
		}


		/// <summary>
		/// Looks for the table inside the named DataSet first, then as a free-standing WorkingSet
		/// entry. Returns null when no table name is set.
		/// </summary>
		private DataTable GetBaseAccountsTable()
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


		private void dt_ColumnChanged(object sender, DataColumnChangeEventArgs e)
		{
			// Each handler writes the other column, which raises ColumnChanged again. This flag
			// stops that write from bouncing back.
			if (_bHandlingColumnChange)
			{
				return;
			}

			try
			{
				_bHandlingColumnChange = true;

				// When the checkbox changes, we have to update the "real" value
				if ( e.Column.ColumnName == GLServiceConstants.IntercompanyUsage )
				{
					// A checked box arrives as true; anything else sets NotIntercompany.
					e.Row["BSICSTS"] = (true.Equals(e.ProposedValue))
						? GLServiceConstants.BaseAccountIntercompanyType_Both
						: GLServiceConstants.BaseAccountIntercompanyType_NotIntercompany;
				}
				// Ugly, ugly... but when the actual "real" value changes, we have to update the checkbox
				// can only do this when this new "checkbox value" is indeed in the datatable
				else if ( e.Column.ColumnName.Equals("BSICSTS")
							&& e.Row.Table.Columns.Contains(GLServiceConstants.IntercompanyUsage)
							&& System.Type.GetType("System.DBNull") != e.ProposedValue.GetType() )
				{
					// The DBNull check above keeps Convert.ToInt16 from throwing when BSICSTS is
					// cleared.
					e.Row[GLServiceConstants.IntercompanyUsage] = ( Convert.ToInt16(e.ProposedValue) == GLServiceConstants.BaseAccountIntercompanyType_Both );
				}
			}
			finally
			{
				_bHandlingColumnChange = false;
			}
		}
	}
}
