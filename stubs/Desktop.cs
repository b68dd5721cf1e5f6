// Stand-in for the desktop shell (Sage.UI.AppShell, Sage.LS1.Messaging.Interfaces,
// Sage.Diagnostics): policies built from their XML element and the shell's data, the message
// dispatchers that call a registered method by name, and the event log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace Sage.UI.AppShell
{
	/// <summary>The shell's data (DataFolder, UserID, Password, ...).</summary>
	public interface IAppShell
	{
		bool ContainsData(string key);
		string GetData(string key);
	}

	/// <summary>A shell holding its data in a table.</summary>
	public class AppShell : IAppShell
	{
		public readonly Dictionary<string, string> Data = new Dictionary<string, string>();

		public bool ContainsData(string key) { return Data.ContainsKey(key); }
		public string GetData(string key) { return Data[key]; }
	}

	public interface ITaskFolderPolicy
	{
		bool ValueForFolder { get; }
	}

	public abstract class PolicyAttributeBase
	{
		protected PolicyAttributeBase(string name, string value) { Name = name; Value = value; }

		public string Name { get; private set; }
		public string Value { get; set; }
		public abstract bool Required { get; }
	}

	public class RequiredPolicyAttribute : PolicyAttributeBase
	{
		public RequiredPolicyAttribute(string name) : base(name, null) { }
		public override bool Required { get { return true; } }
	}

	public class OptionalPolicyAttribute : PolicyAttributeBase
	{
		public OptionalPolicyAttribute(string name, string defaultValue) : base(name, defaultValue) { }
		public override bool Required { get { return false; } }
	}

	/// <summary>A task policy read from one XML element whose attributes are listed.</summary>
	public abstract class BasicPolicyWithInfo
	{
		private readonly string _elementName;
		private IAppShell _appShell;

		protected BasicPolicyWithInfo(string elementName) { _elementName = elementName; }

		public ArrayList AttributeList { get; } = new ArrayList();

		/// <summary>The value of the last evaluation.</summary>
		public bool Result { get; private set; }

		public virtual void DoInitializeFromXml(IAppShell appshell, string xmlInfo)
		{
			_appShell = appshell;
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xmlInfo);
			XmlElement element = doc.DocumentElement.Name == _elementName
				? doc.DocumentElement : (XmlElement)doc.DocumentElement.SelectSingleNode("//" + _elementName);
			if (element == null)
			{
				throw new ArgumentException("The policy has no " + _elementName + " element.");
			}
			foreach (PolicyAttributeBase attribute in AttributeList)
			{
				if (element.HasAttribute(attribute.Name))
				{
					attribute.Value = element.GetAttribute(attribute.Name);
				}
				else if (attribute.Required)
				{
					throw new ArgumentException("The policy needs the attribute " + attribute.Name + ".");
				}
			}
		}

		protected bool AppShellContainsData(string key) { return _appShell.ContainsData(key); }

		protected string AppShellData(string key) { return _appShell.GetData(key); }

		protected abstract bool PolicyValue();

		/// <summary>Evaluates the policy and records the result.</summary>
		public void ApplyTaskPolicy() { Result = PolicyValue(); }

		public abstract string GetPolicyDescription(bool turnOn);
	}
}

namespace Sage.LS1.Messaging.Interfaces
{
	/// <summary>Calls the methods registered for a message by name.</summary>
	public class MessageDispatcher
	{
		private readonly List<KeyValuePair<string, KeyValuePair<object, string>>> _targets = new List<KeyValuePair<string, KeyValuePair<object, string>>>();

		internal void Register(string message, object target, string methodName)
		{
			_targets.Add(new KeyValuePair<string, KeyValuePair<object, string>>(message, new KeyValuePair<object, string>(target, methodName)));
		}

		public void SendMessage(string message, object argument)
		{
			foreach (KeyValuePair<string, KeyValuePair<object, string>> target in _targets.ToArray())
			{
				if (target.Key == message)
				{
					object instance = target.Value.Key;
					MethodInfo method = instance.GetType().GetMethod(target.Value.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					method.Invoke(instance, new object[] { message, argument });
				}
			}
		}
	}

	public static class LocalMessageDispatcher
	{
		public static readonly MessageDispatcher Dispatcher = new MessageDispatcher();

		public static void RegisterMessageTargetDelegate(string message, object target, string methodName) { Dispatcher.Register(message, target, methodName); }
	}

	public static class GlobalMessageDispatcher
	{
		public static readonly MessageDispatcher Dispatcher = new MessageDispatcher();

		public static void RegisterMessageTargetDelegate(string message, object target, string methodName) { Dispatcher.Register(message, target, methodName); }
	}
}

namespace Sage.Diagnostics
{
	public enum MessageType { Information, Warning, Error }

	/// <summary>The event log, kept for the run to read.</summary>
	public static class EventLogger
	{
		public static readonly List<string> Entries = new List<string>();

		public static void WriteMessage(string source, string message, MessageType type)
		{
			Entries.Add(type + " [" + source + "] " + message);
		}
	}

	public static class ArgumentValidator
	{
		public static void ValidateNonNullReference(object value, string name, string source)
		{
			if (value == null)
			{
				throw new ArgumentNullException(name, source + ": " + name + " must be set.");
			}
		}
	}
}
