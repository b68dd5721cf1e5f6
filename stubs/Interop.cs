// Stand-in for the COM interop assemblies of the object factory, the data connection and the
// control file (Interop.ts*). The object factory refuses every developer id: no object is made.
using System;

namespace Interop.tsObjectFactory
{
	public class FactoryClass
	{
		public string DeveloperID { get; set; }

		public object CreateObject(string progId)
		{
			throw new UnauthorizedAccessException("The developer id '" + DeveloperID + "' is not licensed to create " + progId + ".");
		}
	}
}

namespace Interop.tsDataConnection
{
	public interface IDataConnection
	{
		void Connect(string dataFolder);
	}
}

namespace Interop.tsGoldControlFile
{
	using Interop.tsDataConnection;

	public interface IControlFile { }

	public interface IRequireDataConnection
	{
		IDataConnection DataConnection { set; }
	}

	public interface ICustomDescriptions
	{
		short NumOfSections(short fieldCode);
	}
}
