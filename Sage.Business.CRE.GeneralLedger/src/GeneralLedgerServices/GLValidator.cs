/*
 * Builds small XML requests that ask the general-ledger side whether an accounting date lies in an
 * account's calendar or whether an account exists, sends them through the inherited message board,
 * and turns each reply into a status and results. Each validation call first selects the method
 * descriptor with SetMtd, then writes the request into a fresh string buffer through the inherited
 * writer field. It sends mtd.Xml with that text to SendMessage and hands the reply to
 * ProcessReturnXML. Callers share one instance obtained from Instance.
 */
using System;
using System.IO;
using System.Xml;
using parCommonServices = Sage.Business.CRE.GeneralLedger.CommonServices;
using parGLCommonServices = Sage.Business.CRE.GeneralLedger.GLCommonServices;

namespace Sage.Business.CRE.GeneralLedger.GeneralLedgerServices 
{
  public class GLValidator : parGLCommonServices.GLCommonService
  {
    #region Attributes

    /// <summary>
    /// The one shared object, created lazily by Instance.
    /// </summary>
    private static GLValidator _instance;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Protected, so code outside the class hierarchy gets the object through Instance rather than
    /// new.
    /// </summary>
    protected GLValidator()
    {

    }

    #endregion

    #region Public Methods

    public static GLValidator Instance()
    {
      // The first call builds the object; every later call returns that same object.
      if (_instance == null)
      {
        _instance = new GLValidator();
      }
      return _instance;
    }

    /// <summary>
    /// Validate if an accounting date is in the calendar
    /// </summary>
    /// <param name="date">The accounting date</param>
    /// <param name="account">The account for the calendar</param>
    /// <param name="results">Contains the returns of the method</param>
    /// <returns>success or error details</returns>
    public parCommonServices.CommonServiceStatus ValidateAccountingDate(DateTime date, string account,
                                                                        ref parCommonServices.CommonServiceResults results)
    {
      // Must run before SendMessage, since the mtd.Xml passed there comes from this selection.
      SetMtd(parGLCommonServices.GlMessagingXml.ValidateAccountingDate);
      var stringWriter = new StringWriter();
      writer = new XmlTextWriter(stringWriter);

      // A fixed pattern, so 5 March 2024 is sent as "2024-03-05".
      string acDate = date.ToString(@"yyyy-MM-dd");

      writer.WriteStartElement(parCommonServices.CommonMessagingXml.Message);
      writer.WriteStartElement(parGLCommonServices.GlMessagingXml.ValidateAccountingDate);
      writer.WriteAttributeString(parGLCommonServices.GlMessagingXml.Date, acDate);
      // The account travels in the Prefix attribute of the request element itself.
      writer.WriteAttributeString(parGLCommonServices.GlMessagingXml.Prefix, account);
      writer.WriteEndElement();
      writer.WriteEndElement();

      var xml = stringWriter.ToString();

      var ret = messageBoard.SendMessage(mtd.Xml, xml);

      return ProcessReturnXML(ret, ref results);
    }

    /// <summary>
    /// If the account is a valid account, meaning it exists.
    /// </summary>
    /// <param name="account">GL account</param>
    /// <param name="results">Contains the returns of the method</param>
    /// <returns>success or error details</returns>
    public parCommonServices.CommonServiceStatus ValidateAccount(string account, ref parCommonServices.CommonServiceResults results)
    {
      SetMtd(parGLCommonServices.GlMessagingXml.ValidateAccounts);

      var stringWriter = new StringWriter();
      writer = new XmlTextWriter(stringWriter);

      writer.WriteStartElement(parCommonServices.CommonMessagingXml.Message);
      writer.WriteStartElement(parGLCommonServices.GlMessagingXml.ValidateAccounts);
      // Unlike the date request, the account sits in a nested child element, in its Value
      // attribute.
      writer.WriteStartElement(parGLCommonServices.GlMessagingXml.Account);
      writer.WriteAttributeString(parCommonServices.CommonMessagingXml.Value, account);
      writer.WriteEndElement();
      writer.WriteEndElement();
      writer.WriteEndElement();

      var xml = stringWriter.ToString();

      var ret = messageBoard.SendMessage(mtd.Xml, xml);

      return ProcessReturnXML(ret, ref results);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion

    #region Private Methods

    private bool disposed;

    private void Dispose(bool disposing)
    {
      if (!disposed)
      {
      }

      // Set on every call, so a repeated Dispose finds the flag already true.
      disposed = true;
    }

    #endregion
  }
}
