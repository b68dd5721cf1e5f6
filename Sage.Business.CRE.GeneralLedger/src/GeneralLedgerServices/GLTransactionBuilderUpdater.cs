/*
 * Supplies an empty three-table schema for a GL transaction, with tables for batches, transactions
 * and entries, which GLTransactionCreatorHelper then fills. Building ignores its service,
 * parameters, read-only and lock arguments and only names the data set after the entity.
 */
using System;
using System.Data;
using System.Collections;
using System.Xml.Serialization;

using Sage.AOF;

using Sage.Data.AOF;
using Sage.Business.AOF;

namespace Sage.Business.CRE.GeneralLedger.GeneralLedgerServices
{
	/// <summary>
	/// Summary description for class GLTransactionBuilderUpdater.
	/// </summary>
	public class GLTransactionBuilderUpdater : Sage.Business.AOF.IEntityBuilder, Sage.Business.AOF.IEntityUpdater
	{
		/// <summary>
		/// Builds the entity.
		/// </summary>
        /// <returns> Dataset containing GL transaction </returns>
		public DataSet BuildEntityData(IEntityService entityService, string entityName, string operationSet, Hashtable parameters, Sage.AOF.WorkingSet sessionState, bool readOnly, bool useLocks)
		{
			// A new data set is built on every call, so callers never share rows.
			DataSet result = _GetEntity();
			result.DataSetName = entityName;
			return result;
		}
		/// <summary>
		/// Updates the entity.
		/// </summary>
		public void UpdateEntity(IEntityService entityService, DataSet entity, Hashtable parameters)
		{
		}

		/// <summary>
		/// Gets the entity.
		/// </summary>
        private DataSet _GetEntity()
        {

            // The tables carry no keys or relations, and rows are tied only by matching
            // BatchAutoId and TransactionAutoId values. Columns added without a type hold strings,
            // so Amount and the entry fields are text.
            DataSet glTran = new DataSet();

            DataTable batchTable = new DataTable(GLTransaction.BatchTable.Name);

            // The auto ids are Int16 here while the helper counts with int, so an id above 32767
            // fails when it is stored in a row.
            batchTable.Columns.Add(GLTransaction.BatchTable.Columns.BatchAutoId, typeof(System.Int16));
            batchTable.Columns.Add(GLTransaction.BatchTable.Columns.BatchId);
            batchTable.Columns.Add(GLTransaction.BatchTable.Columns.ApplicationOfOrigin);
            batchTable.Columns.Add(GLTransaction.BatchTable.Columns.Description);
            batchTable.Columns.Add(GLTransaction.BatchTable.Columns.BatchSource, typeof(System.Int16));

            glTran.Tables.Add(batchTable);

            DataTable tranTable = new DataTable(GLTransaction.TransactionTable.Name);

            tranTable.Columns.Add(GLTransaction.TransactionTable.Columns.BatchAutoId, typeof(System.Int16));
            tranTable.Columns.Add(GLTransaction.TransactionTable.Columns.TransactionAutoId, typeof(System.Int16));
            tranTable.Columns.Add(GLTransaction.TransactionTable.Columns.AccountingDate, typeof(System.DateTime));
            tranTable.Columns.Add(GLTransaction.TransactionTable.Columns.Journal);
            tranTable.Columns.Add(GLTransaction.TransactionTable.Columns.Amount);
            tranTable.Columns.Add(GLTransaction.TransactionTable.Columns.AccountingMethod);

            glTran.Tables.Add(tranTable);

            DataTable glEntry = new DataTable(GLTransaction.EntryTable.Name);

            // Entries point only at a transaction, and their batch is reached through that
            // transaction's BatchAutoId.
            glEntry.Columns.Add(GLTransaction.EntryTable.Columns.TransactionAutoId, typeof(System.Int16));
            glEntry.Columns.Add(GLTransaction.EntryTable.Columns.TransactionType);
            glEntry.Columns.Add(GLTransaction.EntryTable.Columns.Account);
            glEntry.Columns.Add(GLTransaction.EntryTable.Columns.Summary);
            glEntry.Columns.Add(GLTransaction.EntryTable.Columns.Reference1);
            glEntry.Columns.Add(GLTransaction.EntryTable.Columns.Reference2);
            glEntry.Columns.Add(GLTransaction.EntryTable.Columns.Description);

            glTran.Tables.Add(glEntry);

            return glTran;
            
        }
    }
}
