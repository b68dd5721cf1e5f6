// Stand-in for the business framework's entity services, rules agents and list providers
// (Sage.Business.AOF). Written from its callers in this program.
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Xml;
using System.Reflection;
using Sage.AOF;
using Sage.Data.AOF;
using Sage.Data.CRE;

namespace Sage.Business.AOF
{
	public interface IEntityService
	{
		DataSet GetEntity(string entityName, string operationSet);
		DataSet GetEntity(string entityName, string operationSet, Hashtable parameters);
		object GetScalarInfo(string entityName, string operationSet);
	}

	public interface IEntityBuilder
	{
		DataSet BuildEntityData(IEntityService entityService, string entityName, string operationSet, Hashtable parameters, WorkingSet sessionState, bool readOnly, bool useLocks);
	}

	public interface IEntityUpdater
	{
		void UpdateEntity(IEntityService entityService, DataSet entity, Hashtable parameters);
	}

	public static class EntityServiceFactory
	{
		public static IEntityService Create(ICRESession session) { return new DefinedEntityService(); }
	}

	/// <summary>Reads entities through the definitions (*.entities.xml) beside the assemblies.</summary>
	internal class DefinedEntityService : IEntityService
	{
		private static XmlDocument _definitions;

		private static XmlElement Entity(string entityName)
		{
			if (_definitions == null)
			{
				XmlDocument definitions = new XmlDocument();
				definitions.AppendChild(definitions.CreateElement("Entities"));
				string folder = Sage.Configuration.Paths.AssemblyFolder;
				foreach (string file in Directory.GetFiles(folder, "*.entities.xml"))
				{
					XmlDocument doc = new XmlDocument();
					doc.Load(file);
					foreach (XmlNode entity in doc.DocumentElement.SelectNodes("Entity"))
					{
						definitions.DocumentElement.AppendChild(definitions.ImportNode(entity, true));
					}
				}
				_definitions = definitions;
			}
			XmlElement found = (XmlElement)_definitions.SelectSingleNode("//Entity[@Name='" + entityName + "']");
			if (found == null)
			{
				throw new ArgumentException("No entity is defined as " + entityName + ".");
			}
			return found;
		}

		public DataSet GetEntity(string entityName, string operationSet) { return GetEntity(entityName, operationSet, new Hashtable()); }

		public DataSet GetEntity(string entityName, string operationSet, Hashtable parameters)
		{
			XmlElement entity = Entity(entityName);
			if (entity.HasAttribute("Builder"))
			{
				IEntityBuilder builder = (IEntityBuilder)Activator.CreateInstance(Type.GetType(entity.GetAttribute("Builder"), true));
				return builder.BuildEntityData(this, entityName, operationSet, parameters, null, false, false);
			}
			XmlElement operation = (XmlElement)entity.SelectSingleNode("OperationSet[@Name='" + operationSet + "']");
			if (operation == null)
			{
				throw new ArgumentException("The entity " + entityName + " has no operation set " + operationSet + ".");
			}
			string[] command = operation.GetAttribute("Command").Split(':');
			WorkingSet inputs = new WorkingSet();
			foreach (DictionaryEntry parameter in parameters)
			{
				inputs.SetValue((string)parameter.Key, parameter.Value);
			}
			DataSet result = new DataSet(entityName);
			result.Tables.Add(DataCommand.Get(command[0], command[1]).Query(inputs, entityName));
			return result;
		}

		public object GetScalarInfo(string entityName, string operationSet)
		{
			DataTable table = GetEntity(entityName, operationSet).Tables[0];
			return table.Rows.Count > 0 ? table.Rows[0][0] : null;
		}
	}

	/// <summary>Calls "Service:Command" with inputs and returns the named values it leaves.</summary>
	public class EntityService
	{
		public EntityService(IConnectionInfo connectionInfo)
		{
			if (connectionInfo != null)
			{
				CurrentConnectionInfo.SetAccountingInfo(connectionInfo);
			}
		}

