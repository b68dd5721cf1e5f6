using System;
using System.Data;
using Sage.AOF;
using Sage.CRE.GeneralLedger.Public;

namespace Sage.Business.CRE.GeneralLedger
{
	/// <summary>
	/// Whenever PBPRFX changes, the company and division sections of the new prefix are copied into
	/// PBALTA and PBALTB.
	/// </summary>
	public class DivisionPrefixSectionPropagateAgent : Agent
	{
		private FormattingService _fs = null;

		// DataSet that contains zero or more child tables, one of which may be the 
		// chart of account prefix AB table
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


		public DivisionPrefixSectionPropagateAgent()
		{
		}


		protected override void OnActivate()
		{
			// Get the division data table
			DataTable dt = GetDivisionsTable();
			// The handler is hooked only when all three columns exist, so the row writes in the
			// handler cannot hit a missing column.
			if (null != dt
				&& dt.Columns.Contains("PBPRFX")
				&& dt.Columns.Contains("PBALTA")
				&& dt.Columns.Contains("PBALTB"))
			{
				dt.ColumnChanged += new DataColumnChangeEventHandler(dt_ColumnChanged);
			}
		}


		private DataTable GetDivisionsTable()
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
			// The values come from ProposedValue because ColumnChanged fires per column. Writing
			// PBALTA/PBALTB raises further ColumnChanged events, but they do not match PBPRFX, so
			// this does not recurse.
			if ( e.Column.ColumnName == "PBPRFX" )
			{
				e.Row["PBALTA"] = GetSection(GLServiceConstants.CompanyLevel, e.ProposedValue);
				e.Row["PBALTB"] = GetSection(GLServiceConstants.DivisionLevel, e.ProposedValue);
			}
		}


		/// <summary>
		/// The FormattingService is created lazily on first use and reused afterwards. A null
		/// proposed value would throw at ToString.
		/// </summary>
		private string GetSection(int iSectionNum, object oProposedValue)
		{
			if (null == _fs)
			{
				_fs = new FormattingService();
			}

			return _fs.GetSection(
				"GLM_MASTER_ACCOUNT_PREFIX_AB", "PBPRFX",
				iSectionNum, oProposedValue.ToString());
		}
	}
}
