using System;
using Sage.AOF;
using Sage.Business.CRE;
using Sage.CRE.GeneralLedger.Public;

namespace Sage.Business.CRE.GeneralLedger
{
	/// <summary>
	/// Purely logical Agent which determines whether 13-Period Adj. Yr. Usage any
	/// of the Control Prefix A and/or B, or other Prefix A and/or B yet to be created.
	/// </summary>
	public class GLUse13PeriodAccountingAgent : Agent
	{
		/// <summary>
		/// Sets GL13PeriodAccountingUsage to 1 when any of the checked WorkingSet flags is
		/// positive, otherwise 0. The first positive flag stops the remaining checks.
		/// </summary>
		protected override void OnActivate()
		{
			// Check the valid values for the control prefix A
			bool b13PA = false;
			if ( !b13PA && this.workingSet.Contains("Control_U13PA") )
			{
				b13PA = (Convert.ToInt32(this.workingSet.GetValue("Control_U13PA")) > 0);
			}

			// Check the valid values for the prefix A
			if ( !b13PA && this.workingSet.Contains("PrefixA_U13PA") )
			{
				b13PA = ( Convert.ToInt32(this.workingSet.GetValue("PrefixA_U13PA")) > 0 );
			}

			// Check the valid values for the prefix AB
			if ( !b13PA && this.workingSet.Contains("PrefixAB_U13PA") )
			{
				b13PA = ( Convert.ToInt32(this.workingSet.GetValue("PrefixAB_U13PA")) > 0 );
			}

			// Check the valid values for the prefix ABC
			if ( !b13PA && this.workingSet.Contains("PrefixABC_U13PA") )
			{
				b13PA = ( Convert.ToInt32(this.workingSet.GetValue("PrefixABC_U13PA")) > 0 );
			}

			// Set usage ON if required
			this.workingSet.SetValue("GL13PeriodAccountingUsage", b13PA ? 1 : 0);
		}
	}
} // End of namespace Sage.Business.CRE.GeneralLedger
