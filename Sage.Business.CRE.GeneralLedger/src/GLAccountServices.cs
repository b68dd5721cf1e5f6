/*
 * Works out the balance-sheet prefix for a general ledger account's full prefix.
 * GetBalanceSheetPrefix chains the steps in order. First it reads how many prefix sections are
 * configured. Then it finds the fiscal entity level from the controls entity, or from the prefix A
 * row. Next it reads the balance-sheet level from the A, B or C prefix row at that level. Finally
 * it keeps the leading sections and pads the rest with zeros sized by the formatter. The entity
 * service, formatting service and section count are created or read on first use and then reused
 * for the life of the instance.
 */
using System;
using System.Collections;
using System.Data;

using Sage.Business.AOF;

using Sage.Data.CRE;


namespace Sage.Business.CRE.GeneralLedger
{
	using Entities.GeneralLedger;
	using Entities.GeneralLedger.AccountTable;

	public class GLAccountServices : IGLAccountServices
	{
		#region ctor
		public GLAccountServices()
		{
		}
		#endregion
		private IEntityService _entServ = null; // Cached entity services
		private FormattingService _formatServ = null; // Cached formatting services
		/// <summary>
		/// A separate flag is needed because the count field's default of zero cannot mark "not yet
		/// read".
		/// </summary>
		private bool _prefixSectionsCountSet = false;
		private int _prefixSectionsCount;
        /// <summary>
        /// Shared by the three prefix row lookups, which each clear it before adding their one key,
        /// so an earlier lookup's ID never rides along with a later query.
        /// </summary>
        private Hashtable _parameters = new Hashtable();
		public int GetPrefixSectionsCount()
		{
			// Want to do this once and only once per instance of this object.
			if (!_prefixSectionsCountSet)
			{
				// The unboxing cast needs the scalar to be a boxed int. Otherwise it throws, and
				// nothing here catches it; the catch in GetBalanceSheetPrefix does.
				_prefixSectionsCount = (int)(_es.GetScalarInfo(GLPrefix.Name, GLPrefix.EntityOperations.GLPrefixSectionCount.Name));
				_prefixSectionsCountSet = true;
			}

			return(_prefixSectionsCount);
		}

		public GLFiscalEntityLevelDataFolderOrPrefix GetFiscalEntityLevel()
		{
			GLFiscalEntityLevelDataFolderOrPrefix fiscEntLvl = GLFiscalEntityLevelDataFolderOrPrefix.Undefined;

			try
			{
				DataSet ds = _es.GetEntity(GLControls.Name, GLControls.EntityOperations.GLCoreControls);
				// If the entity returns no rows, this throws, the catch swallows it, and Undefined
				// is returned.
				DataRow dr = ds.Tables[0].Rows[0]; // There is only one row in this entity.

                fiscEntLvl = (GLFiscalEntityLevelDataFolderOrPrefix)Convert.ToInt32(dr[GLControls.Fields.FiscalEntityLevel]);
			}
			catch (Exception ex)
			{ }
			
			return(fiscEntLvl);
		}

		public GLFiscalEntityLevelDataFolderOrSpecificPrefix GetFiscalEntityLevel(string fullPrefix)
		{
			GLFiscalEntityLevelDataFolderOrSpecificPrefix fiscEntLvl = GLFiscalEntityLevelDataFolderOrSpecificPrefix.Undefined;

			try
			{
				GLFiscalEntityLevelDataFolderOrPrefix fiscEntLvlDatafolderOrPrefix = GetFiscalEntityLevel();

				// At data-folder level no prefix lookup is needed. Otherwise the level is stored
				// on the prefix A row, so section A is cut from fullPrefix and that row is read.
				if (fiscEntLvlDatafolderOrPrefix == GLFiscalEntityLevelDataFolderOrPrefix.DataFolderLevel)
				{
					fiscEntLvl = GLFiscalEntityLevelDataFolderOrSpecificPrefix.DataFolderLevel;
				}
				else
				{
					string prefixA = _fs.GetSectionByFieldCodeAndSectionNumber(AccountConstants.FieldCode,AccountConstants.FullPrefix,AccountConstants.PrefixA, fullPrefix);
					DataRow drTemp = _GetPrefixARow(prefixA);

					fiscEntLvl = (GLFiscalEntityLevelDataFolderOrSpecificPrefix)System.Convert.ToInt32(drTemp[GLPrefix.PrefixATable.Fields.FiscalEntityLevel]);
				}
			}
			catch(Exception e)
			{ }

			return(fiscEntLvl);
		}

