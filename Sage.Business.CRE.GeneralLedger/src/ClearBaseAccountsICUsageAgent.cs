using System;
using System.Data;
using Sage.AOF;
using Sage.Business.AOF;
using Sage.Business.CRE.GeneralLedger.Entities;
using Sage.CRE.GeneralLedger.Public;
using Sage.Data.AOF;

namespace Sage.Business.CRE.GeneralLedger
{
	/// <summary>
	/// Resets every base account in the configured table to NotIntercompany when activated.
	/// </summary>
	public class ClearBaseAccountsICUsageAgent : Agent
	{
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


		public ClearBaseAccountsICUsageAgent()
		{
		}


		protected override void OnActivate()
		{
			// Get the base account data table
			DataTable dt = GetBaseAccountsTable();
			if (dt != null)
			{
				// Clear the IC flag for all base accounts in it
				foreach ( DataRow row in dt.Rows)
				{
					// BeginEdit/EndEdit wrap each change, so column events and validation run once
					// per row. If an agent such as the checkbox agent is attached, the checkbox
					// column follows.
					row.BeginEdit();
					row["BSICSTS"] = GLServiceConstants.BaseAccountIntercompanyType_NotIntercompany;
					row.EndEdit();
				}
			}
		}


		/// <summary>
		/// Same lookup order as the other agents: named DataSet first, then the WorkingSet. Returns
		/// null, and nothing is cleared, when neither holds the table.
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
	}
}
