/*
 * Builds general-ledger posting requests as XML and sends each one over the inherited message
 * board: a resource reservation, the posting of transactions, and a resource release. Each public
 * method selects the posting MTD and creates a fresh StringWriter behind the shared writer field.
 * It writes nested elements, sends the text together with mtd.Xml, and passes the reply to
 * ProcessReturnXML to fill results and produce the returned status. Process walks a DataSet of
 * three linked tables. Batch rows lead to transaction rows by BatchAutoId, and transaction rows
 * lead to entry rows by TransactionAutoId. These are nested as Batch, TransactionList, Transaction
 * and one element per entry. The DataSet is kept in a field so the private helpers can reach the
 * child tables.
 */
using Sage.Business.CRE.GeneralLedger.GLCommonServices;
using System;
using System.Data;
using System.IO;
using System.Xml;
using Sage.Business.CRE.GeneralLedger.CommonServices;

namespace Sage.Business.CRE.GeneralLedger.GeneralLedgerServices
{
    /// <summary>
    /// Summary description for GLTransactionCreator.
    /// </summary>
    public class GLTransactionCreator : GLCommonService
    {
        #region Private fields
        // Track whether Dispose has been called.
        private bool disposed;

        /// <summary>
        /// Holds the DataSet given to Process so the private helpers can query its transaction and
        /// entry tables; it is replaced on each Process call and not cleared afterward.
        /// </summary>
        private DataSet _glTran;

        #endregion

        #region Reserve Resources
        /// <summary>
        ///  Reserves resources for posting transactions.
        /// </summary>
        /// <param name="interfaceActive"></param>
        /// <param name="createEntries"></param>
        /// <param name="postingMethod"></param>
        /// <param name="results"></param>
        /// <returns></returns>
        public CommonServiceStatus ReserveResources(bool interfaceActive, bool createEntries, string postingMethod, ref CommonServiceResults results)
        {
            // The MTD is selected first because its Xml is sent alongside the request built below.
            SetMtd(GlMessagingXml.Post);

            StringWriter stringWriter = new StringWriter();
            // The shared writer field is pointed at this call's own StringWriter, so output from
            // an earlier call does not end up in this message.
            writer = new XmlTextWriter(stringWriter);
            writer.WriteStartElement(CommonMessagingXml.Message);
            writer.WriteStartElement(GlMessagingXml.Post);
            writer.WriteStartElement(GlMessagingXml.ReserveResources);
            //
            writer.WriteAttributeString(GlMessagingXml.InterfaceActive, interfaceActive ? "true" : "false");
            // Booleans are written as the lowercase literals "true" and "false" rather than
            // through bool.ToString, which would give "True" and "False".
            writer.WriteAttributeString(GlMessagingXml.CreateEntries, createEntries ? "true" : "false");
            writer.WriteAttributeString(GlMessagingXml.PostingMethod, postingMethod);
            //
            writer.WriteEndElement();
            // The three end calls close ReserveResources, Post and Message, in that reverse order.
            writer.WriteEndElement();
            writer.WriteEndElement();

            string reserveString = stringWriter.ToString();
            //
            string xmlOut = messageBoard.SendMessage(mtd.Xml, reserveString);

            // The inherited ProcessReturnXML turns the reply into the returned status and fills
            // results.
            return ProcessReturnXML(xmlOut, ref results);
        }
        #endregion

        #region Process
        /// <summary>
        ///  Processes transactions for posting.
        /// </summary>
        /// <param name="glTransaction"></param>
        /// <param name="results"></param>
        /// <param name="recapPath"></param>
        /// <returns></returns>
        public CommonServiceStatus Process(DataSet glTransaction, ref CommonServiceResults results, out string recapPath)
        {
            // The out parameter holds an empty string until the reply has been read.
            recapPath = "";
            // Stored so _ProcessTransactions and _ProcessTranRow can query the sibling tables of
            // this same DataSet.
            _glTran = glTransaction;

            // Get MTD
            SetMtd(GlMessagingXml.Post);

            StringWriter stringWriter = new StringWriter();
            writer = new XmlTextWriter(stringWriter);


            // Batch table setup
            DataTable batchTable = _glTran.Tables[GLTransaction.BatchTable.Name];
            // Each batch row writes its own complete Message/Post/Process element, so the text
            // sent holds one such element per batch. An empty batch table sends an empty string.
            foreach (DataRow batchRow in batchTable.Rows)
            {
                _ProcessBatchRow(batchRow);
            }

            string postString = stringWriter.ToString();
            string xmlOut = messageBoard.SendMessage(mtd.Xml, postString);
            
            // The recap path is read from the reply and copied into results before
            // ProcessReturnXML reads the same reply.
            recapPath = GetRecapPath(xmlOut);
            results.recapPath = recapPath;

            return ProcessReturnXML(xmlOut, ref results);
        }

