// Stand-in for the shared business agents (Sage.Business.Shared, Sage.Business.CRE.SetupCentral):
// the config file store of the data folder, row management, unique id validation and the
// prefill of a header row's accounts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Sage.AOF;
using Sage.Data.AOF;
using Sage.Data.CRE;

namespace Sage.Business.Shared
{
	public enum CustomFileConfigType { Standard, Alternative }

	/// <summary>
	/// The config file "&lt;FileAbbreviation&gt;.cfg" of the data folder holds one table per
	/// UpdateID and config type.
	/// </summary>
	public abstract class CustomFileConfigAgent : Agent
	{
		public string DataSetName { get; set; }
		public string DataTableName { get; set; }
		public string FileAbbreviation { get; set; }
		public string UpdateID { get; set; }
		public string DomainServiceDataSetName { get; set; }
		public string DomainServiceDataTableName { get; set; }
		public CustomFileConfigType ConfigType { get; set; }

		protected string StoreFile { get { return Path.Combine(SystemData.DataFolder, FileAbbreviation + ".cfg"); } }

		protected string Entry { get { return UpdateID + "." + ConfigType; } }

		protected DataSet LoadStore()
		{
			DataSet store = new DataSet("Config");
			if (File.Exists(StoreFile))
			{
				store.ReadXml(StoreFile, XmlReadMode.ReadSchema);
			}
			return store;
		}
	}

	/// <summary>Loads the listed columns of the entry, typed from the GL schema, into the data set.</summary>
	public class CustomFileConfigLoaderAgent : CustomFileConfigAgent
	{
		public string SourceTableName { get; set; }
		public List<string> Columns { get; } = new List<string>();

		protected override void OnActivate()
		{
			DataTable metadata = DataCommand.Metadata(SourceTableName);
			DataTable table = new DataTable(DataTableName);
			foreach (string name in Columns)
			{
				table.Columns.Add(name, metadata.Columns[name].DataType).MaxLength = metadata.Columns[name].MaxLength;
			}
			DataSet store = LoadStore();
			if (store.Tables.Contains(Entry))
			{
				foreach (DataRow stored in store.Tables[Entry].Rows)
				{
					DataRow row = table.NewRow();
					foreach (string name in Columns)
					{
						if (stored.Table.Columns.Contains(name)) row[name] = stored[name];
					}
					table.Rows.Add(row);
				}
			}
			table.AcceptChanges();
			CommandAgent.PutTable(workingSet, DataSetName, table);
		}
	}

	/// <summary>Saves the table's rows as the entry of the config file.</summary>
	public class CustomFileConfigUpdaterAgent : CustomFileConfigAgent
	{
		public string DomainServiceName { get; set; }
		public string GetCommand { get; set; }
		public string UpdateCommand { get; set; }

		protected override void OnActivate()
		{
			DataTable table = CommandAgent.FindTable(workingSet, DataSetName, DataTableName);
			DataTable entry = table.Clone();
			entry.TableName = Entry;
			entry.ExtendedProperties.Clear();
			foreach (DataRow row in table.Rows)
			{
				if (row.RowState != DataRowState.Deleted) entry.ImportRow(row);
			}
			DataSet store = LoadStore();
			if (store.Tables.Contains(Entry))
			{
				store.Tables.Remove(Entry);
			}
			store.Tables.Add(entry);
			store.WriteXml(StoreFile, XmlWriteMode.WriteSchema);
			table.AcceptChanges();
		}
	}

	/// <summary>
	/// Keeps a table's deleted rows aside, so they drop out of the table while an update can still
	/// delete them; the table carries the agent under its instance name.
	/// </summary>
	public class RowManagementAgent : Agent
	{
		public enum RowDeletionManagement { None, AdjustRowStateToDetached }

		private readonly List<DataRow> _deleted = new List<DataRow>();

		public string DataSet { get; set; }
		public string TableName { get; set; }
		public string SourceTableName { get; set; }
		public RowDeletionManagement ManageRowDeletion { get; set; }

