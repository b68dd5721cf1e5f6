/*
 * Fills a GL transaction data set, shaped like the builder's schema, and supplies the table and
 * column names both classes use. Callers create a batch and pass its returned id to each
 * transaction, then pass each transaction's id to its entries. The helper numbers these ids itself
 * instead of reading them from the data. The names are static properties of nested sealed classes
 * that cannot be instantiated.
 */
using System;
using System.Data;
using Sage.Business.Shared;

namespace Sage.Business.CRE.GeneralLedger.GeneralLedgerServices
{
    /// <summary>
    /// This adds the batches, transactions and entries to the dataset for posting.
    /// </summary>
    public class GLTransactionCreatorHelper
    {
        /// <summary>
        /// Must already contain the Batch, Transaction and Entry tables, since rows are created
        /// from them by name.
        /// </summary>
        DataSet _glTran;

        /// <summary>
        /// Counters start at 0 and belong to this instance, so a second helper over the same data
        /// set would number from 0 again and repeat ids.
        /// </summary>
        int batchAutoId = 0;
        int tranAutoId = 0;

        public GLTransactionCreatorHelper(DataSet glTransaction)
        {
            _glTran = glTransaction;
        }

        public int CreateBatch(string batchId, string applicationOfOrigin, string description, int batchSource)
        {
            // Post-increment, so the first batch gets 0 and the next gets 1.
            int bid = batchAutoId++;

            DataRow batchRow = _glTran.Tables[GLTransaction.BatchTable.Name].NewRow();

            batchRow[GLTransaction.BatchTable.Columns.BatchAutoId] = bid;
            batchRow[GLTransaction.BatchTable.Columns.BatchId] = batchId;
            batchRow[GLTransaction.BatchTable.Columns.ApplicationOfOrigin] = applicationOfOrigin;
            batchRow[GLTransaction.BatchTable.Columns.Description] = description;
            batchRow[GLTransaction.BatchTable.Columns.BatchSource] = batchSource;

            _glTran.Tables[GLTransaction.BatchTable.Name].Rows.Add(batchRow);

            return bid;
        }


        /// <summary>
        /// The batchAutoId parameter hides the field of the same name. The counter is left
        /// untouched, and the value is written as given, without checking that the batch exists.
        /// </summary>
        public int CreateTransaction(int batchAutoId, DateTime accountingDate, string journal, string amount, string accountingMethod)
        {
            // Transaction ids run across all batches: two transactions in batch 0 get 0 and 1, and
            // the first in batch 1 gets 2.
            int tid = tranAutoId++;

            DataRow tranRow = _glTran.Tables[GLTransaction.TransactionTable.Name].NewRow();

            tranRow[GLTransaction.TransactionTable.Columns.BatchAutoId] = batchAutoId;
            tranRow[GLTransaction.TransactionTable.Columns.TransactionAutoId] = tid;
            tranRow[GLTransaction.TransactionTable.Columns.AccountingDate] = accountingDate;
            tranRow[GLTransaction.TransactionTable.Columns.Journal] = journal;
            tranRow[GLTransaction.TransactionTable.Columns.Amount] = amount;
            tranRow[GLTransaction.TransactionTable.Columns.AccountingMethod] = accountingMethod;

            _glTran.Tables[GLTransaction.TransactionTable.Name].Rows.Add(tranRow);

            return tid;
        }

        public void CreateEntry(int tranId, string entryType, string account, bool summary, string ref1, string ref2, string description)
        {
            DataRow entryRow = _glTran.Tables[GLTransaction.EntryTable.Name].NewRow();

            entryRow[GLTransaction.EntryTable.Columns.TransactionAutoId] = tranId;
            entryRow[GLTransaction.EntryTable.Columns.TransactionType] = entryType;
            entryRow[GLTransaction.EntryTable.Columns.Account] = account;
            // Stored as the text true or false, since the column holds strings.
            entryRow[GLTransaction.EntryTable.Columns.Summary] = summary ? "true" : "false";
            entryRow[GLTransaction.EntryTable.Columns.Reference1] = ref1;
            entryRow[GLTransaction.EntryTable.Columns.Reference2] = ref2;
            entryRow[GLTransaction.EntryTable.Columns.Description] = description;

            _glTran.Tables[GLTransaction.EntryTable.Name].Rows.Add(entryRow);
        }
    }

    /// <summary>
    /// Holds the table and column names shared by the builder and this helper. Batch and
    /// Transaction both name a column BatchAutoId, and Transaction and Entry both name a column
    /// TransactionAutoId, which is how their rows link.
    /// </summary>
    public sealed class GLTransaction
    {
        private GLTransaction() { }

        public sealed class BatchTable
        {
            private BatchTable() { }

            public static string Name { get { return "Batch"; } }

            public sealed class Columns
            {
                private Columns() { }
                
                public static string BatchAutoId { get { return "BatchAutoId"; } }
                public static string BatchId { get { return "BatchId"; } }
                public static string ApplicationOfOrigin { get { return "ApplicationOfOrigin"; } }
                public static string Description { get { return "Description"; } }
                public static string BatchSource { get { return "BatchSource"; } }
            }
        }

        public sealed class TransactionTable
        {
            private TransactionTable() { }

            public static string Name { get { return "Transaction"; } }

            public sealed class Columns
            {
                private Columns() { }

                public static string BatchAutoId { get { return "BatchAutoId"; } }
                public static string TransactionAutoId { get { return "TransactionAutoId"; } }
                public static string AccountingDate { get { return "AccountingDate"; } }
                public static string Journal { get { return "Journal"; } }
                public static string Amount { get { return "Amount"; } }
                public static string AccountingMethod { get { return "AccountingMethod"; } }
            }
        }

        public sealed class EntryTable
        {
            private EntryTable() { }

            public static string Name { get { return "Entry"; } }

            public sealed class Columns
            {
                private Columns() { }

                public static string TransactionAutoId { get { return "TransactionAutoId"; } }
                public static string TransactionType { get { return "TransactionType"; } }
                public static string Account { get { return "Account"; } }
                public static string Summary { get { return "Summary"; } }
                public static string Reference1 { get { return "Reference1"; } }
                public static string Reference2 { get { return "Reference2"; } }
                public static string Description { get { return "Description"; } }
            }
        }
    }
}
