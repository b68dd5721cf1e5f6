// The example host: plays the part of the hosts this program's libraries are loaded by.
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Reflection;
using Sage.AOF;
using Sage.Business.AOF;
using Sage.Business.CRE.GeneralLedger;
using Sage.CRE.Business.GL.Desktop;
using Sage.CRE300.GLSetup.Setup;
using Sage.Data.CRE;
using Sage.Diagnostics;
using Sage.LS1.Messaging.Interfaces;
using Sage.Messaging;
using Sage.UI.AppShell;
using Xio;

static class Program
{
	/// <summary>
	/// Takes a verb, a data folder and then the verb's own arguments. Returns 2 for fewer than
	/// three arguments or an unknown verb, 1 when the verb throws, and 0 otherwise.
	/// </summary>
	static int Main(string[] args)
	{
		if (args.Length < 3)
		{
			Console.WriteLine("usage: GLHost run <folder> <Service:Command> [@name=value ...]");
			Console.WriteLine("       GLHost list <folder> <sectionNumber> [viewName] [Filter=value ...]");
			Console.WriteLine("       GLHost policy <folder> <policyXml>");
			Console.WriteLine("       GLHost task <folder> <taskId>");
			return 2;
		}
		string folder = Path.GetFullPath(args[1]);
		// The folder becomes the accounting connection, with user host and an empty password,
		// before any verb runs. Every verb's data access then goes to this folder.
		CurrentConnectionInfo.SetAccountingInfo(new AccountingConnectionInfo(folder, "host", ""));
		// Validation and warning messages are printed instead of shown. Each handler casts the
		// message to Exception, and its null result is what a warning's sender gets back.
		MessageBoard.Process.Subscribe("Validator", (descriptor, message) => { Console.WriteLine("validation: " + ((Exception)message).Message); return null; });
		MessageBoard.Process.Subscribe("Warning", (descriptor, message) => { Console.WriteLine("warning: " + ((Exception)message).Message); return null; });
		try
		{
			switch (args[0])
			{
				case "run": Run(args); break;
				case "list": List(args); break;
				case "policy": Policy(folder, args[2]); break;
				// short.Parse throws on a non-numeric or out-of-range id, and the catch below
				// prints that error and returns 1.
				case "task": Task(folder, short.Parse(args[2])); break;
				default: Console.WriteLine("unknown verb " + args[0]); return 2;
			}
			return 0;
		}
		catch (Exception e)
		{
			// Errors thrown inside the reflective StartTask call arrive wrapped in
			// TargetInvocationException. Unwrapping them prints the inner message instead of the
			// wrapper's.
			while (e is TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}
			Console.WriteLine("error: " + e.Message);
			return 1;
		}
	}

	/// <summary>
	/// Each argument after Service:Command is split at its first '=', so a value may itself contain
	/// '='. An argument without '=' makes IndexOf return -1, and Substring then throws.
	/// </summary>
	static void Run(string[] args)
	{
		TaskSession session = new TaskSession();
		for (int i = 3; i < args.Length; i++)
		{
			int eq = args[i].IndexOf('=');
			session.SetValue(args[i].Substring(0, eq), args[i].Substring(eq + 1));
		}
		string[] call = args[2].Split(':');
		ServiceRegistry.Run(call[0], call[1], session);
		// Every session key, inputs included, is printed in sorted order. A data set prints table
		// by table as key.table, a data table prints its rows, and any other value prints as key =
		// value.
		ArrayList keys = new ArrayList(session.Keys);
		keys.Sort();
		foreach (string key in keys)
		{
			object value = session.GetValue(key);
			if (value is DataSet)
			{
				foreach (DataTable table in ((DataSet)value).Tables)
				{
					Print(key + "." + table.TableName, table.DefaultView);
				}
			}
			else if (value is DataTable)
			{
				Print(key, ((DataTable)value).DefaultView);
			}
			else
			{
				Console.WriteLine(key + " = " + value);
			}
		}
	}

