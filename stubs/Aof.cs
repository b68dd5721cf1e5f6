// Stand-in for the business framework's core (Sage.AOF): working sets, agents, composite agents
// and the service calls between agents. Written from its callers in this program.
using System;
using System.Collections;
using System.Collections.Generic;
using Sage.Messaging;

namespace Sage.AOF
{
	public enum WorkingSetScope { Local, Global }

	/// <summary>A keyed store shared by the agents of one call.</summary>
	public class WorkingSet
	{
		private readonly Hashtable _values = new Hashtable();

		public bool Contains(string key) { return _values.ContainsKey(key); }

		public object GetValue(string key)
		{
			if (!_values.ContainsKey(key))
			{
				throw new KeyNotFoundException("The working set holds no value named '" + key + "'.");
			}
			return _values[key];
		}

		public void SetValue(string key, object value) { _values[key] = value; }

		public ICollection Keys { get { return _values.Keys; } }

		/// <summary>Names of the values the running command returns to its caller.</summary>
		internal List<string> Outputs { get; } = new List<string>();

		public MessageBoard MessageBoard() { return MessageBoard(WorkingSetScope.Local); }

		/// <summary>Both scopes reach the one board of the process that the host subscribes to.</summary>
		public MessageBoard MessageBoard(WorkingSetScope scope) { return Sage.Messaging.MessageBoard.Process; }
	}

	public class WorkingSetV1 : WorkingSet { }

	/// <summary>The working set of a task (a screen); validations and warnings go to its host.</summary>
	public class TaskSession : WorkingSetV1
	{
		public void SendValidation(Exception exception)
		{
			MessageBoard().SendMessage(new MessageTypeDescriptor("Validator").Xml, exception);
		}

		/// <summary>Returns the host's answer, a MessageResponse document.</summary>
		public string SendWarning(Exception exception)
		{
			return MessageBoard().SendMessage(new MessageTypeDescriptor("Warning").Xml, exception);
		}
	}

	public interface IAgent
	{
		string InstanceName { get; set; }
		void Activate(WorkingSet workingSet);
	}

	public interface IAgentFactory
	{
		IAgent GetAgent(string agentId);
	}

	public abstract class Agent : IAgent
	{
		protected WorkingSet workingSet;
		private readonly Hashtable _activateValues = new Hashtable();

		public string InstanceName { get; set; }

		public void SetWorkingSetValueOnActivate(string key, object value) { _activateValues[key] = value; }

		public void Activate(WorkingSet workingSet)
		{
			this.workingSet = workingSet;
			foreach (DictionaryEntry entry in _activateValues)
			{
				workingSet.SetValue((string)entry.Key, entry.Value);
			}
			OnActivate();
		}

		protected virtual void OnActivate() { }
	}

	/// <summary>Activates its agents in order on the same working set.</summary>
	public class CompositeAgent : Agent
	{
		private readonly List<IAgent> _agents = new List<IAgent>();

		public void AddAgent(IAgent agent) { _agents.Add(agent); }

		protected override void OnActivate()
		{
			foreach (IAgent agent in _agents)
			{
				agent.Activate(workingSet);
			}
		}
	}

	/// <summary>One call of a service command: inputs by value or by name, values copied back.</summary>
	public class ServiceCall
	{
		public string Service { get; set; }
		public string Command { get; set; }
		public Hashtable InputParams { get; } = new Hashtable();
		public List<string> InputParamNames { get; } = new List<string>();
		public List<string> ReturnParams { get; } = new List<string>();
		/// <summary>The returned values also become outputs of the calling command.</summary>
		public bool ExportReturnParams { get; set; }

		internal bool IsSet { get { return !string.IsNullOrEmpty(Service); } }

		internal WorkingSet Call(WorkingSet caller)
		{
			WorkingSet called = new WorkingSet();
			foreach (DictionaryEntry entry in InputParams)
			{
				called.SetValue((string)entry.Key, entry.Value);
			}
			foreach (string name in InputParamNames)
			{
				if (caller.Contains(name))
				{
					called.SetValue(name, caller.GetValue(name));
				}
			}
			ServiceRegistry.Run(Service, Command, called);
			List<string> names = new List<string>(ReturnParams);
			names.AddRange(called.Outputs);
			foreach (string name in names)
			{
				if (called.Contains(name))
				{
					caller.SetValue(name, called.GetValue(name));
					if (ExportReturnParams)
					{
						caller.Outputs.Add(name);
					}
				}
			}
			return called;
		}
	}

	public class ServiceCallerAgent : Agent
	{
		private readonly ServiceCall _call = new ServiceCall();

		public string Service { get { return _call.Service; } set { _call.Service = value; } }
		public string Command { get { return _call.Command; } set { _call.Command = value; } }
		public List<string> InputParamNames { get { return _call.InputParamNames; } }
		public List<string> ReturnParams { get { return _call.ReturnParams; } }

		protected override void OnActivate() { _call.Call(workingSet); }
	}

	/// <summary>
	/// Calls a command, compares one returned value as text, ignoring case, with the success value,
	/// then makes the OnSuccess or the OnFailure call where one is set.
	/// </summary>
	public class ConditionalServiceCallerAgent : Agent
	{
		private readonly ServiceCall _condition = new ServiceCall();

		public string Service { get { return _condition.Service; } set { _condition.Service = value; } }
		public string Command { get { return _condition.Command; } set { _condition.Command = value; } }
		public Hashtable InputParams { get { return _condition.InputParams; } }
		public string ConditionalReturnParamName { get; set; }
		public string ConditionSuccessValue { get; set; }
		public ServiceCall OnSuccess { get; } = new ServiceCall();
		public ServiceCall OnFailure { get; } = new ServiceCall();

		protected override void OnActivate()
		{
			WorkingSet result = _condition.Call(workingSet);
			object value = result.Contains(ConditionalReturnParamName) ? result.GetValue(ConditionalReturnParamName) : null;
			bool success = string.Equals(Convert.ToString(value), ConditionSuccessValue, StringComparison.OrdinalIgnoreCase);
			ServiceCall next = success ? OnSuccess : OnFailure;
			if (next.IsSet)
			{
				next.Call(workingSet);
			}
		}
	}

	/// <summary>Marks working-set values as outputs of the command, returned to its caller.</summary>
	public class OutputParamsAgent : Agent
	{
		public List<string> OutputParams { get; } = new List<string>();

		protected override void OnActivate() { workingSet.Outputs.AddRange(OutputParams); }
	}
}
