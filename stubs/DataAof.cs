// Stand-in for the business framework's data agents (Sage.Data.AOF): commands of a command group
// run on the data folder's files, metadata validation, and row and column errors.
using System;
using System.Collections.Generic;
using System.Data;
using Sage.AOF;

namespace Sage.Data.AOF
{
	/// <summary>An error on one column of one row; a warning when its message type says so.</summary>
	public class RowColumnException : Exception
	{
		public enum MessageType { Error, Warning }

		public RowColumnException(DataRow row, string columnName, string message, DataRowAction action)
			: this(row, columnName, message, action, MessageType.Error) { }

		public RowColumnException(DataRow row, string columnName, string message, DataRowAction action, MessageType messageType)
			: base(message)
		{
			Row = row;
			ColumnName = columnName;
			Action = action;
			Type = messageType;
		}

		public DataRow Row { get; private set; }
		public string ColumnName { get; private set; }
		public DataRowAction Action { get; private set; }
		public MessageType Type { get; private set; }
	}

	public abstract class CommandAgent : Agent
	{
		public string CommandGroup { get; set; }
		public string Command { get; set; }

		protected override void OnActivate()
		{
			throw new NotSupportedException("The command " + CommandGroup + ":" + Command + " cannot run yet.");
		}
	}

	public class GetDataAgent : CommandAgent
	{
		public string ParentDataSetName { get; set; }
		public string ResultingTableName { get; set; }
	}

	public class GetScalarDataAgent : CommandAgent
	{
		public string ResultingObjectName { get; set; }
	}

	public class ExecuteNonQueryCommandAgent : CommandAgent { }

	public class UpdateFromDataTableAgent : CommandAgent
	{
		public string DataSetName { get; set; }
		public string DataTableName { get; set; }
	}

	public class MetaDataTableValidatorAgent : Agent
	{
		public string DataSetName { get; set; }
		public string DataTableName { get; set; }
		public string SourceTableName { get; set; }

		protected override void OnActivate()
		{
			throw new NotSupportedException("The GL metadata of " + SourceTableName + " is not read yet.");
		}
	}

	public class MetaDataTableEventValidatorAgent : MetaDataTableValidatorAgent
	{
		public List<string> AdditionalRequiredFields { get; } = new List<string>();
	}

	/// <summary>Builds a table of the given columns holding one initial row.</summary>
	public class GetTableBuilderDataAgent : Agent
	{
		public string ResultingTableName { get; set; }
		public DataColumn[] ResultingTableColumns { get; set; }
		public object[] InitialRowColumnValues { get; set; }

		protected override void OnActivate()
		{
			DataTable table = new DataTable(ResultingTableName);
			table.Columns.AddRange(ResultingTableColumns);
			table.Rows.Add(InitialRowColumnValues);
			table.AcceptChanges();
			workingSet.SetValue(ResultingTableName, table);
		}
	}

	/// <summary>Makes the named columns of a working-set table read-only.</summary>
	public class ReadOnlyColumnsAgent : Agent
	{
		public string DataTableName { get; set; }
		public List<string> ReadOnlyColumns { get; } = new List<string>();

		protected override void OnActivate()
		{
			DataTable table = (DataTable)workingSet.GetValue(DataTableName);
			foreach (string column in ReadOnlyColumns)
			{
				table.Columns[column].ReadOnly = true;
			}
		}
	}
}
