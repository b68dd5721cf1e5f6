// Stand-in for the data bridge behind the data agents: command groups (*.commands.xml beside the
// assemblies) run on a SQLite file of the data folder, with @name parameters and values typed by
// the columns' declared types. A group's schema command gives the metadata of its tables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.Data.Sqlite;
using Sage.AOF;
using Sage.Data.CRE;
using Sage.Data.CRE.Interfaces;
using Xio;

namespace Sage.Data.AOF
{
	public class DataCommand
	{
		private static Dictionary<string, XmlElement> _groups;

		public string Group, Name, Sql, Table, File, Schema;
		public string[] Key;

		private static string Folder { get { return Sage.Configuration.Paths.AssemblyFolder; } }

		private static Dictionary<string, XmlElement> Groups
		{
			get
			{
				if (_groups == null)
				{
					Dictionary<string, XmlElement> groups = new Dictionary<string, XmlElement>();
					foreach (string file in Directory.GetFiles(Folder, "*.commands.xml"))
					{
						XmlDocument doc = new XmlDocument();
						doc.Load(file);
						groups[doc.DocumentElement.GetAttribute("Name")] = doc.DocumentElement;
					}
					_groups = groups;
				}
				return _groups;
			}
		}

		public static DataCommand Get(string group, string name)
		{
			XmlElement root;
			XmlElement command = Groups.TryGetValue(group, out root) ? (XmlElement)root.SelectSingleNode("Command[@Name='" + name + "']") : null;
			if (command == null)
			{
				throw new InvalidOperationException("The command group " + group + " has no command " + name + ".");
			}
			DataCommand result = new DataCommand();
			result.Group = group;
			result.Name = name;
			result.Sql = command.InnerText.Trim();
			result.Table = command.GetAttribute("Table");
			result.Key = command.GetAttribute("Key").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			result.File = root.GetAttribute("File");
			result.Schema = root.GetAttribute("Schema");
			return result;
		}

		/// <summary>The group's file in the data folder, or null when it is not there.</summary>
		public string FilePath { get { return XioFileLibrary.FindIgnoringCase(Path.Combine(SystemData.DataFolder, File)); } }

		/// <summary>
		/// Opens the group's file; with no file, an empty database made from the group's schema
		/// (so reads find no rows), unless the command must write to the file.
		/// </summary>
		public SqliteConnection Open(bool write)
		{
			string path = FilePath;
			if (path == null && Name == Schema)
			{
				path = Path.Combine(SystemData.DataFolder, File);
			}
			else if (path == null && write)
			{
				throw new InvalidOperationException("There is no " + File + " file in " + SystemData.DataFolder + ".");
			}
			if (path == null)
			{
				return SchemaDatabase(Group);
			}
			SqliteConnection connection = new SqliteConnection("Data Source=" + path);
			connection.Open();
			return connection;
		}

		/// <summary>An empty database in memory made from the group's schema.</summary>
		private static SqliteConnection SchemaDatabase(string group)
		{
			SqliteConnection connection = new SqliteConnection("Data Source=:memory:");
			connection.Open();
			string schema = Groups[group].GetAttribute("Schema");
			if (schema.Length > 0)
			{
				Execute(connection, Get(group, schema).Sql, null);
			}
			return connection;
		}

		public static SqliteCommand Prepare(SqliteConnection connection, string sql, WorkingSet ws)
		{
			SqliteCommand command = connection.CreateCommand();
			command.CommandText = sql;
			foreach (Match match in Regex.Matches(sql, @"@\w+"))
			{
				if (!command.Parameters.Contains(match.Value))
				{
					object value = ws != null && ws.Contains(match.Value) ? ws.GetValue(match.Value) : null;
					command.Parameters.AddWithValue(match.Value, ToDb(value));
				}
			}
			return command;
		}

		public static int Execute(SqliteConnection connection, string sql, WorkingSet ws)
		{
			return Prepare(connection, sql, ws).ExecuteNonQuery();
		}

		public static object ToDb(object value)
		{
			if (value == null) return DBNull.Value;
			if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd");
			if (value is bool) return (bool)value ? 1 : 0;
			return value;
		}

		/// <summary>The .NET type of a declared column type.</summary>
		public static Type TypeOf(string declared)
		{
			declared = (declared ?? "").ToUpperInvariant();
			if (declared.Contains("BOOL")) return typeof(bool);
			if (declared.Contains("DATE")) return typeof(DateTime);
			if (declared.Contains("SMALLINT")) return typeof(short);
			if (declared.Contains("INT")) return typeof(int);
			if (declared.Contains("REAL") || declared.Contains("DOUB") || declared.Contains("NUM") || declared.Contains("DEC")) return typeof(decimal);
			return typeof(string);
		}

