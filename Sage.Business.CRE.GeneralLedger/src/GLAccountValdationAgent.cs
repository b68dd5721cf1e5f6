using System.Data;
using System.ComponentModel;
using Sage.AOF;
using Sage.Business.AOF;
using Sage.Data.AOF;
using Sage.Messaging;
using Sage.Business.CRE.GeneralLedger.Entities;
using Sage.Business.CRE.GeneralLedger.CommonServices;
using Sage.Business.CRE.GeneralLedger.GeneralLedgerServices;

namespace Sage.Business.CRE.GeneralLedger
{
	/// <summary>
	/// Validates the account column through GLValidator only when running inside a TaskSession. In
	/// any other context the handler is never attached.
	/// </summary>
	public class GLAccountValdationAgent : EntityRulesAgent
	{
		private GLValidator _glv;

		[Description("GL account column name")]
		public string AccountColumn
		{
			get
			{
				return _accountColumn;
			}

			set
			{
				_accountColumn = value;
			}
		}


		// overrides the standard processing
		protected override void OnActivate()
		{
			// Must be running in the context of a work task session
			if (this.workingSet is TaskSession)
			{
				// Sets DataTable, ColumnName, WorkingSetKey, and Parameter for Rules
				SetParameters(this);

				// Hook us up to get column change events
				dataTable.ColumnChanging += new DataColumnChangeEventHandler(_ColumnChanging);
				// Used by _ValidateAccount. Activation outside a TaskSession leaves it null, but
				// the handler is not hooked then either.
				_glv = GLValidator.Instance();
			}
		}

		// event handler before a column value changes
		private void _ColumnChanging(object sender, DataColumnChangeEventArgs e)
		{
			// Check for a change in the chart of account
			if (e.Column.ColumnName == AccountColumn)
			{
				_ValidateAccount(e);
			}
		}

		// method to process a account validity check
		private void _ValidateAccount(DataColumnChangeEventArgs e)
		{
			CommonServiceResults results = new CommonServiceResults();

			// default the account value to empty
			string sAccount = "";

			// check for a specific account number
			if (e.Column.ColumnName == AccountColumn)
			{
				// ProposedValue.ToString() turns DBNull into an empty string, so clearing the
				// account skips validation.
				sAccount = e.ProposedValue.ToString();
			}

			// validation only when account is passed
			if (sAccount.Length > 0)
			{
				_glv.ValidateAccount(sAccount, ref results);

				// Results are passed to ProcessStatus with the event args, which lets it act on
				// this column change.
				_glv.ProcessStatus(this.workingSet as TaskSession, results, e);
			}
		}

		private string _accountColumn = "";
	}
}