        #endregion

        #region Release Resources
        /// <summary>
        /// Releases resources used for posting transactions.
        /// </summary>
        /// <param name="results"></param>
        /// <returns></returns>
        public CommonServiceStatus ReleaseResources(ref CommonServiceResults results)
        {
            // Get MTD
            SetMtd(GlMessagingXml.Post);

            StringWriter stringWriter = new StringWriter();
            // A fresh writer over a new StringWriter, as in ReserveResources.
            writer = new XmlTextWriter(stringWriter);
            //
            writer.WriteStartElement(CommonMessagingXml.Message);
            writer.WriteStartElement(GlMessagingXml.Post);
            // The release request carries no attributes, only the three nested elements.
            writer.WriteStartElement(GlMessagingXml.ReleaseResources);
            //
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();

            string reserveString = stringWriter.ToString();
            //
            string xmlOut = messageBoard.SendMessage(mtd.Xml, reserveString);

            return ProcessReturnXML(xmlOut, ref results);
        }
        #endregion

        #region IDispose Implementation

		/// <summary>
		/// Implement IDisposable.
		/// Calls the private Dispose method that takes a disposing parameter.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);

			// Take this class off the finalization queue so that the GC
			// does not attempt to call a finalizer that is no longer required
			GC.SuppressFinalize(this);
		}
        #endregion

