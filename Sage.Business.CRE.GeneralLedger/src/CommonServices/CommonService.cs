/*
 * Talks to a message board and turns its XML replies into results the caller can act on. A
 * subclass passes a routing catalog name and a library license to CommonService; at construction
 * CommonService reads the current accounting connection. SetMtd creates the message board on first
 * use and builds a message type descriptor for one message id. ProcessReturnXML parses a reply
 * into a CommonServiceResults object. ProcessStatus then acts on those results: an Error result is
 * sent to the task session as a validation and thrown, and a Warning result is sent to the session
 * as a warning. CommonMessagingXml supplies the element and attribute names the parser looks for.
 */
namespace Sage.Business.CRE.GeneralLedger.CommonServices
{
	using System;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.Xml;
	using Sage.Messaging;
	using Sage.Data.AOF;
	using Sage.Data.CRE;
	using Sage.Configuration;

	/// <summary>
	/// ProcessReturnXML sets Error when the reply's status is "failed", Warning when a reply that
	/// did not fail has a Warnings element, and OK otherwise.
	/// </summary>
	public enum CommonServiceStatus { OK, Error, Warning };

	/// <summary>
	/// Holds one entry read from an Errors or Warnings element; level is filled only for warnings,
	/// and all three fields start as empty strings rather than null.
	/// </summary>
	public class CommonServiceMessage
	{
		public string code
		{
			get
			{
				return _code;
			}
			set
			{
				_code = value;
			}
		}

		public string message
		{
			get
			{
				return _message;
			}
			set
			{
				_message = value;
			}
		}

		public string level
		{
			get
			{
				return _level;
			}
			set
			{
				_level = value;
			}
		}

		private string _code = String.Empty;
		private string _message = String.Empty;
		private string _level = String.Empty;
	}

	/// <summary>
	/// Both message collections are created with each instance and cleared by ProcessReturnXML, so
	/// one instance can be reused across replies.
	/// </summary>
	public class CommonServiceResults
	{
		public CommonServiceStatus status
		{
			get
			{
				return _status;
			}
			set
			{
				_status = value;
			}
		}

		/// <summary>
		/// The error texts joined with "\r", e.g. errors "A" and "B" give "A\rB"; it stays null
		/// until a failed reply has been parsed.
		/// </summary>
		public string allErrorsString
		{
			get
			{
				return _allErrorsString;
			}
			set
			{
				_allErrorsString = value;
			}
		}

		public Collection<CommonServiceMessage> errorMessages
		{
			get
			{
				return _errorMessages;
			}
			set
			{
				_errorMessages = value;
			}
		}

		public string allWarningsString
		{
			get
			{
				return _allWarningsString;
			}

			set
			{
				_allWarningsString = value;
			}
		}

		public Collection<CommonServiceMessage> warningMessages
		{
			get
			{
				return _warningMessages;
			}

			set
			{
				_warningMessages = value;
			}
		}

		public string recapPath
		{
			get
			{
				return _recapPath;
			}

			set
			{
				_recapPath = value;
			}
		}

		private CommonServiceStatus _status;
		private string _allErrorsString;
		private Collection<CommonServiceMessage> _errorMessages = new Collection<CommonServiceMessage>();
		private string _allWarningsString;
		private Collection<CommonServiceMessage> _warningMessages = new Collection<CommonServiceMessage>();
		private string _recapPath;
	}

	public class CommonService
	{
		#region public methods
		/// <summary>
		/// Keeps the session for the handlers; null results or an OK status do nothing, while
		/// errors and warnings are tied to the row and column named in the event args.
		/// </summary>
		public void ProcessStatus(Sage.AOF.TaskSession session, CommonServiceResults results, DataColumnChangeEventArgs e)
		{
			_session = session;
			if (results != null)
			{
				switch (results.status)
				{
					case CommonServiceStatus.Error:
						_HandleError(e, results);
						break;
					case CommonServiceStatus.Warning:
						_HandleWarning(e, results);
						break;
				}
			}
		}

