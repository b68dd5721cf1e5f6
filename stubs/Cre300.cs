// Stand-in for the accounting UI and the GL setup screens (Sage.CRE300.*): a screen reports what
// opened it, on which file, with which flags, and ends its task through the notifier.
using System.Collections.Generic;

namespace Sage.CRE300.AccountingUI.Interfaces
{
	public interface IEndTaskNotifier
	{
		bool BeforeEndTask();
	}
}

namespace Sage.CRE300.GLSetup.Setup
{
	using Sage.CRE300.AccountingUI.Interfaces;

	public class GLSetupLauncher
	{
		public static readonly List<string> Reports = new List<string>();

		private readonly int _fileNum;
		private readonly bool _audit;
		private readonly IEndTaskNotifier _notifier;

		public GLSetupLauncher(int glmFileNum, bool auditOn, IEndTaskNotifier notifier)
		{
			_fileNum = glmFileNum;
			_audit = auditOn;
			_notifier = notifier;
		}

		public void LaunchAccountSetup() { Report("AccountSetup"); }

		public void LaunchPrefixSetup(int prefixType, bool usingRLS) { Report("PrefixSetup prefixType=" + prefixType + " rls=" + usingRLS); }

		public void LaunchBaseAccountSetup() { Report("BaseAccountSetup"); }

		private void Report(string screen)
		{
			Reports.Add(screen + " file=" + _fileNum + " audit=" + _audit + " ended=" + _notifier.BeforeEndTask());
		}
	}
}