		/// <summary>Reads the rows into a table whose columns carry the declared types and lengths.</summary>
		public static DataTable Read(SqliteCommand command, string tableName)
		{
			DataTable table = new DataTable(tableName);
			using (SqliteDataReader reader = command.ExecuteReader())
			{
				for (int i = 0; i < reader.FieldCount; i++)
				{
					string declared = reader.GetDataTypeName(i);
					DataColumn column = table.Columns.Add(reader.GetName(i), TypeOf(declared));
					Match length = Regex.Match(declared, @"\((\d+)\)");
					if (length.Success) column.MaxLength = int.Parse(length.Groups[1].Value);
				}
				while (reader.Read())
				{
					DataRow row = table.NewRow();
					for (int i = 0; i < reader.FieldCount; i++)
					{
						if (!reader.IsDBNull(i))
						{
							row[i] = table.Columns[i].DataType == typeof(DateTime) ? DateTime.Parse(reader.GetString(i)) : Convert.ChangeType(reader.GetValue(i), table.Columns[i].DataType);
						}
					}
					table.Rows.Add(row);
				}
			}
			table.AcceptChanges();
			return table;
		}

		/// <summary>Runs the command as a query; a "call tspath://" command runs its stored procedure.</summary>
		public DataTable Query(WorkingSet ws, string tableName)
		{
			using (SqliteConnection connection = Open(false))
			{
				Match call = Regex.Match(Sql, @"^call tspath://shared/([^;]+)\.dll;([^;]+);(\S+)");
				if (!call.Success)
				{
					return Read(Prepare(connection, Sql, ws), tableName);
				}
				Type type = Assembly.LoadFrom(Path.Combine(Folder, call.Groups[1].Value + ".dll")).GetType(call.Groups[2].Value, true);
				object[] arguments = { new DataBridge(connection), 0 };
				DataSet result = (DataSet)type.GetMethod(call.Groups[3].Value).Invoke(null, arguments);
				DataTable table = result.Tables[0];
				result.Tables.Remove(table);
				table.TableName = tableName;
				return table;
			}
		}

		/// <summary>An empty table of the columns, keys and defaults of a table of a group's schema.</summary>
		public static DataTable Metadata(string table)
		{
			foreach (XmlElement group in Groups.Values)
			{
				string schema = group.GetAttribute("Schema");
				if (schema.Length > 0 && Regex.IsMatch(Get(group.GetAttribute("Name"), schema).Sql, @"CREATE TABLE " + table + @"\b"))
				{
					return Metadata(group.GetAttribute("Name"), table);
				}
			}
			throw new ArgumentException("No schema holds the table " + table + ".");
		}

		public static DataTable Metadata(string group, string table)
		{
			using (SqliteConnection connection = SchemaDatabase(group))
			{
				DataTable result = Read(Prepare(connection, "SELECT * FROM " + table + " WHERE 0", null), table);
				List<DataColumn> key = new List<DataColumn>();
				foreach (DataRow info in Read(Prepare(connection, "PRAGMA table_info(" + table + ")", null), "info").Rows)
				{
					DataColumn column = result.Columns[(string)info["name"]];
					if (Convert.ToInt32(info["pk"]) > 0) key.Add(column);
					if (info["dflt_value"] != DBNull.Value) column.DefaultValue = Convert.ChangeType(info["dflt_value"], column.DataType);
				}
				result.PrimaryKey = key.ToArray();
				result.ExtendedProperties["Group"] = group;
				result.ExtendedProperties["Schema"] = Groups[group].GetAttribute("Schema");
				return result;
			}
		}

	}

	/// <summary>Scans the data folder's file for a stored procedure.</summary>
	internal class DataBridge : IDataBridge
	{
		private readonly SqliteConnection _connection;

		public DataBridge(SqliteConnection connection) { _connection = connection; }

		public DataTable ExecuteScan(string tables, string whereClause, Hashtable whereClausePairs, Hashtable sortClausePairs,
			StringCollection selectColumns, Hashtable aliasMap, LockAction lockAction, string lockTable)
		{
			List<string> columns = new List<string>();
			foreach (string column in selectColumns)
			{
				columns.Add(aliasMap.ContainsKey(column) ? column + " AS " + aliasMap[column] : column);
			}
			WorkingSet parameters = new WorkingSet();
			string where = string.IsNullOrWhiteSpace(whereClause) ? "1" : whereClause;
			foreach (DictionaryEntry pair in whereClausePairs)
			{
				string name = "@p" + parameters.Keys.Count;
				where += " AND " + pair.Key + " = " + name;
				parameters.SetValue(name, pair.Value);
			}
			List<string> sort = new List<string>();
			foreach (DictionaryEntry pair in sortClausePairs)
			{
				sort.Add(pair.Key + " " + pair.Value);
			}
			string sql = "SELECT " + string.Join(", ", columns) + " FROM " + tables + " WHERE " + where + (sort.Count > 0 ? " ORDER BY " + string.Join(", ", sort) : "");
			return DataCommand.Read(DataCommand.Prepare(_connection, sql, parameters), tables);
		}
	}
}