		/// <summary>
		/// Same routing as the overload above, but with no column context the handlers build plain
		/// Exception objects.
		/// </summary>
		public void ProcessStatus(Sage.AOF.TaskSession session, CommonServiceResults results)
		{
			_session = session;
			if (results != null)
			{
				switch (results.status)
				{
					case CommonServiceStatus.Error:
						_HandleError(results);
						break;
					case CommonServiceStatus.Warning:
						_HandleWarning(results);
						break;
				}
			}
		}

		#endregion

		#region protected constructor

		/// <summary>
		/// _Init reads the current accounting connection here, so a connection must already exist
		/// when a subclass is constructed.
		/// </summary>
		protected CommonService(string routingCatalog, string libraryLicenseName, string libraryLicenseId)
		{
			_routingCatalog = routingCatalog;
			_libraryLicenseName = libraryLicenseName;
			_libraryLicenseId = libraryLicenseId;

			_Init();
		}

		#endregion

		#region Protected InitMessageBoard

		/// <summary>
		/// Builds the board once per instance; the catalog name is appended to the folder path with
		/// no separator added, so it must begin with one.
		/// </summary>
		protected void InitMessageBoard()
		{
			if (!_messageBoardInitialized)
			{
				string systemCatalogsFolder = Paths.ConfigSubFolder("RoutingCatalogs");
				string routingCatalogFile = systemCatalogsFolder + _routingCatalog;
				messageBoard = MessageBoardFactory.CreateMessageBoardFromCatalogFile(routingCatalogFile);
				_messageBoardInitialized = true;
			}
		}

		#endregion

		#region Protected GetDataAccessor
		/// <summary>
		/// Created on the first call from the connection info read at construction and reused after
		/// that.
		/// </summary>
		protected DataAccessor GetDataAccessor()
		{
			if (_dataAccessor == null)
			{
				_dataAccessor = new DataAccessor(_info);
			}

			return _dataAccessor;
		}

		#endregion

		#region Protected SetMtd

		/// <summary>
		/// Calls InitMessageBoard first, so callers need not; the template fills {0} to {5} in
		/// order with message id, data folder, license name, license id, user id and encrypted
		/// password.
		/// </summary>
		protected void SetMtd(string messageId)

		{
			InitMessageBoard();
			mtd = new MessageTypeDescriptor(messageId);
			string mtdXML = string.Format(_mtdMessageTemplate, messageId, _dataFolder,
				_libraryLicenseName, _libraryLicenseId,
				_info.UserId, _info.EncryptedPassword);

			mtd.Xml = mtdXML;
		}

		#endregion

		#region Protected ProcessReturnXML