	/// <summary>
	/// With no column names given, every column of the view's table is printed in table order.
	/// Read-only columns are marked in the header, and Convert.ToString turns DBNull cells into
	/// empty text.
	/// </summary>
	static void Print(string name, DataView view, params string[] columns)
	{
		if (columns.Length == 0)
		{
			columns = new string[view.Table.Columns.Count];
			for (int c = 0; c < columns.Length; c++)
			{
				columns[c] = view.Table.Columns[c].ColumnName;
			}
		}
		Console.WriteLine(name + ": " + view.Count + " rows");
		Console.WriteLine(string.Join("\t", Array.ConvertAll(columns, c => c + (view.Table.Columns[c].ReadOnly ? " (read-only)" : ""))));
		foreach (DataRowView row in view)
		{
			string[] cells = new string[columns.Length];
			for (int c = 0; c < columns.Length; c++)
			{
				cells[c] = Convert.ToString(row[columns[c]]);
			}
			Console.WriteLine(string.Join("\t", cells));
		}
	}

	static void List(string[] args)
	{
		ListProviderFactoryLegacyParams param = new ListProviderFactoryLegacyParams();
		param.SectionNumber = int.Parse(args[2]);
		int first = 3;
		// A fourth argument without '=' is the view name, and the filters start after it. For
		// example, "list data 12 MyView Level=2" sets view MyView and filter Level.
		if (args.Length > 3 && args[3].IndexOf('=') < 0)
		{
			param.ViewName = args[3];
			first = 4;
		}
		// The cast needs the factory's result to be a ListProvider for SetFilter and
		// VisibleColumnNames. A null result passes the cast and is caught just below.
		ListProvider provider = (ListProvider)new GLAccountListProviderFactory().Create(param);
		if (provider == null)
		{
			Console.WriteLine("no provider");
			return;
		}
		for (int i = first; i < args.Length; i++)
		{
			int eq = args[i].IndexOf('=');
			provider.SetFilter(args[i].Substring(0, eq), args[i].Substring(eq + 1));
		}
		// Only the provider's visible columns are printed, read from the plain DataView beneath
		// its sortable view.
		Print(provider.MetaDataTableName, provider.DataView.UnderlyingDataView, provider.VisibleColumnNames);
	}

	/// <summary>
	/// Both policies read the same XML using the shell's folder and credentials, and the task
	/// policy is then applied. They are printed before and after a DATA_FOLDER_CHANGED message, so
	/// any reaction to the folder change shows in the second print.
	/// </summary>
	static void Policy(string folder, string xml)
	{
		AppShell shell = new AppShell();
		shell.Data["DataFolder"] = folder;
		shell.Data["UserID"] = "host";
		shell.Data["Password"] = "";
		GLControlFilePolicy taskPolicy = new GLControlFilePolicy();
		GLControlFileFolderPolicy folderPolicy = new GLControlFileFolderPolicy();
		taskPolicy.DoInitializeFromXml(shell, xml);
		folderPolicy.DoInitializeFromXml(shell, xml);
		taskPolicy.ApplyTaskPolicy();
		PrintPolicy(taskPolicy, folderPolicy);
		LocalMessageDispatcher.Dispatcher.SendMessage("DATA_FOLDER_CHANGED", null);
		Console.WriteLine("after DATA_FOLDER_CHANGED:");
		PrintPolicy(taskPolicy, folderPolicy);
	}

	static void PrintPolicy(GLControlFilePolicy taskPolicy, GLControlFileFolderPolicy folderPolicy)
	{
		Console.WriteLine("task policy = " + taskPolicy.Result + " " + taskPolicy.GetPolicyDescription(true));
		Console.WriteLine("folder policy = " + folderPolicy.ValueForFolder + " " + folderPolicy.GetPolicyDescription(true));
		foreach (string entry in EventLogger.Entries)
		{
			Console.WriteLine("event log: " + entry);
		}
		// Clearing the log after printing keeps the second print to entries logged after the
		// first.
		EventLogger.Entries.Clear();
	}

	static void Task(string folder, short taskId)
	{
		// StartTask works in the current directory, so the folder is made current first, and it
		// stays current after the call.
		Directory.SetCurrentDirectory(folder);
		Type type = Type.GetType("GLSetupTaskManager, GLSetupTask", true);
		// The type is internal, so it is found by assembly-qualified name, with GetType throwing
		// if it is missing, and created through its non-public constructor.
		object task = Activator.CreateInstance(type, true);
		object result = type.GetMethod("StartTask").Invoke(task, new object[] { taskId });
		foreach (string report in GLSetupLauncher.Reports)
		{
			Console.WriteLine("screen: " + report);
		}
		// The count of files still open shows whether the task closed the files it opened.
		Console.WriteLine("result = " + result + ", open files = " + XioFileLibrary.OpenHandles.Length);
	}
}
