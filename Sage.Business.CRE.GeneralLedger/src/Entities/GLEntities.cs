/*
 * Constant names for the GL entities, each group held in a nested sealed class with a private
 * constructor, so the values are only read as qualified constants such as
 * GLPrefix.EntityOperations.PrefixAByID.InputParams.PrefixAID and no instance is ever made. Each
 * by-ID operation set of the three prefix types pairs its name with the one input parameter it
 * takes. The table classes give the level columns, and the account constants give the field code
 * and its section numbers.
 */
namespace Sage.Business.CRE.GeneralLedger.Entities.GeneralLedger
{
	/// <summary>
	/// The GL prefix entity: its operation sets and the prefix tables' fields.
	/// </summary>
	public sealed class GLPrefix
	{
		private GLPrefix() { }

		public const string Name = "GLPrefix";

		public sealed class EntityOperations
		{
			private EntityOperations() { }

			public sealed class GLPrefixSectionCount { private GLPrefixSectionCount() { } public const string Name = "GLPrefixSectionCount"; }

			public sealed class PrefixAByID
			{
				private PrefixAByID() { }
				public const string Name = "PrefixAByID";
				/// <summary>
				/// The parameter name keeps its leading @, as the other two by-ID operations'
				/// parameters do.
				/// </summary>
				public sealed class InputParams { private InputParams() { } public const string PrefixAID = "@prefixAId"; }
			}

			public sealed class PrefixBByID
			{
				private PrefixBByID() { }
				public const string Name = "PrefixBByID";
				public sealed class InputParams { private InputParams() { } public const string PrefixBID = "@prefixBId"; }
			}

			public sealed class PrefixCByID
			{
				private PrefixCByID() { }
				public const string Name = "PrefixCByID";
				public sealed class InputParams { private InputParams() { } public const string PrefixCID = "@prefixCId"; }
			}
		}

		public sealed class PrefixATable
		{
			private PrefixATable() { }
			/// <summary>
			/// Only the A prefix table has a fiscal-entity level column; the B and C tables hold
			/// the balance-sheet level alone.
			/// </summary>
			public sealed class Fields { private Fields() { } public const string FiscalEntityLevel = "PAFISC"; public const string BalanceSheetLevel = "PABLLVL"; }
		}

		public sealed class PrefixBTable
		{
			private PrefixBTable() { }
			public sealed class Fields { private Fields() { } public const string BalanceSheetLevel = "PBBLLVL"; }
		}

		public sealed class PrefixCTable
		{
			private PrefixCTable() { }
			public sealed class Fields { private Fields() { } public const string BalanceSheetLevel = "PCBLLVL"; }
		}
	}

	/// <summary>
	/// The GL controls entity: the one fiscal controls row.
	/// </summary>
	public sealed class GLControls
	{
		private GLControls() { }

		public const string Name = "GLControls";

		public sealed class EntityOperations { private EntityOperations() { } public const string GLCoreControls = "GLCoreControls"; }

		public sealed class Fields { private Fields() { } public const string FiscalEntityLevel = "FISCLVL"; }
	}
}

namespace Sage.Business.CRE.GeneralLedger.Entities.GeneralLedger.AccountTable
{
	/// <summary>
	/// Sections of the account field code. A section number of several digits names those
	/// sections together: 12 is the A and B sections, 123 the whole prefix.
	/// </summary>
	public sealed class AccountConstants
	{
		private AccountConstants() { }

		/// <summary>
		/// Section numbers are read digit by digit: 1 is the A section alone, 12 the A and B
		/// sections, 123 all three.
		/// </summary>
		public const int FieldCode = 9;
		public const int PrefixA = 1;
		public const int PrefixAB = 12;
		public const int PrefixABC = 123;
		/// <summary>
		/// FullPrefix and PrefixABC have the same value, 123, since the whole prefix is the A, B
		/// and C sections.
		/// </summary>
		public const int FullPrefix = 123;
	}
}

namespace Sage.Business.CRE.Entities.GeneralLedger
{
	/// <summary>
	/// The GL master account table.
	/// </summary>
	public sealed class AccountTable
	{
		private AccountTable() { }

		public const string RawTableName = "GLM_MASTER_ACCOUNT";

		public sealed class Fields { private Fields() { } public const string Account = "AACCT"; }

		/// <summary>
		/// Refers to the constant of the other namespace instead of repeating 123, so the two stay
		/// equal; being const, the value is copied into each caller when it is compiled.
		/// </summary>
		public sealed class AccountConstants { private AccountConstants() { } public const int FullPrefix = Sage.Business.CRE.GeneralLedger.Entities.GeneralLedger.AccountTable.AccountConstants.FullPrefix; }
	}
}
