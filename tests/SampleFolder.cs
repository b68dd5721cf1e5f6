using System;
using System.Data;
using System.IO;
using Microsoft.Data.Sqlite;
using Sage.AOF;
using Sage.Data.CRE;

namespace GL.Tests
{
	/// <summary>A new sample data folder, made current for the run.</summary>
	static class SampleFolder
	{
		public static string Create()
		{
			string folder = Path.Combine(Path.GetTempPath(), "gl-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			Sql(folder, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleDataFolder.sql")));
			CurrentConnectionInfo.SetAccountingInfo(new AccountingConnectionInfo(folder, "test", ""));
			return folder;
		}

		/// <summary>Runs SQL on the folder's system data.</summary>
		public static void Sql(string folder, string sql) { Query(Path.Combine(folder, "system.db"), sql); }

		/// <summary>Runs SQL on the folder's GLM file.</summary>
		public static DataTable Glm(string folder, string sql) { return Query(Path.Combine(folder, "master.GLM"), sql); }

		private static DataTable Query(string file, string sql)
		{
			using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
			{
				connection.Open();
				SqliteCommand command = connection.CreateCommand();
				command.CommandText = sql;
				DataTable table = new DataTable();
				using (SqliteDataReader reader = command.ExecuteReader())
				{
					table.Load(reader);
				}
				return table;
			}
		}

		/// <summary>Runs a GL_Entity_Commands command on the session, a new one when none is given.</summary>
		public static TaskSession Run(string command, TaskSession session = null)
		{
			session = session ?? new TaskSession();
			ServiceRegistry.Run("GL_Entity_Commands", command, session);
			return session;
		}
	}
}
