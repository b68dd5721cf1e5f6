namespace Sage.Business.CRE.GeneralLedger
{
    /// <summary>
    /// Fiscal Entity Levels options.
    /// </summary>
    public enum GLFiscalEntityLevelDataFolderOrPrefix
    {
        /// <summary>
        /// Undefined value.
        /// </summary>
        Undefined = -1, 

        /// <summary>
        /// The Data Folder level.
        /// </summary>
        DataFolderLevel = 1, 

        /// <summary>
        /// The Prefix level.
        /// </summary>
        PrefixLevel = 2
    }

    /// <summary>
    /// Fiscal Entity Levels options.
    /// </summary>
    public enum GLFiscalEntityLevelDataFolderOrSpecificPrefix
    {
        /// <summary>
        /// Undefined value.
        /// </summary>
        Undefined = -1, 

        /// <summary>
        /// The Data Folder level.
        /// </summary>
        DataFolderLevel = 0, 

        /// <summary>
        /// The Prefix "A" level.
        /// </summary>
        PrefixALevel = 1, 

        /// <summary>
        /// The Prefix "B" level.
        /// </summary>
        PrefixBLevel = 2, 

        /// <summary>
        /// The Prefix "C" level.
        /// </summary>
        PrefixCLevel = 3
    }

    /// <summary>
    /// Balance Sheet Levels options.
    /// </summary>
    public enum GLBalanceSheetLevel
    {
        /// <summary>
        /// Undefined value.
        /// </summary>
        Undefined = -1, 

        /// <summary>
        /// The Prefix "A" level.
        /// </summary>
        PrefixA = 1, 

        /// <summary>
        /// The Prefix "B" level.
        /// </summary>
        PrefixB = 2, 

        /// <summary>
        /// The Prefix "C" level.
        /// </summary>
        PrefixC = 3
    }

    /// <summary>
    /// The GLAccountServices interface.
    /// </summary>
    public interface IGLAccountServices
    {
        #region Public Methods

        /// <summary>
        /// Gets the Fiscal Entity level for the current Data Folder.
        /// </summary>
        /// <returns>The Fiscal Entity Level</returns>
        GLFiscalEntityLevelDataFolderOrPrefix GetFiscalEntityLevel();

        /// <summary>
        /// Gets the Fiscal Entity level (Data Folder, Prefix "A", Prefix "B", or Prefix "C") for the provided account prefix.
        /// </summary>
        /// <param name="fullPrefix">The full account prefix.</param>
        /// <returns>The Fiscal Entity.</returns>
        GLFiscalEntityLevelDataFolderOrSpecificPrefix GetFiscalEntityLevel(string fullPrefix);

        /// <summary>
        /// Returns the number of prefix sections.
        /// </summary>
        /// <returns>The number of prefix sections.</returns>
        int GetPrefixSectionsCount();

        /// <summary>
        /// Gets the Balance Sheet's prefix for the provided account prefix.
        /// </summary>
        /// <param name="fullPrefix">The full account prefix.</param>
        /// <returns>Returns the Balance Sheet's prefix.</returns>
        string GetBalanceSheetPrefix(string fullPrefix);
        #endregion
    }
}
