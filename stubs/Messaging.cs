// Stand-in for the messaging library (Sage.Messaging) and the configuration paths
// (Sage.Configuration): the process message board the host subscribes to, and the board built
// from a routing catalog, which checks the library licence a message type descriptor carries.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Xml;

namespace Sage.Messaging
{
	public interface IMessageBoard
	{
		string SendMessage(string messageTypeDescriptor, object message);
	}

	public delegate string MessageHandler(string messageTypeDescriptor, object message);

	/// <summary>The board of the process: delivers each message to the handlers subscribed to its id.</summary>
	public class MessageBoard : IMessageBoard
	{
		public static readonly MessageBoard Process = new MessageBoard();

		private readonly Dictionary<string, List<MessageHandler>> _handlers = new Dictionary<string, List<MessageHandler>>();

		public void Subscribe(string messageId, MessageHandler handler)
		{
			if (!_handlers.ContainsKey(messageId))
			{
				_handlers[messageId] = new List<MessageHandler>();
			}
			_handlers[messageId].Add(handler);
		}

		public void Unsubscribe(string messageId, MessageHandler handler)
		{
			if (_handlers.ContainsKey(messageId))
			{
				_handlers[messageId].Remove(handler);
			}
		}

		/// <summary>Returns the last handler's answer, or an empty response list when none answers.</summary>
		public string SendMessage(string messageTypeDescriptor, object message)
		{
			string answer = null;
			List<MessageHandler> handlers;
			if (_handlers.TryGetValue(MessageTypeDescriptor.IdOf(messageTypeDescriptor), out handlers))
			{
				foreach (MessageHandler handler in handlers.ToArray())
				{
					answer = handler(messageTypeDescriptor, message) ?? answer;
				}
			}
			return answer ?? "<MessageResponses/>";
		}
	}

	public class MessageTypeDescriptor
	{
		public MessageTypeDescriptor(string messageId)
		{
			Xml = "<MessageTypeDescriptor MessageId='" + SecurityElement.Escape(messageId) + "'/>";
		}

		public string Xml { get; set; }

		internal static XmlElement Parse(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			return doc.DocumentElement;
		}

		internal static string IdOf(string xml) { return Parse(xml).GetAttribute("MessageId"); }
	}

	/// <summary>The responses of a reply document, each a MessageResponse element.</summary>
	public class MessageResponseCollection : List<XmlElement>
	{
		public MessageResponseCollection(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			foreach (XmlElement response in doc.SelectNodes("//MessageResponse"))
			{
				Add(response);
			}
		}
	}

	public static class MessageBoardFactory
	{
		public static IMessageBoard CreateMessageBoardFromCatalogFile(string catalogFile)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(catalogFile.Replace('\\', Path.DirectorySeparatorChar));
			return new CatalogMessageBoard(doc);
		}
	}

	/// <summary>
	/// Routes messages by the ids of a routing catalog. A message whose descriptor carries a
	/// library licence is refused: no licence is granted here. The target libraries are not here,
	/// so a message that gets past that finds no target.
	/// </summary>
	internal class CatalogMessageBoard : IMessageBoard
	{
		private readonly XmlDocument _catalog;

		public CatalogMessageBoard(XmlDocument catalog) { _catalog = catalog; }

		public string SendMessage(string messageTypeDescriptor, object message)
		{
			XmlElement descriptor = MessageTypeDescriptor.Parse(messageTypeDescriptor);
			string messageId = descriptor.GetAttribute("MessageId");
			XmlElement route = (XmlElement)_catalog.SelectSingleNode("//Route[@MessageId='" + messageId.Replace("'", "") + "']");
			if (route == null)
			{
				return Failed("Route", "No route for the message '" + messageId + "'.");
			}
			XmlElement license = (XmlElement)descriptor.SelectSingleNode("LibraryLicense");
			if (license != null)
			{
				return Failed("License", "The library licence '" + license.GetAttribute("Name") + "' was refused.");
			}
			return Failed("Target", "The target '" + route.GetAttribute("Target") + "' is not available.");
		}

		private static string Failed(string code, string message)
		{
			return "<MessageResponse Status='failed'><Errors><Error Code='" + code + "' Message='"
				+ SecurityElement.Escape(message) + "'/></Errors></MessageResponse>";
		}
	}
}

namespace Sage.Configuration
{
	public static class Paths
	{
		/// <summary>The folder of the assemblies, where their data files lie.</summary>
		public static string AssemblyFolder
		{
			get { return Path.GetDirectoryName(new Uri(typeof(Paths).Assembly.CodeBase).LocalPath); }
		}

		/// <summary>A configuration folder beside the assemblies.</summary>
		public static string ConfigSubFolder(string name)
		{
			return Path.Combine(AssemblyFolder, name);
		}
	}
}