        #region Private Methods
        /// <summary>
        /// Writes one batch, taking its id, origin, description and source from the row as
        /// attributes. BatchAutoId is read but not written; it only selects the batch's
        /// transactions.
        /// </summary>
        private void _ProcessBatchRow(DataRow batchRow)
        {
            string batchId = batchRow[GLTransaction.BatchTable.Columns.BatchId].ToString();
            string applicationOfOrigin = batchRow[GLTransaction.BatchTable.Columns.ApplicationOfOrigin].ToString();
            string description = batchRow[GLTransaction.BatchTable.Columns.Description].ToString();
            string batchSource = batchRow[GLTransaction.BatchTable.Columns.BatchSource].ToString();
            string batchAutoId = batchRow[GLTransaction.BatchTable.Columns.BatchAutoId].ToString();
            //

            writer.WriteStartElement(CommonMessagingXml.Message);
            writer.WriteStartElement(GlMessagingXml.Post);
            // Message, Post and Process are opened here for every batch and closed at the end of
            // this method.
            writer.WriteStartElement(GlMessagingXml.Process);    
            //
            writer.WriteStartElement(GlMessagingXml.Batch);
            writer.WriteAttributeString(GlMessagingXml.BatchId, batchId);
            writer.WriteAttributeString(GlMessagingXml.ApplicationOfOrigin, applicationOfOrigin);
            writer.WriteAttributeString(CommonMessagingXml.Description, description);
            writer.WriteAttributeString(GlMessagingXml.BatchSource, batchSource);
 
            //
            // Transactions
            _ProcessTransactions(batchAutoId);

            // End of batch
            writer.WriteEndElement();
            // These four end calls close Batch, Process, Post and Message. TransactionList was
            // already closed inside _ProcessTransactions.
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        private void _ProcessTransactions(string batchAutoId)
        {
            DataTable glTranTable = _glTran.Tables[GLTransaction.TransactionTable.Name];
            // The filter value is not quoted, so the DataTable expression compares it as a number;
            // for a BatchAutoId of 7 the expression reads "<column> = 7". A batch with no matching
            // rows still gets an empty TransactionList element.
            string query = String.Format("{0} = {1}", GLTransaction.TransactionTable.Columns.BatchAutoId, batchAutoId);
            //
            DataRow[] transactions = glTranTable.Select(query);

            writer.WriteStartElement(GlMessagingXml.TransactionList);
            foreach (DataRow tranRow in transactions)
            {
                _ProcessTranRow(tranRow);
            }
            writer.WriteEndElement();
        }

        private void _ProcessTranRow(DataRow tranRow)
        {
            // The cast needs a DateTime in the column, and a DBNull value throws
            // InvalidCastException. The format gives a four-digit year, a two-digit month and a
            // two-digit day joined by hyphens, independent of culture.
            DateTime accountingDateTime = (DateTime)tranRow[GLTransaction.TransactionTable.Columns.AccountingDate];
            string accountingDate = accountingDateTime.ToString("yyyy-MM-dd");
            string journal = tranRow[GLTransaction.TransactionTable.Columns.Journal].ToString();
            // Unlike the date, the amount is written through plain ToString, so a numeric column
            // is formatted by the current culture's rules.
            string amount = tranRow[GLTransaction.TransactionTable.Columns.Amount].ToString();
            string accountingMethod = tranRow[GLTransaction.TransactionTable.Columns.AccountingMethod].ToString();
            //
            string transactionAutoId = tranRow[GLTransaction.TransactionTable.Columns.TransactionAutoId].ToString();
            //
            DataTable glEntryTable = _glTran.Tables[GLTransaction.EntryTable.Name];
            // Uses the same unquoted numeric filter as _ProcessTransactions, here linking entries
            // to this transaction by TransactionAutoId.
            string query = String.Format("{0} = {1}", GLTransaction.EntryTable.Columns.TransactionAutoId, transactionAutoId);
            //
            DataRow[] entries = glEntryTable.Select(query);
            //
            writer.WriteStartElement(GlMessagingXml.Transaction);
            writer.WriteAttributeString(GlMessagingXml.AccountingDate, accountingDate);
            writer.WriteAttributeString(GlMessagingXml.Journal, journal);
            writer.WriteAttributeString(GlMessagingXml.Amount, amount);
            writer.WriteAttributeString(GlMessagingXml.AccountingMethod, accountingMethod);
            //
            foreach (DataRow entryRow in entries)
            {
                // Each entry becomes a child element of this Transaction, which is why the
                // transaction element is closed only after the loop.
                _ProcessEntries(entryRow);
            }
            //
            writer.WriteEndElement();
        }

        // Process General Entries
        private void _ProcessEntries(DataRow entryRow)
        {
            // The element name is the entry's own TransactionType value, so the names in the
            // message come from the data rather than from the messaging constants.
            writer.WriteStartElement(entryRow[GLTransaction.EntryTable.Columns.TransactionType].ToString());
            writer.WriteAttributeString(GlMessagingXml.Account, entryRow[GLTransaction.EntryTable.Columns.Account].ToString());
            writer.WriteAttributeString(GlMessagingXml.Summary, entryRow[GLTransaction.EntryTable.Columns.Summary].ToString());
            writer.WriteAttributeString(GlMessagingXml.Reference1, entryRow[GLTransaction.EntryTable.Columns.Reference1].ToString());
            writer.WriteAttributeString(GlMessagingXml.Reference2, entryRow[GLTransaction.EntryTable.Columns.Reference2].ToString());
            // Every entry attribute is written through ToString, so a DBNull column yields an
            // empty attribute value rather than a missing attribute.
            writer.WriteAttributeString(CommonMessagingXml.Description, entryRow[GLTransaction.EntryTable.Columns.Description].ToString());
            //
            writer.WriteEndElement();
        }
        #endregion

        #region Dispose

		/// <summary>
		/// Implement Dispose.
		/// If disposing equals true, the method has been called directly
		/// or indirectly by a user's code.
		/// </summary>
        /// <param name="disposing"></param>
		private void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
            }

			// Note disposing has been done.
			disposed = true;
		}
		#endregion

    }
}
