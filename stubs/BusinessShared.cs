// Stand-in for the shared business agents (Sage.Business.Shared, Sage.Business.CRE.SetupCentral):
// the config file store, row management, unique id validation and header account prefill.
using System;
using System.Collections;
using System.Collections.Generic;
using Sage.AOF;

namespace Sage.Business.Shared
{
	public enum CustomFileConfigType { Standard, Alternative }

	public abstract class CustomFileConfigAgent : Agent
	{
		public string DataSetName { get; set; }
		public string DataTableName { get; set; }
		public string FileAbbreviation { get; set; }
		public string UpdateID { get; set; }
		public string DomainServiceDataSetName { get; set; }
		public string DomainServiceDataTableName { get; set; }
		public CustomFileConfigType ConfigType { get; set; }

		protected override void OnActivate()
		{
			throw new NotSupportedException("The config file store is not here yet.");
		}
	}

	public class CustomFileConfigLoaderAgent : CustomFileConfigAgent
	{
		public string SourceTableName { get; set; }
		public List<string> Columns { get; } = new List<string>();
	}

	public class CustomFileConfigUpdaterAgent : CustomFileConfigAgent
	{
		public string DomainServiceName { get; set; }
		public string GetCommand { get; set; }
		public string UpdateCommand { get; set; }
	}

	public class RowManagementAgent : Agent
	{
		public enum RowDeletionManagement { None, AdjustRowStateToDetached }

		public string DataSet { get; set; }
		public string TableName { get; set; }
		public string SourceTableName { get; set; }
		public RowDeletionManagement ManageRowDeletion { get; set; }

		protected override void OnActivate()
		{
			throw new NotSupportedException("Row management is not here yet.");
		}
	}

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
			throw new NotSupportedException("Unique id validation is not here yet.");
		}
	}
}

namespace Sage.Business.CRE.SetupCentral
{
	public class PrefillHeaderBaseAccountsAgent : Agent
	{
		public Hashtable DataMapper { get; set; }
		public string DataSetName { get; set; }
		public string DataTableName { get; set; }
		public string DataViewName { get; set; }
		public string GLFullAccountsDataTableName { get; set; }

		protected override void OnActivate()
		{
			throw new NotSupportedException("Header account prefill is not here yet.");
		}
	}
}
