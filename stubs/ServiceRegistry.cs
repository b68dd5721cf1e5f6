// Stand-in for the business framework's service host: loads the service manifests
// (*.services.xml) found beside the assemblies and runs a command's agent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Sage.AOF
{
	public static class ServiceRegistry
	{
		private static Dictionary<string, IAgentFactory> _factories;

		private static Dictionary<string, IAgentFactory> Factories
		{
			get
			{
				if (_factories == null)
				{
					Dictionary<string, IAgentFactory> factories = new Dictionary<string, IAgentFactory>(StringComparer.OrdinalIgnoreCase);
					string folder = Sage.Configuration.Paths.AssemblyFolder;
					foreach (string manifest in Directory.GetFiles(folder, "*.services.xml"))
					{
						XmlDocument doc = new XmlDocument();
						doc.Load(manifest);
						foreach (XmlElement service in doc.SelectNodes("//Service"))
						{
							string typeName = service.GetAttribute("Factory");
							Type type = Type.GetType(typeName, true);
							factories[service.GetAttribute("Name")] = (IAgentFactory)Activator.CreateInstance(type);
						}
					}
					_factories = factories;
				}
				return _factories;
			}
		}

		/// <summary>Runs the command's agent on the working set.</summary>
		public static void Run(string service, string command, WorkingSet workingSet)
		{
			IAgentFactory factory;
			if (!Factories.TryGetValue(service, out factory))
			{
				throw new InvalidOperationException("The service '" + service + "' is not installed.");
			}
			IAgent agent = factory.GetAgent(command);
			if (agent == null)
			{
				throw new InvalidOperationException("The service '" + service + "' has no command '" + command + "'.");
			}
			agent.Activate(workingSet);
		}
	}
}