		/// <summary>
		/// The level determines both the prefix sections read from fullPrefix (A, AB or ABC) and
		/// which prefix table's row supplies the balance-sheet level. Data-folder level, Undefined,
		/// or any exception yields Undefined.
		/// </summary>
		GLBalanceSheetLevel GetBalanceSheetLevel(GLFiscalEntityLevelDataFolderOrSpecificPrefix fiscalEntityLevel, string fullPrefix)
		{
			GLBalanceSheetLevel bsLvl = GLBalanceSheetLevel.Undefined;

			try
			{
				switch (fiscalEntityLevel)
				{
					case GLFiscalEntityLevelDataFolderOrSpecificPrefix.PrefixALevel:

						string prefixA = _fs.GetSectionByFieldCodeAndSectionNumber(AccountConstants.FieldCode,AccountConstants.FullPrefix, AccountConstants.PrefixA, fullPrefix);
						DataRow drA = _GetPrefixARow(prefixA);
						bsLvl = (GLBalanceSheetLevel)System.Convert.ToInt32(drA[GLPrefix.PrefixATable.Fields.BalanceSheetLevel]);
						break;

					case GLFiscalEntityLevelDataFolderOrSpecificPrefix.PrefixBLevel:

						string prefixB = _fs.GetSectionByFieldCodeAndSectionNumber(AccountConstants.FieldCode,AccountConstants.FullPrefix, AccountConstants.PrefixAB, fullPrefix);
						DataRow drAB = _GetPrefixBRow(prefixB);
                        bsLvl = (GLBalanceSheetLevel)System.Convert.ToInt32(drAB[GLPrefix.PrefixBTable.Fields.BalanceSheetLevel]);
						break;

					case GLFiscalEntityLevelDataFolderOrSpecificPrefix.PrefixCLevel:

						string prefixC = _fs.GetSectionByFieldCodeAndSectionNumber(AccountConstants.FieldCode,AccountConstants.FullPrefix,AccountConstants.PrefixABC, fullPrefix);
						DataRow drABC = _GetPrefixCRow(prefixC);
                        bsLvl = (GLBalanceSheetLevel)System.Convert.ToInt32(drABC[GLPrefix.PrefixCTable.Fields.BalanceSheetLevel]);
           				break;
					case GLFiscalEntityLevelDataFolderOrSpecificPrefix.DataFolderLevel:
					default: // Do nothing
						break;
				}//switch
			}//try 
			catch(Exception ex)
			{
				string exm = ex.Message;
			}

			return(bsLvl);
		}

		public string GetBalanceSheetPrefix(string fullPrefix)
		{
			// This is also the value returned when _GetBalanceSheetPrefix finds nothing to pad,
			// for example when the levels come back Undefined.
			string bsPrefix = fullPrefix; // Initialize to the fullPrefix.

			try
			{
				// Note: This operation is expected to be called for non Balance Sheet accounts only.
				int prefixSectionsCnt = GetPrefixSectionsCount();
				GLFiscalEntityLevelDataFolderOrSpecificPrefix fiscalEntityLevel = GetFiscalEntityLevel(fullPrefix);
				GLBalanceSheetLevel balanceSheetLevel = GetBalanceSheetLevel(fiscalEntityLevel, fullPrefix);
                // The order matters: the balance-sheet level is looked up in the row chosen by the
                // fiscal entity level, and both feed the padding rules.
                bsPrefix = _GetBalanceSheetPrefix(prefixSectionsCnt, fiscalEntityLevel, balanceSheetLevel, fullPrefix);
			}//try
			catch(Exception ex)
			{
				// An empty string marks failure, unlike the unchanged full prefix returned when no
				// padding applies.
				bsPrefix = ""; // Set to an empty string on failure.
			}

			return(bsPrefix);
		}

		// Private members
		FormattingService _fs
		{
			get
			{
				if (_formatServ == null)
				{
					_formatServ = new FormattingService();
					
					if (_formatServ != null)
					{
						_formatServ.Refresh();
					}
				}

				return(_formatServ);
			}
		}
		
		IEntityService _es
		{
			get
			{
				if (_entServ == null)
				{
					_entServ = EntityServiceFactory.Create(CRESessionFactory.GetCRESession());
				}

				return(_entServ);
			}
		}

		private DataRow _GetPrefixARow(string prefixA)
		{
            _parameters.Clear();
            _parameters.Add(GLPrefix.EntityOperations.PrefixAByID.InputParams.PrefixAID, prefixA);
            DataSet dsTemp = _es.GetEntity(GLPrefix.Name, GLPrefix.EntityOperations.PrefixAByID.Name, _parameters);
			DataRow drTemp = dsTemp.Tables[0].Rows[0];

			return(drTemp);
		}

