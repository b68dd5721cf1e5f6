using System;
using Sage.Diagnostics;
using Sage.UI.AppShell;
using Interop.tsObjectFactory;
using Interop.tsDataConnection;
using Interop.tsGoldControlFile;

namespace Sage.CRE.Business.GL.Desktop
{
	/// <summary>
	/// Task Policy implementation. This Progid will be of the form "Product.Component.sitePolicy" for all site specific policies.
	/// </summary>
	public class GLControlFilePolicyBase : BasicPolicyWithInfo
	{
		private readonly string	DEVELOPER_ID		= "YOUR-DEVELOPER-ID";

		public static readonly string CONTROL_FILE_INFO_ELEMENT = "ControlFileInfo";
		public static readonly string METHOD_ATTRIBUTE			= "Method";
		public static readonly string FIELD_CODE_ATTRIBUTE		= "FieldCode";
		public static readonly string COMPARE_VALUE_ATTRIBUTE	= "CompareValue";
		public static readonly string DEFAULT_COMPARE_VALUE		= "0";
		protected static readonly string DATAFOLDER_KEY			= "DataFolder";
		protected static readonly string UID_KEY				= "UserID";
		protected static readonly string PASSWORD_KEY			= "Password";

		private string m_strMethod			= null;
		private string m_strFieldCode		= null;
		// data folder
		private string	m_strDataFolder		= null;
		// User id
		private string	m_strUid			= null;
		// Password
		private string	m_strPassword		= null;
		private	string	m_strCompareValue	= DEFAULT_COMPARE_VALUE;

		private int		m_methodIdx			= -1;
		private int		m_fieldCodeIdx		= -1;
		private int		m_compareValueIdx	= -1;
		private bool	m_bLastPolicyVal	= false;

		public GLControlFilePolicyBase() : base(CONTROL_FILE_INFO_ELEMENT)
		{
			m_methodIdx			= AttributeList.Add(new RequiredPolicyAttribute(METHOD_ATTRIBUTE));
			m_fieldCodeIdx		= AttributeList.Add(new RequiredPolicyAttribute(FIELD_CODE_ATTRIBUTE));
			m_compareValueIdx	= AttributeList.Add(new OptionalPolicyAttribute(COMPARE_VALUE_ATTRIBUTE, DEFAULT_COMPARE_VALUE));
		}

		/// <summary>
		/// Get the control file method.
		/// </summary>
		protected string Method
		{
			get
			{
				return m_strMethod;
			}
		}

		/// <summary>
		///  Get and set the data folder.
		/// </summary>
		protected string DataFolder
		{
			set 
			{
				m_strDataFolder = value;
			}
			get 
			{
				return m_strDataFolder;
			}
		}

		/// <summary>
		/// This method is used to initialize this policy implementation from an XML string.
		/// </summary>
		/// <param name="appshell">IAppShell interface.</param>
		/// <param name="xmlInfo">XML string.</param>
		public override void DoInitializeFromXml(IAppShell appshell, string xmlInfo)
		{
			base.DoInitializeFromXml(appshell, xmlInfo);

			// Runs after the base has parsed the XML, so the attribute values are filled; the
			// optional compare value falls back to "0".
			m_strMethod		= ((PolicyAttributeBase)AttributeList[m_methodIdx]).Value;
			m_strFieldCode	= ((PolicyAttributeBase)AttributeList[m_fieldCodeIdx]).Value;
			m_strCompareValue = ((PolicyAttributeBase)AttributeList[m_compareValueIdx]).Value;

			// User id and password are read only when a data folder is present; otherwise they
			// stay null.
			if(AppShellContainsData(DATAFOLDER_KEY))
			{
				DataFolder = AppShellData(DATAFOLDER_KEY);

				if(AppShellContainsData(UID_KEY))
				{
					m_strUid = AppShellData(UID_KEY);
				}

				if(AppShellContainsData(PASSWORD_KEY))
				{
					m_strPassword = AppShellData(PASSWORD_KEY);
				}
			}
		}

		/// <summary>
		/// Log problems reading the control file to the event log.
		/// </summary>
		private void LogProblems(Exception error)
		{
			string logMessage;

			logMessage = String.Format("Unable to get {0} from control file", m_strMethod);
			// A null error and a real exception are written under different event source names.
			if (error == null)
			{
				EventLogger.WriteMessage("Task Control File policy", 
					logMessage, MessageType.Warning);
			}
			else
			{
				logMessage = String.Format("{0}\n{1}", logMessage, error.Message);
				EventLogger.WriteMessage("Control File setting policy", 
					logMessage, MessageType.Warning);
			}
		}

		/// <summary>
		/// This method returns the policy value.
		/// </summary>
		/// <returns>
		/// True/False depending on implementation.
		/// </returns>
		protected override bool PolicyValue()
		{
			// Starts from the last good result, so a failed connection or read returns the
			// previous value instead of flipping the task off.
			bool	bResult	= m_bLastPolicyVal;

			// DataFolder must be set before evaluation; it is only filled when the shell held a
			// DataFolder value at initialization or after a data-folder change message.
			ArgumentValidator.ValidateNonNullReference(this.DataFolder, "DataFolder", "Desktop");

			try
			{
				// Get the dataconnection for the controlFile
				FactoryClass			factoryClass	= new FactoryClass();
				factoryClass.DeveloperID	= DEVELOPER_ID;
				IDataConnection			dataConn	= (IDataConnection)factoryClass.CreateObject("Timberline.GoldDataConnection.DataConnection");
				// connect to the data
				dataConn.Connect(this.DataFolder);

				// initialize the controlfile
				IControlFile					controlFile	= (IControlFile)factoryClass.CreateObject("TsGoldControlFile.ControlFile");
				IRequireDataConnection			reqDataConn	= (IRequireDataConnection)controlFile;
				reqDataConn.DataConnection = dataConn;

				ICustomDescriptions				customDescrip = (ICustomDescriptions)controlFile;

				// Any method name other than "HasSections" or "NumSections" leaves the result at
				// the last value; the comparison is case-sensitive.
				if(m_strMethod.Equals("HasSections"))
				{
					// The field code must parse as a 16-bit integer; a non-numeric or out-of-range
					// value throws, is logged, and the last value is returned.
					short	numSec = customDescrip.NumOfSections(System.Convert.ToInt16(m_strFieldCode));
					bResult = numSec > 0;
				}
				else if(m_strMethod.Equals("NumSections"))
				{
					short	numSec = customDescrip.NumOfSections(System.Convert.ToInt16(m_strFieldCode));
					// With the default compare value "0", this is true even when the field has no
					// sections; a compare value of 3 needs at least 3 sections.
					bResult = (numSec >= System.Convert.ToInt16(m_strCompareValue));
				}

				// Save the last value so that excemption cases will not break the app
				m_bLastPolicyVal = bResult;
			}
			catch(Exception error)
			{
				LogProblems(error);
			}

			return bResult;
		}

		/// <summary>
		/// Returns the policy description for this policy.
		/// </summary>
		/// <param name="turnOn"></param>
		/// <returns></returns>
		public override string GetPolicyDescription(bool turnOn)
		{
			return String.Format("- Result of TS Control File {0}", m_strMethod);
		}
	}
}
