using System.Data;
using Sage.AOF;
using Sage.CRE.GeneralLedger.Public;

namespace Sage.Business.CRE.GeneralLedger
{
	public class GLMFiscalControlsInitializerAgent : Agent
	{
		protected override void OnActivate()
		{
			// Requires GLData to hold a fiscal controls table with at least one row. Otherwise
			// this throws.
			DataSet data = (DataSet)this.workingSet.GetValue("GLData");

			// Get our tables and a few important rows
			DataTable dtFiscalControls = data.Tables[GLServiceConstants.FiscalControlsTableName];

			// Grab the edit data row from the data set
			DataRow row = dtFiscalControls.Rows[0];

            // Fix the period code
            row["PERCODE"] = 1;
		}
	}
}