		private DataRow _GetPrefixBRow(string prefixB)
		{
            _parameters.Clear();

            // B and C IDs are run through the formatter with their format keys before the lookup.
            // The A ID is passed exactly as extracted.
            prefixB = _fs.FormatText("GLM_MASTER_ACCOUNT_PREFIX_AB", "PBPRFX", prefixB);
            _parameters.Add(GLPrefix.EntityOperations.PrefixBByID.InputParams.PrefixBID, prefixB);
            DataSet dsTemp = _es.GetEntity(GLPrefix.Name, GLPrefix.EntityOperations.PrefixBByID.Name, _parameters);
			DataRow drTemp = dsTemp.Tables[0].Rows[0];

			return(drTemp);
		}

		private DataRow _GetPrefixCRow(string prefixC)
		{
            _parameters.Clear();
			
			prefixC = _fs.FormatText("GLM_MASTER_ACCOUNT_PREFIX_ABC", "PCPRFX", prefixC);
            _parameters.Add(GLPrefix.EntityOperations.PrefixCByID.InputParams.PrefixCID, prefixC);
            DataSet dsTemp = _es.GetEntity(GLPrefix.Name, GLPrefix.EntityOperations.PrefixCByID.Name, _parameters);
			DataRow drTemp = dsTemp.Tables[0].Rows[0];

			return(drTemp);
		}

		/// <summary>
		/// Keeps the sections up to the balance-sheet level and zero-fills the sections below it.
		/// For example, with 3 sections, level PrefixA, section A "10" and custom lengths B=2 and
		/// C=3, the result is "10" + "00" + "000" = "1000000".
		/// </summary>
		private string _GetBalanceSheetPrefix(int prefixSectionsCount, GLFiscalEntityLevelDataFolderOrSpecificPrefix fiscEntLevel, GLBalanceSheetLevel balanceSheetLevel, string fullPrefix)
		{
			string bsPfx = fullPrefix;

			switch(prefixSectionsCount)
			{
				// With two sections, only level PrefixA changes the result; any other level
				// returns fullPrefix as is.
				case 2:
					if (balanceSheetLevel == GLBalanceSheetLevel.PrefixA)
					{
						bsPfx = _fs.GetSectionByFieldCodeAndSectionNumber(AccountConstants.FieldCode,AccountConstants.FullPrefix,AccountConstants.PrefixA, fullPrefix);
						bsPfx += _PrefixBZeros();
					}
					break;

				case 3:
				
					switch(balanceSheetLevel)
					{
						case GLBalanceSheetLevel.PrefixA:
							bsPfx = _fs.GetSectionByFieldCodeAndSectionNumber(AccountConstants.FieldCode,AccountConstants.FullPrefix,AccountConstants.PrefixA, fullPrefix);
							bsPfx += _PrefixBZeros();
							bsPfx += _PrefixCZeros();
							break;
						// Keeps A and B together and zero-fills only C. For example, AB "10-20"
						// with a C length of 3 gives "10-20000".
						case GLBalanceSheetLevel.PrefixB:
							bsPfx = _fs.GetSectionByFieldCodeAndSectionNumber(AccountConstants.FieldCode,AccountConstants.FullPrefix,AccountConstants.PrefixAB, fullPrefix);
							bsPfx += _PrefixCZeros();
							break;

						default: // Do nothing
							break;
					}//switch(balanceSheetLevel)
					break;

				// Section counts other than 2 or 3 return fullPrefix unchanged.
				default: // Do nothing.
					break;
			}//switch(prefixSectionsCount)
			return(bsPfx);
		}

		private string _PrefixBZeros()
		{
			// Lengths of the B and C sections come from the formatter's custom length table, for
			// the account field code, sections 2 and 3.
			int bLen = _fs.GetCustomLength(AccountConstants.FieldCode, 2);
			return(_GetZeros(bLen));
		}

		private string _PrefixCZeros()
		{
			int cLen = _fs.GetCustomLength(AccountConstants.FieldCode, 3);
			return(_GetZeros(cLen));
		}

		/// <summary>
		/// A count of zero or less leaves the loop unrun and returns an empty string.
		/// </summary>
		private string _GetZeros(int count)
		{
			string zeros = "";

			for(short i = 1; i <= count; i++)
			{
				zeros += "0";
			}
		
			return(zeros);
		}
	}
}
