// Stand-in for the data layer (Sage.Data.CRE): the connection to the current data folder, the
// CRE session, and the stored procedure attributes and data bridge the data tier is written for.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;

namespace Sage.Data.CRE
{
	public interface IConnectionInfo
	{
		string Database { get; }
	}

	/// <summary>The data folder of the accounting data and the user working in it.</summary>
	public class AccountingConnectionInfo : IConnectionInfo
	{
		public AccountingConnectionInfo(string database, string userId, string encryptedPassword)
		{
			Database = database;
			UserId = userId;
			EncryptedPassword = encryptedPassword;
		}

		public string Database { get; private set; }
		public string UserId { get; private set; }
		public string EncryptedPassword { get; private set; }
	}

	/// <summary>The connection the host opened for this process.</summary>
	public static class CurrentConnectionInfo
	{
		private static IConnectionInfo _accounting;

		public static void SetAccountingInfo(IConnectionInfo info) { _accounting = info; }

		public static IConnectionInfo GetAccountingInfo()
		{
			if (_accounting == null)
			{
				throw new InvalidOperationException("No data folder is open.");
			}
			return _accounting;
		}
	}

	public interface ICRESession
	{
		IConnectionInfo ConnectionInfo { get; }
	}

	public static class CRESessionFactory
	{
		private class CRESession : ICRESession
		{
			public IConnectionInfo ConnectionInfo { get { return CurrentConnectionInfo.GetAccountingInfo(); } }
		}

		public static ICRESession GetCRESession() { return new CRESession(); }
	}

	public class DataAccessor
	{
		public DataAccessor(IConnectionInfo info) { ConnectionInfo = info; }

		public IConnectionInfo ConnectionInfo { get; private set; }
	}

	public enum LockAction { LockNone, LockRecord, LockTable }

	public class StoredProcedureException : Exception
	{
		public StoredProcedureException(string message) : base(message) { }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class StoredProcedureOriginalQueryAttribute : Attribute
	{
		public StoredProcedureOriginalQueryAttribute(string query) { Query = query; }
		public string Query { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class StoredProcedureCallAttribute : Attribute
	{
		public StoredProcedureCallAttribute(string call) { Call = call; }
		public string Call { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class StoredProcedureAliasInformationAttribute : Attribute
	{
		public StoredProcedureAliasInformationAttribute(string[] aliases, string[] columns, string[] tables, string[] lockTables)
		{
			Aliases = aliases;
			Columns = columns;
			Tables = tables;
			LockTables = lockTables;
		}
		public string[] Aliases { get; private set; }
		public string[] Columns { get; private set; }
		public string[] Tables { get; private set; }
		public string[] LockTables { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class StoredProcedureTableNameAttribute : Attribute
	{
		public StoredProcedureTableNameAttribute(string tableName) { TableName = tableName; }
		public string TableName { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class StoredProcedureColumnsAttribute : Attribute
	{
		public StoredProcedureColumnsAttribute(params string[] columns) { Columns = columns; }
		public string[] Columns { get; private set; }
	}
}

namespace Sage.Data.CRE.Interfaces
{
	using Sage.Data.CRE;

	/// <summary>The data bridge a stored procedure scans through.</summary>
	public interface IDataBridge
	{
		DataTable ExecuteScan(string tables, string whereClause, Hashtable whereClausePairs, Hashtable sortClausePairs,
			StringCollection selectColumns, Hashtable aliasMap, LockAction lockAction, string lockTable);
	}
}

namespace Sage.CRE.JobCost.Public
{
	/// <summary>Stand-in for the job cost module's public constants.</summary>
	public sealed class JCServiceConstants
	{
		private JCServiceConstants() { }
		public const string DataSetName = "JCData";
	}
}