		/// <summary>
		/// Resets status to OK and clears both lists before parsing, so the lists reflect only this
		/// reply; each joined string is reset only when its own branch runs.
		/// </summary>
		protected CommonServiceStatus ProcessReturnXML(string retxml, ref CommonServiceResults results)
		{
			
			results.status = CommonServiceStatus.OK;
			results.errorMessages.Clear();
			results.warningMessages.Clear();

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(retxml);

			MessageResponseCollection mrc = new MessageResponseCollection(retxml);

			// Uses the first MessageResponse element anywhere in the reply; its Status is compared
			// case-sensitively with "failed".
			XmlNode node = doc.SelectSingleNode(@"//" + CommonMessagingXml.MessageResponse);
			string status = node.Attributes.GetNamedItem(CommonMessagingXml.Status).Value;

			if (status == CommonMessagingXml.Failed)
			{
				results.status = CommonServiceStatus.Error;
				results.allErrorsString = "";
				
				node = doc.SelectSingleNode(@"//" + CommonMessagingXml.Errors);
				if (node != null)
				{
					// Each child of Errors becomes one entry and must carry Code and Message
					// attributes.
					for (XmlNode errorsNode = node.FirstChild; errorsNode != null; errorsNode = errorsNode.NextSibling)
					{
						CommonServiceMessage message = new CommonServiceMessage();
						message.code = errorsNode.Attributes.GetNamedItem(CommonMessagingXml.Code).Value;
						message.message = errorsNode.Attributes.GetNamedItem(CommonMessagingXml.Message).Value;
						results.errorMessages.Add(message);

						// Adds a separator before every entry except the first, so there is no
						// leading or trailing "\r".
						if (errorsNode != node.FirstChild)
						{
							results.allErrorsString += "\r";
						}
				
						results.allErrorsString += errorsNode.Attributes.GetNamedItem(CommonMessagingXml.Message).Value;
					}
				}
			}
			else
			{
				// Some messages will produce warnings within a succeeded status.
				node = doc.SelectSingleNode(@"//" + CommonMessagingXml.Warnings);
				// Warning entries take their text from the Value attribute rather than Message,
				// and also read Level.
				if (node != null)
				{

					results.status = CommonServiceStatus.Warning;
					results.allWarningsString = "";

					for (XmlNode warningsNode = node.FirstChild; warningsNode != null; warningsNode = warningsNode.NextSibling)
					{
						CommonServiceMessage message = new CommonServiceMessage();
						message.code = warningsNode.Attributes.GetNamedItem(CommonMessagingXml.Code).Value;
						message.message = warningsNode.Attributes.GetNamedItem(CommonMessagingXml.Value).Value;
						message.level = warningsNode.Attributes.GetNamedItem(CommonMessagingXml.Level).Value;
						results.warningMessages.Add(message);

						if (warningsNode != node.FirstChild)
						{
							results.allWarningsString += "\r";
						}

						results.allWarningsString += warningsNode.Attributes.GetNamedItem(CommonMessagingXml.Value).Value;
					}
				}
				else
				{
					// Any status other than "failed" with no Warnings element counts as OK.
					results.status = CommonServiceStatus.OK;
				}
			}
			
			return results.status;
		}

		#endregion

		#region Protected GetRecapPath

		/// <summary>
		/// Returns the Name attribute of the first Recap element, or an empty string when the reply
		/// has none.
		/// </summary>
		protected string GetRecapPath(string retxml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(retxml);
			
			XmlNode node = doc.SelectSingleNode(@"//" + CommonMessagingXml.Recap);
			string recapPath = "";
			if (node != null)
			{
                recapPath = node.Attributes.GetNamedItem(CommonMessagingXml.Name).Value;
			}

			return recapPath;
		}

		#endregion

		#region private methods

		/// <summary>
		/// The connection's Database becomes the DataConnection URL in the descriptor that SetMtd
		/// builds.
		/// </summary>
		private void _Init()
		{
			_info = (AccountingConnectionInfo)CurrentConnectionInfo.GetAccountingInfo();
			_dataFolder = _info.Database;
		}

		private void _HandleError(DataColumnChangeEventArgs e, CommonServiceResults results)
		{
			Exception errorException = _BuildErrorException(e, results.allErrorsString);
			_HandleError(errorException);
		}

		private void _HandleError(CommonServiceResults results)
		{
			Exception errorException = _BuildErrorException(results.allErrorsString);
			_HandleError(errorException);
		}

		/// <summary>
		/// Sends the validation first and then rethrows, so ProcessStatus never returns normally on
		/// an error.
		/// </summary>
		private void _HandleError(Exception exception)
		{
			_session.SendValidation(exception);

			throw exception;
		}

		private void _HandleWarning(DataColumnChangeEventArgs e, CommonServiceResults results)
		{
			Exception errorException = _BuildErrorException(e, results.allErrorsString);
			Exception warningException = _BuildWarningException(e, results.allWarningsString);
			_HandleWarning(errorException, warningException);
		}

