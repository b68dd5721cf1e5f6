/*
 * Checks a row's GL account and accounting date together whenever either column is about to
 * change, and passes the result to the validator. The table's ColumnChanging event is hooked only
 * inside a task session, so elsewhere nothing is checked. The proposed value of the changed column
 * is paired with the row's current value of the other column.
 */
using System;
using System.Data;
using System.ComponentModel;

using Sage.AOF;
using Sage.Business.AOF;
using Sage.Business.CRE.GeneralLedger.GeneralLedgerServices;
using Sage.Business.CRE.GeneralLedger.CommonServices;

using Sage.Business.CRE.Entities.GeneralLedger;

namespace Sage.Business.CRE.GeneralLedger
{
	/// <summary>
	/// Validates the GL account and accounting date columns of an entity when either changes.
	/// </summary>
	public class GLDateAndAccountValdationAgent : Sage.Business.AOF.EntityRulesAgent
	{

		private string _dateColumn = "";
		private string _accountColumn = "";
		private GLValidator _glv;
		private FormattingService _fs;
        protected override void OnActivate()
		{
			if( workingSet is TaskSession )
			{
				SetParameters(this);
				dataTable.ColumnChanging += new DataColumnChangeEventHandler(_ColumnChanging);
				_glv = GLValidator.Instance();
			}
		}

		[Description("Accounting date column name")]
		public string DateColumn
		{
			get
			{
				return _dateColumn;
			}
			set
			{
				_dateColumn = value;
			}
		}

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

		private void _ColumnChanging(object sender, DataColumnChangeEventArgs e)
		{
			if( e.Column.ColumnName == AccountColumn || e.Column.ColumnName == DateColumn )
			{
				_ValidateAccountingDate(e);
			}
		}

		/// <summary>
		/// Today's date is used when no date is available. A date read back from the row is parsed
		/// from its string form, using the current culture.
		/// </summary>
		private void _ValidateAccountingDate(DataColumnChangeEventArgs e)
		{
			CommonServiceResults status = new CommonServiceResults();
			string account = "";
			DateTime accountingDate = System.DateTime.Today;
			
			if( e.Column.ColumnName == AccountColumn )
			{
				account = e.ProposedValue.ToString();
				string dt = e.Row[DateColumn].ToString();
				if( dt.Length != 0 )
				{
					accountingDate = DateTime.Parse(dt);
				}
			}
			else if( e.Column.ColumnName == DateColumn )
			{
				account = e.Row[AccountColumn].ToString();
				// A cleared date leaves today's date in place, as an empty row date does above.
				if( e.ProposedValue != DBNull.Value )
				{
					accountingDate = (DateTime)e.ProposedValue;
				}
			}
			// An empty account skips validation. The date is checked only after the account
			// passes, against the mask code of the account's full prefix. The status goes to
			// ProcessStatus either way.
			if( account.Length > 0 )
			{
				Sage.Business.CRE.GeneralLedger.CommonServices.CommonServiceStatus csStatus = Sage.Business.CRE.GeneralLedger.CommonServices.CommonServiceStatus.OK;
				csStatus = _glv.ValidateAccount(account, ref status);
				if( csStatus == Sage.Business.CRE.GeneralLedger.CommonServices.CommonServiceStatus.OK )
				{
					FormattingService fs = _GetFormattingService();
					string maskCode = fs.GetSection(AccountTable.RawTableName,AccountTable.Fields.Account,AccountTable.AccountConstants.FullPrefix,account);
					csStatus = _glv.ValidateAccountingDate(accountingDate, maskCode, ref status);
				}
				_glv.ProcessStatus(workingSet as TaskSession, status, e);
			}
		}

		/// <summary>
		/// Caches one formatting service per agent. It reuses the working set's shared instance,
		/// and creates and stores a new one when reading that value throws.
		/// </summary>
		private FormattingService _GetFormattingService()
		{
			if( _fs == null )
			{
				try
				{
					_fs = (FormattingService)((WorkingSetV1)this.workingSet).GetValue("FormattingService");
				}
				catch
				{
                    _fs = new FormattingService();
					((WorkingSetV1)this.workingSet).SetValue("FormattingService", _fs);
				}
			}
			return _fs;
		}
	}
}