		protected override void OnActivate()
		{
			DataTable table = CommandAgent.FindTable(workingSet, DataSet, TableName);
			table.ExtendedProperties[InstanceName ?? GetType().Name] = this;
			if (ManageRowDeletion == RowDeletionManagement.AdjustRowStateToDetached)
			{
				table.RowDeleted += (sender, e) =>
				{
					if (e.Row.RowState != DataRowState.Deleted) return;
					DataTable kept = table.Clone();
					kept.ExtendedProperties.Clear();
					DataRow copy = kept.NewRow();
					foreach (DataColumn column in table.Columns) copy[column.ColumnName] = e.Row[column, DataRowVersion.Original];
					kept.Rows.Add(copy);
					kept.AcceptChanges();
					copy.Delete();
					_deleted.Add(copy);
					e.Row.AcceptChanges();
				};
			}
		}

		/// <summary>The rows deleted since the last update, as deleted rows.</summary>
		public List<DataRow> TakeDeletedRows()
		{
			List<DataRow> rows = new List<DataRow>(_deleted);
			_deleted.Clear();
			return rows;
		}
	}

	/// <summary>
	/// Refuses an id already in the table, and, unless told to look in memory only, one the
	/// data folder's file holds, counted by the given command.
	/// </summary>
	public class UniqueIDValidationAgent : Agent
	{
		public string DataSetName { get; set; }
		public string DataTableName { get; set; }
		public string SourceTableName { get; set; }
		public bool InMemoryTableValidationOnly { get; set; }
		public string Service { get; set; }
		public string Command { get; set; }
		public Hashtable ParameterMap { get; } = new Hashtable();
		public string ReturnParamName { get; set; }

		protected override void OnActivate()
		{
			DataTable table = CommandAgent.FindTable(workingSet, DataSetName, DataTableName);
			List<string> columns = new List<string>();
			foreach (string name in ParameterMap.Keys) columns.Add(name);
			if (columns.Count == 0)
			{
				foreach (DataColumn key in DataCommand.Metadata(SourceTableName).PrimaryKey) columns.Add(key.ColumnName);
			}
			table.ColumnChanging += (sender, e) =>
			{
				string proposed = Convert.ToString(e.ProposedValue);
				if (!columns.Contains(e.Column.ColumnName) || proposed.Length == 0 || proposed == Convert.ToString(e.Row[e.Column])) return;
				foreach (DataRow row in table.Rows)
				{
					if (row != e.Row && row.RowState != DataRowState.Deleted && Convert.ToString(row[e.Column]) == proposed) Refuse(e, proposed);
				}
				if (!InMemoryTableValidationOnly && !string.IsNullOrEmpty(Service))
				{
					WorkingSet count = new WorkingSet();
					count.SetValue((string)ParameterMap[e.Column.ColumnName], proposed);
					ServiceRegistry.Run(Service, Command, count);
					if (Convert.ToInt32(count.GetValue(ReturnParamName)) > 0) Refuse(e, proposed);
				}
			};
		}

		private static void Refuse(DataColumnChangeEventArgs e, string id)
		{
			throw new RowColumnException(e.Row, e.Column.ColumnName, "The id '" + id + "' is already in use.", DataRowAction.Change);
		}
	}
}

namespace Sage.Business.CRE.SetupCentral
{
	/// <summary>
	/// Fills the mapped columns of the header row from a view of named accounts (Name, Account),
	/// taking an account only when the GL accounts table holds it.
	/// </summary>
	public class PrefillHeaderBaseAccountsAgent : Agent
	{
		public Hashtable DataMapper { get; set; }
		public string DataSetName { get; set; }
		public string DataTableName { get; set; }
		public string DataViewName { get; set; }
		public string GLFullAccountsDataTableName { get; set; }

		protected override void OnActivate()
		{
			DataTable header = CommandAgent.FindTable(workingSet, DataSetName, DataTableName);
			if (header.Rows.Count == 0)
			{
				header.Rows.Add(header.NewRow());
			}
			DataTable accounts = (DataTable)workingSet.GetValue(GLFullAccountsDataTableName);
			foreach (DataRowView named in (DataView)workingSet.GetValue(DataViewName))
			{
				string column = (string)DataMapper[named["Name"].ToString()];
				string account = named["Account"].ToString();
				if (column == null) continue;
				foreach (DataRow row in accounts.Rows)
				{
					if (row["AACCT"].ToString() == account) header.Rows[0][column] = account;
				}
			}
		}
	}
}
