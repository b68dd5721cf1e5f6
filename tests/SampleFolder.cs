using System;
using System.IO;
using Microsoft.Data.Sqlite;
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

		public static void Sql(string folder, string sql)
		{
			using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(folder, "system.db")))
			{
				connection.Open();
				SqliteCommand command = connection.CreateCommand();
				command.CommandText = sql;
				command.ExecuteNonQuery();
			}
		}
	}
}
