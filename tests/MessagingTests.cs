/*
 * Tests how the general ledger validator, the validation agents, the transaction creator and the
 * reply parsing report refusals, both in CommonServiceResults and through the process message
 * board. The constructor subscribes two handlers that record each message in _sent, prefixed by
 * its channel. Dispose removes those handlers, so every test starts with nothing recorded. Each
 * test then triggers a service or an agent and compares its status, its results text or _sent with
 * what it expects. ReplyReader reaches the protected reply parsing, so the reply format is checked
 * without calling a service.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Sage.AOF;
using Sage.Business.AOF;
using Sage.Business.CRE.GeneralLedger;
using Sage.Business.CRE.GeneralLedger.CommonServices;
using Sage.Business.CRE.GeneralLedger.GLCommonServices;
using Sage.Business.CRE.GeneralLedger.GeneralLedgerServices;
using Sage.Data.AOF;
using Sage.Data.CRE;
using Sage.Messaging;
using Xunit;

namespace GL.Tests
{
	/// <summary>
	/// Classes in this collection run one at a time, because each one makes its sample folder the
	/// shared current data folder and this class also subscribes to the shared board.
	/// </summary>
	[Collection("data folder")]
	public class MessagingTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, and field initializers run before the
		/// constructor body, so each test gets its own folder made current before the handlers
		/// subscribe.
		/// </summary>
		private readonly string _folder = SampleFolder.Create();
		/// <summary>
		/// Holds entries of the form "channel: text" in the order they arrive; tests assert on
		/// their count and contents.
		/// </summary>
		private readonly List<string> _sent = new List<string>();
		/// <summary>
		/// Kept as fields so that Dispose unsubscribes the same delegate instances that were
		/// subscribed.
		/// </summary>
		private readonly MessageHandler _validation, _warning;

		public MessagingTests()
		{
			// Both handlers cast the message to Exception, so every sender on these channels is
			// expected to post one; the validation handler answers null.
			_validation = (descriptor, message) => { _sent.Add("validation: " + ((Exception)message).Message); return null; };
			// Answers with a succeeded response, the form that ReplyReader reads as OK, and
			// ProcessStatus returns normally after a warning.
			_warning = (descriptor, message) => { _sent.Add("warning: " + ((Exception)message).Message); return "<MessageResponse Status='succeeded'/>"; };
			MessageBoard.Process.Subscribe("Validator", _validation);
			MessageBoard.Process.Subscribe("Warning", _warning);
		}

		public void Dispose()
		{
			MessageBoard.Process.Unsubscribe("Validator", _validation);
			MessageBoard.Process.Unsubscribe("Warning", _warning);
		}

		/// <summary>Exposes the reply parsing of the GL services.</summary>
		private class ReplyReader : GLCommonService
		{
			/// <summary>
			/// The results object is passed by ref, so the parsed errors and warnings land in the
			/// caller's object.
			/// </summary>
			public CommonServiceStatus Read(string reply, ref CommonServiceResults results) { return ProcessReturnXML(reply, ref results); }
			public string Recap(string reply) { return GetRecapPath(reply); }
		}

		[Fact]
		public void ValidationsAreRefusedByTheLibraryLicence()
		{
			CommonServiceResults results = new CommonServiceResults();
			// The refusal comes back as an Error status with one error coded License, not as an
			// exception.
			Assert.Equal(CommonServiceStatus.Error, GLValidator.Instance().ValidateAccount("10-001-1000", ref results));
			Assert.Contains("GLMessaging", results.allErrorsString);
			Assert.Equal("License", Assert.Single(results.errorMessages).code);
			// The same results object is reused, so the second refusal is found with Contains
			// rather than by counting errors.
			Assert.Equal(CommonServiceStatus.Error, GLValidator.Instance().ValidateAccountingDate(new DateTime(2026, 6, 30), "10-001", ref results));
			Assert.Contains("refused", results.allErrorsString);
		}

		/// <summary>
		/// The row is added before Activate, and the next test's empty _sent shows that activation
		/// alone sends nothing for it.
		/// </summary>
		private static DataTable Entries(WorkingSet session, EntityRulesAgent agent)
		{
			DataTable entries = new DataTable("Entries");
			entries.Columns.Add("Account");
			entries.Columns.Add("Date", typeof(DateTime));
			entries.Rows.Add("", new DateTime(2026, 6, 30));
			session.SetValue("Entries", entries);
			// Set before Activate so that the agent finds the table stored in the session just
			// above.
			agent.DataTableName = "Entries";
			agent.Activate(session);
			return entries;
		}

		[Fact]
		public void AnEnteredAccountIsValidatedAndTheRefusalKeepsItOut()
		{
			GLAccountValdationAgent agent = new GLAccountValdationAgent();
			agent.AccountColumn = "Account";
			DataTable entries = Entries(new TaskSession(), agent);
			// The refused edit throws and the agent puts back the empty value, with one message
			// sent on the validation channel.
			Assert.Throws<RowColumnException>(() => entries.Rows[0]["Account"] = "10-001-1000");
			Assert.Equal("", entries.Rows[0]["Account"]);
			Assert.Contains("refused", Assert.Single(_sent));
			// Clearing the account to DBNull sends no message, so an empty account is not
			// validated.
			entries.Rows[0]["Account"] = DBNull.Value;
			Assert.Single(_sent);

			// With a plain WorkingSet instead of a TaskSession, the same edit is accepted and
			// nothing is sent.
			agent = new GLAccountValdationAgent();
			agent.AccountColumn = "Account";
			entries = Entries(new WorkingSet(), agent);
			entries.Rows[0]["Account"] = "10-001-1000";
			Assert.Single(_sent);
		}

		[Fact]
		public void ADateWithAnAccountInTheRowIsValidated()
		{
			GLDateAndAccountValdationAgent agent = new GLDateAndAccountValdationAgent();
			agent.AccountColumn = "Account";
			agent.DateColumn = "Date";
			DataTable entries = Entries(new TaskSession(), agent);
			// Changing the date of a row without an account sends nothing.
			entries.Rows[0]["Date"] = new DateTime(2026, 7, 31);
			Assert.Empty(_sent);
			DataRow row = entries.Rows.Add("10-001-1000", new DateTime(2026, 7, 31));
			// With an account in the row, a date change validates the pair and the refusal throws.
			Assert.Throws<RowColumnException>(() => row["Date"] = new DateTime(2026, 8, 31));
			Assert.Contains("refused", Assert.Single(_sent));
			// Clearing the date is still validated because the account is present, which records a
			// second message.
			Assert.Throws<RowColumnException>(() => row["Date"] = DBNull.Value);
			Assert.Equal(2, _sent.Count);
		}

		[Fact]
		public void ProcessStatusSendsErrorsAndWarningsToTheSession()
		{
			TaskSession session = new TaskSession();
			GLValidator validator = GLValidator.Instance();
			// Empty results neither send a message nor throw.
			validator.ProcessStatus(session, new CommonServiceResults());
			Assert.Empty(_sent);
			CommonServiceResults warning = new CommonServiceResults { status = CommonServiceStatus.Warning, allWarningsString = "Closed period" };
			// A warning is sent on the warning channel and returns normally.
			validator.ProcessStatus(session, warning);
			CommonServiceResults error = new CommonServiceResults { status = CommonServiceStatus.Error, allErrorsString = "No such account" };
			// An error is sent on the validation channel and then thrown as a plain Exception that
			// carries allErrorsString.
			Assert.Equal("No such account", Assert.Throws<Exception>(() => validator.ProcessStatus(session, error)).Message);
			Assert.Equal(new[] { "warning: Closed period", "validation: No such account" }, _sent);
		}

		[Fact]
		public void PostingAGLTransactionIsRefusedAtEachStep()
		{
			DataSet transaction = EntityServiceFactory.Create(CRESessionFactory.GetCRESession()).GetEntity("GLTransaction", "Post");
			GLTransactionCreatorHelper helper = new GLTransactionCreatorHelper(transaction);
			// Two batches, each with one transaction of one debit and one credit entry, give the
			// four entry rows checked below.
			for (int b = 0; b < 2; b++)
			{
				int batch = helper.CreateBatch("B" + b, "AP", "Batch " + b, 1);
				int tran = helper.CreateTransaction(batch, new DateTime(2026, 6, 30), "AP", "100.00", "Accrual");
				helper.CreateEntry(tran, "Debit", "10-001-1000", false, "R1", "R2", "Cash");
				helper.CreateEntry(tran, "Credit", "10-001-2000", false, "R1", "R2", "Payables");
			}
			Assert.Equal(4, transaction.Tables["Entry"].Rows.Count);

			GLTransactionCreator creator = new GLTransactionCreator();
			CommonServiceResults results = new CommonServiceResults();
			// Reserving, processing and releasing each return Error, and Process leaves the recap
			// path empty.
			Assert.Equal(CommonServiceStatus.Error, creator.ReserveResources(true, true, "Summary", ref results));
			string recap;
			Assert.Equal(CommonServiceStatus.Error, creator.Process(transaction, ref results, out recap));
			Assert.Equal("", recap);
			Assert.Contains("refused", results.allErrorsString);
			Assert.Equal(CommonServiceStatus.Error, creator.ReleaseResources(ref results));
		}

		[Fact]
		public void RepliesAreReadIntoResults()
		{
			ReplyReader reader = new ReplyReader();
			CommonServiceResults results = new CommonServiceResults();
			// Two Error elements are joined with a carriage return, so A and B give "A\rB".
			Assert.Equal(CommonServiceStatus.Error, reader.Read("<MessageResponse Status='failed'><Errors><Error Code='1' Message='A'/><Error Code='2' Message='B'/></Errors></MessageResponse>", ref results));
			Assert.Equal("A\rB", results.allErrorsString);
			// A succeeded status with warnings gives Warning and the Value text, and the errors
			// from the previous read are gone from the reused results.
			Assert.Equal(CommonServiceStatus.Warning, reader.Read("<MessageResponse Status='succeeded'><Warnings><Warning Code='3' Value='C' Level='1'/></Warnings></MessageResponse>", ref results));
			Assert.Equal("C", results.allWarningsString);
			Assert.Empty(results.errorMessages);
			Assert.Equal(CommonServiceStatus.OK, reader.Read("<MessageResponse Status='succeeded'/>", ref results));
			// Recap gives the Name of the Recap element, or an empty string when the reply has
			// none.
			Assert.Equal("recap.pdf", reader.Recap("<MessageResponse Status='succeeded'><Recap Name='recap.pdf'/></MessageResponse>"));
			Assert.Equal("", reader.Recap("<MessageResponse Status='succeeded'/>"));
		}
	}
}
