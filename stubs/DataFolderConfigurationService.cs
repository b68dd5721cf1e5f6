// Stand-in for the data folder configuration service and the folder's system data: system.db,
// a SQLite file in the data folder (made for a sample folder by SampleDataFolder.sql), holds the
// company, field code sections, custom descriptions, installed applications and interfaces.
using System;
using System.Collections;
using System.Data;
using System.IO;
using Microsoft.Data.Sqlite;
using Sage.AOF;
using Sage.Data.CRE;
using Xio;

namespace Sage.Data.CRE
{
	public static class SystemData
	{
		public static string DataFolder { get { return CurrentConnectionInfo.GetAccountingInfo().Database; } }

		/// <summary>Runs a query on the folder's system data with @name parameters.</summary>
		public static DataTable Query(string sql, params object[] nameValuePairs)
		{
			using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(DataFolder, "system.db") + ";Mode=ReadOnly"))
			{
				connection.Open();
				SqliteCommand command = connection.CreateCommand();
				command.CommandText = sql;
				for (int i = 0; i < nameValuePairs.Length; i += 2)
				{
					command.Parameters.AddWithValue((string)nameValuePairs[i], nameValuePairs[i + 1] ?? DBNull.Value);
				}
				DataTable table = new DataTable();
				using (SqliteDataReader reader = command.ExecuteReader())
				{
					table.Load(reader);
				}
				return table;
			}
		}
	}
}

namespace Sage.Business.CRE.DataFolderConfiguration
{
	/// <summary>The commands of DataFolderConfigurationService.</summary>
	public class DataFolderConfigurationAgentFactory : IAgentFactory
	{
		public IAgent GetAgent(string agentId)
		{
			switch (agentId)
			{
				case "FileExists": return new FileExistsAgent();
				case "ApplicationInstalled": return new CountAgent("ApplicationInstalled", "SELECT COUNT(*) FROM Applications WHERE Abbr = @abbr AND Installed <> 0", "@abbr");
				case "InterfaceActive": return new CountAgent("InterfaceActive", "SELECT COUNT(*) FROM Interfaces WHERE SourceApp = @sourceApp AND DestApp = @destApp AND Active <> 0", "@sourceApp", "@destApp");
				default: return null;
			}
		}

		/// <summary>Whether "@filename.@extension" is in the data folder, ignoring case.</summary>
		private class FileExistsAgent : Agent
		{
			protected override void OnActivate()
			{
				string name = workingSet.GetValue("@filename") + "." + workingSet.GetValue("@extension");
				workingSet.SetValue("FileExists", XioFileLibrary.FindIgnoringCase(Path.Combine(SystemData.DataFolder, name)) != null);
			}
		}

		/// <summary>1 when the system data holds a matching row, else 0.</summary>
		private class CountAgent : Agent
		{
			private readonly string _result;
			private readonly string _sql;
			private readonly string[] _inputs;

			public CountAgent(string result, string sql, params string[] inputs)
			{
				_result = result;
				_sql = sql;
				_inputs = inputs;
			}

			protected override void OnActivate()
			{
				ArrayList pairs = new ArrayList();
				foreach (string input in _inputs)
				{
					pairs.Add(input);
					pairs.Add(workingSet.GetValue(input));
				}
				DataTable table = SystemData.Query(_sql, pairs.ToArray());
				workingSet.SetValue(_result, Convert.ToInt32(table.Rows[0][0]) > 0 ? 1 : 0);
			}
		}
	}
}