		private void _HandleWarning(CommonServiceResults results)
		{
			Exception errorException = _BuildErrorException(results.allErrorsString);
			Exception warningException = _BuildWarningException(results.allWarningsString);
			_HandleWarning(errorException, warningException);
		}

		/// <summary>
		/// The session receives the warning exception and returns a response string, which is
		/// parsed into a MessageResponseCollection.
		/// </summary>
		private void _HandleWarning(Exception errorException, Exception warningException)
		{
			string response = _session.SendWarning(warningException);
			MessageResponseCollection mrc = new MessageResponseCollection(response);
		}

		/// <summary>
		/// DataRowAction.Nothing attaches the message to the event's row and column name.
		/// </summary>
		private Exception _BuildErrorException(DataColumnChangeEventArgs e, string message)
		{
			return new RowColumnException(e.Row, e.Column.ColumnName, message, DataRowAction.Nothing);
		}

		private Exception _BuildWarningException(DataColumnChangeEventArgs e, string message)
		{
			return new RowColumnException(e.Row, e.Column.ColumnName, message, DataRowAction.Nothing, RowColumnException.MessageType.Warning);
		}

		/// <summary>
		/// Without row context the message is the only content, for errors and warnings alike.
		/// </summary>
		private Exception _BuildErrorException(string message)
		{
			return new Exception(message);
		}

		private Exception _BuildWarningException(string message)
		{
			return new Exception(message);
		}

		#endregion

		#region data members

		protected IMessageBoard messageBoard;

        /// <summary>
        /// Replaced by every SetMtd call.
        /// </summary>
        [CLSCompliant(false)]
        protected MessageTypeDescriptor mtd;

		protected XmlTextWriter writer;

		private AccountingConnectionInfo _info;
		private string _dataFolder;
        /// <summary>
        /// Set by InitMessageBoard so the board is built only once per instance.
        /// </summary>
        private bool _messageBoardInitialized = false;

        private DataAccessor _dataAccessor;
		/// <summary>
		/// Overwritten by each ProcessStatus call and read by the error and warning handlers.
		/// </summary>
		private Sage.AOF.TaskSession _session;

		private string _libraryLicenseName;
		private string _libraryLicenseId;
		private string _routingCatalog;
		private const string _mtdMessageTemplate = @"<MessageTypeDescriptor MessageId='{0}' MustHaveTarget='true'><DataConnection URL= '{1}'/><LibraryLicense Name='{2}' ID='{3}'/><Security UID='{4}' Password='{5}'/></MessageTypeDescriptor>";

		#endregion
	}

	/// <summary>
	/// Holds the fixed names that the reply parser looks up; the private constructor prevents
	/// instances, and Succeeded and Failed are lower case because the status comparison is
	/// case-sensitive.
	/// </summary>
	public sealed class CommonMessagingXml
	{
		private CommonMessagingXml() { }

		public static string Message
		{
			get
			{
				return "Message";
			}
		}

		public static string Recap
		{
			get
			{
				return "Recap";
			}
		}

		public static string Name
		{
			get
			{
				return "Name";
			}
		}

		public static string Description
		{
			get
			{
				return "Description";
			}
		}

		public static string MessageResponse
		{
			get
			{
				return "MessageResponse";
			}
		}

		public static string Status
		{
			get
			{
				return "Status";
			}
		}

		public static string Succeeded
		{
			get
			{
				return "succeeded";
			}
		}

		public static string Failed
		{
			get
			{
				return "failed";
			}
		}

		public static string Errors
		{
			get
			{
				return "Errors";
			}
		}

		public static string Error
		{
			get
			{
				return "Error";
			}
		}

        public static string Code
        {
            get
            {
                return "Code";
            }
        }

		public static string Warnings
		{
			get
			{
				return "Warnings";
			}
		}

		public static string Warning
		{
			get
			{
				return "Warning";
			}
		}

		public static string Value
		{
			get
			{
				return "Value";
			}
		}

		public static string Level
		{
			get
			{
				return "Level";
			}
		}
	}
}
