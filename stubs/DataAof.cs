// Stand-in for the business framework's data agents (Sage.Data.AOF): commands of a command group
// run on the data folder's files, metadata validation, and row and column errors.
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.Sqlite;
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

		protected DataCommand GetCommand() { return DataCommand.Get(CommandGroup, Command); }

		/// <summary>A table of the working set: in the named data set, else by its own name.</summary>
		internal static DataTable FindTable(WorkingSet ws, string dataSetName, string tableName)
		{
			if (!string.IsNullOrEmpty(dataSetName) && ws.Contains(dataSetName) && ((DataSet)ws.GetValue(dataSetName)).Tables.Contains(tableName))
			{
				return ((DataSet)ws.GetValue(dataSetName)).Tables[tableName];
			}
			return (DataTable)ws.GetValue(tableName);
		}

		/// <summary>Puts the table in the named data set of the working set, in place of one of its name.</summary>
		internal static void PutTable(WorkingSet ws, string dataSetName, DataTable table)
		{
			if (!ws.Contains(dataSetName))
			{
				ws.SetValue(dataSetName, new DataSet(dataSetName));
			}
			DataSet data = (DataSet)ws.GetValue(dataSetName);
			if (data.Tables.Contains(table.TableName))
			{
				data.Tables.Remove(table.TableName);
			}
			data.Tables.Add(table);
		}
	}

	/// <summary>Reads the command's rows into a table of the working set or of a data set in it.</summary>
	public class GetDataAgent : CommandAgent
	{
		public string ParentDataSetName { get; set; }
		public string ResultingTableName { get; set; }

		protected override void OnActivate()
		{
			DataTable table = GetCommand().Query(workingSet, ResultingTableName);
			if (string.IsNullOrEmpty(ParentDataSetName))
			{
				workingSet.SetValue(ResultingTableName, table);
				return;
			}
			PutTable(workingSet, ParentDataSetName, table);
		}
	}

	/// <summary>Puts the first value of the command's first row in the working set.</summary>
	public class GetScalarDataAgent : CommandAgent
	{
		public string ResultingObjectName { get; set; }

		protected override void OnActivate()
		{
			DataTable table = GetCommand().Query(workingSet, ResultingObjectName);
			workingSet.SetValue(ResultingObjectName, table.Rows.Count > 0 ? table.Rows[0][0] : null);
		}
	}

	public class ExecuteNonQueryCommandAgent : CommandAgent
	{
		protected override void OnActivate()
		{
			DataCommand command = GetCommand();
			using (SqliteConnection connection = command.Open(true))
			{
				DataCommand.Execute(connection, command.Sql, workingSet);
			}
		}
	}

	/// <summary>Writes the added, changed and deleted rows back by the command's table and key.</summary>
	public class UpdateFromDataTableAgent : CommandAgent
	{
		public string DataSetName { get; set; }
		public string DataTableName { get; set; }

		protected override void OnActivate()
		{
			DataCommand command = GetCommand();
			DataTable table = FindTable(workingSet, DataSetName, DataTableName);
			List<string> columns = new List<string>();
			foreach (DataColumn column in DataCommand.Metadata(command.Group, command.Table).Columns)
			{
				if (table.Columns.Contains(column.ColumnName) && !table.Columns[column.ColumnName].ExtendedProperties.ContainsKey(MetaDataTableEventValidatorAgent.NotRead)) columns.Add(column.ColumnName);
			}
			List<string> key = new List<string>();
			foreach (string name in command.Key) key.Add(name + " = @k_" + name);
			List<string> sets = columns.ConvertAll(c => c + " = @" + c);
			using (SqliteConnection connection = command.Open(true))
			using (SqliteTransaction transaction = connection.BeginTransaction())
			{
				List<DataRow> rows = new List<DataRow>();
				foreach (DataRow row in table.Rows) rows.Add(row);
				foreach (object property in table.ExtendedProperties.Values)
				{
					if (property is Sage.Business.Shared.RowManagementAgent) rows.AddRange(((Sage.Business.Shared.RowManagementAgent)property).TakeDeletedRows());
				}
				foreach (DataRow row in rows)
				{
					string sql;
					if (row.RowState == DataRowState.Added) sql = "INSERT INTO " + command.Table + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", columns.ConvertAll(c => "@" + c)) + ")";
					else if (row.RowState == DataRowState.Modified) sql = "UPDATE " + command.Table + " SET " + string.Join(", ", sets) + " WHERE " + string.Join(" AND ", key);
					else if (row.RowState == DataRowState.Deleted) sql = "DELETE FROM " + command.Table + " WHERE " + string.Join(" AND ", key);
					else continue;
					WorkingSet values = new WorkingSet();
					DataRowVersion version = row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
					foreach (string column in columns) values.SetValue("@" + column, row[column, version]);
					if (row.RowState != DataRowState.Added)
					{
						foreach (string name in command.Key) values.SetValue("@k_" + name, row[name, DataRowVersion.Original]);
					}
					SqliteCommand statement = DataCommand.Prepare(connection, sql, values);
					statement.Transaction = transaction;
					statement.ExecuteNonQuery();
				}
				transaction.Commit();
			}
			table.AcceptChanges();
		}

	}

	/// <summary>
	/// Refuses to save a changed or deleted row that someone else changed in the data folder's file
	/// since it was read. With no file there is nothing to compare.
	/// </summary>
	public class MetaDataTableValidatorAgent : Agent
	{
		public string DataSetName { get; set; }
		public string DataTableName { get; set; }
		public string SourceTableName { get; set; }

		protected override void OnActivate()
		{
			DataTable metadata = DataCommand.Metadata(SourceTableName);
			DataCommand schema = DataCommand.Get(metadata.ExtendedProperties["Group"].ToString(), metadata.ExtendedProperties["Schema"].ToString());
			if (schema.FilePath == null)
			{
				return;
			}
			DataTable table = CommandAgent.FindTable(workingSet, DataSetName, DataTableName);
			using (SqliteConnection connection = schema.Open(false))
			{
				foreach (DataRow row in table.Rows)
				{
					if (row.RowState != DataRowState.Modified && row.RowState != DataRowState.Deleted) continue;
					WorkingSet keys = new WorkingSet();
					List<string> where = new List<string>();
					foreach (DataColumn key in metadata.PrimaryKey)
					{
						where.Add(key.ColumnName + " = @" + key.ColumnName);
						keys.SetValue("@" + key.ColumnName, row[key.ColumnName, DataRowVersion.Original]);
					}
					DataTable stored = DataCommand.Read(DataCommand.Prepare(connection, "SELECT * FROM " + SourceTableName + " WHERE " + string.Join(" AND ", where), keys), SourceTableName);
					foreach (DataColumn column in stored.Columns)
					{
						if (!table.Columns.Contains(column.ColumnName) || table.Columns[column.ColumnName].ExtendedProperties.ContainsKey(MetaDataTableEventValidatorAgent.NotRead)) continue;
						if (stored.Rows.Count == 0 || !Equals(stored.Rows[0][column], Convert(row[column.ColumnName, DataRowVersion.Original], column.DataType)))
						{
							throw new RowColumnException(row, column.ColumnName, "The record was changed by someone else since it was read.", DataRowAction.Change);
						}
					}
				}
			}
		}

		private static object Convert(object value, Type type)
		{
			return value == DBNull.Value ? value : System.Convert.ChangeType(value, type);
		}
	}

	/// <summary>
	/// Gives the table the source table's columns and lengths, and refuses a row whose key or
	/// additional required fields are left empty.
	/// </summary>
	public class MetaDataTableEventValidatorAgent : MetaDataTableValidatorAgent
	{
		/// <summary>Marks a column added from the metadata, which the read did not fill.</summary>
		internal const string NotRead = "NotRead";

		public List<string> AdditionalRequiredFields { get; } = new List<string>();

		protected override void OnActivate()
		{
			DataTable table = CommandAgent.FindTable(workingSet, DataSetName, DataTableName);
			DataTable metadata = DataCommand.Metadata(SourceTableName);
			foreach (DataColumn column in metadata.Columns)
			{
				if (!table.Columns.Contains(column.ColumnName))
				{
					// Added with its default, so the rows already read take the schema's default.
					DataColumn added = new DataColumn(column.ColumnName, column.DataType) { DefaultValue = column.DefaultValue };
					added.ExtendedProperties[NotRead] = true;
					table.Columns.Add(added);
				}
				table.Columns[column.ColumnName].MaxLength = column.MaxLength;
				if (column.DefaultValue != DBNull.Value) table.Columns[column.ColumnName].DefaultValue = column.DefaultValue;
			}
			List<string> required = new List<string>(AdditionalRequiredFields);
			foreach (DataColumn key in metadata.PrimaryKey) required.Add(key.ColumnName);
			table.RowChanging += (sender, e) =>
			{
				if (e.Action != DataRowAction.Add && e.Action != DataRowAction.Change) return;
				foreach (string name in required)
				{
					if (e.Row[name] == DBNull.Value || e.Row[name].ToString().Length == 0)
					{
						throw new RowColumnException(e.Row, name, name + " may not be left empty.", e.Action);
					}
				}
			};
		}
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