		public Hashtable ExecuteAndReturn(string serviceCommand, Hashtable inputs, string[] returnNames)
		{
			string[] parts = serviceCommand.Split(':');
			WorkingSet ws = new WorkingSet();
			foreach (DictionaryEntry entry in inputs)
			{
				ws.SetValue((string)entry.Key, entry.Value);
			}
			ServiceRegistry.Run(parts[0], parts[1], ws);
			Hashtable returned = new Hashtable();
			foreach (string name in returnNames)
			{
				if (ws.Contains(name))
				{
					returned[name] = ws.GetValue(name);
				}
			}
			return returned;
		}
	}

	/// <summary>An agent that applies rules to one table of the working set.</summary>
	public abstract class EntityRulesAgent : Agent
	{
		protected DataTable dataTable;

		public string DataSetName { get; set; }
		public string DataTableName { get; set; }

		/// <summary>Finds the rules' table: in the named data set, else by its own name.</summary>
		protected void SetParameters(object rules)
		{
			dataTable = CommandAgent.FindTable(workingSet, DataSetName, DataTableName);
		}
	}

	public interface IListProvider
	{
		string ValueMember { get; }
		string DisplayMember { get; }
		SortableDataView DataView { get; }
		void SetFilter(string filterName, object value);
	}

	public interface IListProviderFactory
	{
		IListProvider Create(IListProviderFactoryParams param);
	}

	public interface IListProviderFactoryParams
	{
		string ViewName { get; }
	}

	public interface IListProviderFactoryLegacyParams : IListProviderFactoryParams
	{
		int SectionNumber { get; }
	}

	/// <summary>The lookup host's request for a list.</summary>
	public class ListProviderFactoryParams : IListProviderFactoryParams
	{
		public string ViewName { get; set; }
	}

	/// <summary>The lookup host's request for a list of a legacy field section.</summary>
	public class ListProviderFactoryLegacyParams : ListProviderFactoryParams, IListProviderFactoryLegacyParams
	{
		public int SectionNumber { get; set; }
	}

	/// <summary>A view of a list's rows whose filter the provider sets on its underlying view.</summary>
	public class SortableDataView
	{
		public SortableDataView(DataView view) { UnderlyingDataView = view; }

		public DataView UnderlyingDataView { get; private set; }
	}

	/// <summary>Binds a private property of a list provider to a filter name of the lookup host.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class FilterPropertyAttribute : Attribute
	{
		public FilterPropertyAttribute(string name) { Name = name; }
		public string Name { get; private set; }
	}

	/// <summary>A list read through an entity's operation set.</summary>
	public abstract class ListProvider : IListProvider
	{
		private DataTable _table;
		private SortableDataView _view;

		public abstract string ValueMember { get; }
		public abstract string DisplayMember { get; }
		public abstract string DisplayMemberVerbose { get; }
		public abstract string MetaDataTableName { get; }
		protected abstract string EntityName { get; }
		protected abstract string OperationSet { get; }
		protected abstract string VisibleColumns { get; }

		public string[] VisibleColumnNames
		{
			get { return Array.ConvertAll(VisibleColumns.Split(','), c => c.Trim()); }
		}

		public virtual DataTable UnfilteredDataTable
		{
			get
			{
				if (_table == null)
				{
					_table = EntityServiceFactory.Create(CRESessionFactory.GetCRESession()).GetEntity(EntityName, OperationSet).Tables[0];
				}
				return _table;
			}
		}

		public SortableDataView DataView
		{
			get
			{
				if (_view == null)
				{
					_view = new SortableDataView(new DataView(UnfilteredDataTable));
				}
				return _view;
			}
		}

		/// <summary>Sets the property bound to the filter name, as the lookup host does.</summary>
		public void SetFilter(string filterName, object value)
		{
			for (Type type = GetType(); type != null; type = type.BaseType)
			{
				foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					FilterPropertyAttribute filter = (FilterPropertyAttribute)Attribute.GetCustomAttribute(property, typeof(FilterPropertyAttribute));
					if (filter != null && filter.Name == filterName)
					{
						property.SetValue(this, Convert.ChangeType(value, property.PropertyType), null);
						return;
					}
				}
			}
			throw new ArgumentException("The list has no filter named '" + filterName + "'.");
		}
	}
}
