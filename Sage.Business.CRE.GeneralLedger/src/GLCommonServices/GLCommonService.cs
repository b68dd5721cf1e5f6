/*
 * Ties the general message handling to general ledger messaging. GLCommonService supplies only the
 * routing catalog and library license for the GL, and its base class takes over message board
 * setup, descriptor building and reply handling. GlMessagingXml holds a fixed set of GL names
 * returned as constant strings, with nested classes for entry types and posting method options.
 */
namespace Sage.Business.CRE.GeneralLedger.GLCommonServices
{
    using Sage.Business.CRE.GeneralLedger.CommonServices;

    public class GLCommonService : CommonService
    {
        #region const string
        /// <summary>
        /// InitMessageBoard appends this directly to the RoutingCatalogs configuration folder path,
        /// so the leading backslash supplies the separator between folder and file.
        /// </summary>
        private const string _GLRoutingCatalog = @"\GL\glMessagingd.xml";
        /// <summary>
        /// Written into the Name attribute of the LibraryLicense element in each message type
        /// descriptor.
        /// </summary>
        private const string _glLibraryLicenseName = "GLMessaging";
        /// <summary>
        /// Written into the ID attribute of the same LibraryLicense element.
        /// </summary>
        private const string _glLibraryLicenseId = "00000000-0000-0000-0000-000000000000";
        #endregion

        /// <summary>
        /// The base constructor reads the current accounting connection, so an accounting
        /// connection must be active before a GLCommonService is created.
        /// </summary>
        public GLCommonService()
            : base(_GLRoutingCatalog, _glLibraryLicenseName, _glLibraryLicenseId)
        {
        }
    }

    /// <summary>
    /// Only static names are exposed, and the private constructor prevents instances; each property
    /// returns the same fixed string on every call.
    /// </summary>
    public sealed class GlMessagingXml
    {
        private GlMessagingXml() { }

        public static string Post
        {
            get
            {
                return "Post";
            }
        }

        public static string ReserveResources
        {
            get
            {
                return "ReserveResources";
            }
        }

        public static string InterfaceActive
        {
            get
            {
                return "InterfaceActive";
            }
        }

        public static string CreateEntries
        {
            get
            {
                return "CreateEntries";
            }
        }

        public static string PostingMethod
        {
            get
            {
                return "PostingMethod";
            }
        }

        public static string Process
        {
            get
            {
                return "Process";
            }
        }

        public static string Batch
        {
            get
            {
                return "Batch";
            }
        }

        /// <summary>
        /// Returns "ID", not "BatchId", so the XML name differs from the property name.
        /// </summary>
        public static string BatchId
        {
            get
            {
                return "ID";
            }
        }

        public static string ApplicationOfOrigin
        {
            get
            {
                return "ApplicationOfOrigin";
            }
        }

        public static string BatchSource
        {
            get
            {
                return "BatchSource";
            }
        }

        public static string TransactionList
        {
            get
            {
                return "TransactionList";
            }
        }

        public static string Transaction
        {
            get
            {
                return "Transaction";
            }
        }

        public static string AccountingDate
        {
            get
            {
                return "AccountingDate";
            }
        }

        public static string Journal
        {
            get
            {
                return "Journal";
            }
        }

        public static string Amount
        {
            get
            {
                return "Amount";
            }
        }

        public static string AccountingMethod
        {
            get
            {
                return "AccountingMethod";
            }
        }

        public static string Account
        {
            get
            {
                return "Account";
            }
        }

        public static string Summary
        {
            get
            {
                return "Summary";
            }
        }

        /// <summary>
        /// Four entry type names, each returned exactly as its property is named.
        /// </summary>
        public sealed class EntryTypes
        {
            private EntryTypes() { }

            public static string Debit
            {
                get
                {
                    return "Debit";
                }
            }

            public static string Credit
            {
                get
                {
                    return "Credit";
                }
            }

            public static string IntercompanyPayable
            {
                get
                {
                    return "IntercompanyPayable";
                }
            }

            public static string IntercompanyReceivable
            {
                get
                {
                    return "IntercompanyReceivable";
                }
            }
        }

        /// <summary>
        /// Reference1 and Reference2 are separate names, each returned as spelled.
        /// </summary>
        public static string Reference1
        {
            get
            {
                return "Reference1";
            }
        }

        public static string Reference2
        {
            get
            {
                return "Reference2";
            }
        }

        public static string ReleaseResources
        {
            get
            {
                return "ReleaseResources";
            }
        }

        public static string ValidateAccountingDate
        {
            get
            {
                return "ValidateAccountingDate";
            }
        }

        public static string ValidateAccounts
        {
            get
            {
                return "ValidateAccounts";
            }
        }

        public static string Date
        {
            get
            {
                return "Date";
            }
        }

        public static string Prefix
        {
            get
            {
                return "Prefix";
            }
        }

        /// <summary>
        /// Two option names, Manual and Automatic, each returned exactly as its property is named;
        /// the private constructor prevents instances.
        /// </summary>
        public sealed class PostingMethodOptions
        {
            private PostingMethodOptions() { }

            public static string Manual
            {
                get
                {
                    return "Manual";
                }
            }

            public static string Automatic
            {
                get
                {
                    return "Automatic";
                }
            }
        }
    }
}
