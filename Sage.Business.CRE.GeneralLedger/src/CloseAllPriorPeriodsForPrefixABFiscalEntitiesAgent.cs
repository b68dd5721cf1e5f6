using System;
using System.Data;
using System.Windows.Forms;
using Sage.AOF;
using Sage.Business.CRE;

namespace Sage.Business.CRE.GeneralLedger
{
	/// <summary>
	/// Special class for the GL Company - Organization Fields Adjustment Schedule.
	/// This class fixes the initial defaults for the period close flags, turing
	/// ON close flags for periods 2-12 in the current fiscal year.
	/// </summary>
	public class CloseAllPriorPeriodsForPrefixABFiscalEntitiesAgent : Sage.AOF.Agent
	{
		/// <summary>
		/// Does nothing when GLData or its GLDivisions table is absent.
		/// </summary>
		protected override void OnActivate()
		{
			if ( this.workingSet.Contains("GLData") )
			{
				DataSet source = (DataSet)this.workingSet.GetValue("GLData");
				if ( source != null && source.Tables.Contains("GLDivisions") )
				{
					DataTable dt = source.Tables["GLDivisions"];
					foreach (DataRow row in dt.Rows)
					{
						CloseAllPriorPeriods(row);
					}
				} // if dataset
			} // if exists
		} // OnActivate()


		/// <summary>
		/// Marks periods 2-12 and 14-25 closed. Periods 1 and 13 are left alone, and 13 and 26 are
		/// closed only when PBU13PA is set.
		/// </summary>
		private static void CloseAllPriorPeriods(DataRow row)
		{
			row.BeginEdit();
			row["PBPCL2"] = true;
			row["PBPCL3"] = true;
			row["PBPCL4"] = true;
			row["PBPCL5"] = true;
			row["PBPCL6"] = true;
			row["PBPCL7"] = true;
			row["PBPCL8"] = true;
			row["PBPCL9"] = true;
			row["PBPCL10"] = true;
			row["PBPCL11"] = true;
			row["PBPCL12"] = true;
			row["PBPCL14"] = true;
			row["PBPCL15"] = true;
			row["PBPCL16"] = true;
			row["PBPCL17"] = true;
			row["PBPCL18"] = true;
			row["PBPCL19"] = true;
			row["PBPCL20"] = true;
			row["PBPCL21"] = true;
			row["PBPCL22"] = true;
			row["PBPCL23"] = true;
			row["PBPCL24"] = true;
			row["PBPCL25"] = true;

			// Period 13 is the default only if 13-Period Adj Yr Usage flag is set
			if ( true.Equals( row["PBU13PA"] ) )
			{
				row["PBPCL13"] = true;
				row["PBPCL26"] = true;
			}

			row.EndEdit();
		} // CloseAllPriorPeriods()
	} // End of CloseAllPriorPeriodForPrefixABFiscalEntitiesAgent class
} // End of namespace
