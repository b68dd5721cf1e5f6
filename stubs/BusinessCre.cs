// Stand-in for the CRE business services (Sage.Business.CRE): formatting of custom-field values
// and the data folder's company information.
using System;

namespace Sage.Business.CRE
{
	public class FormattingService
	{
		public void Refresh() { }

		public string GetSection(string tableName, string fieldName, int section, string value) { throw NotHere(); }
		public string GetSectionByFieldCodeAndSectionNumber(int fieldCode, int sourceSections, int section, string value) { throw NotHere(); }
		public string FormatText(string tableName, string fieldName, string value) { throw NotHere(); }
		public string UnformatText(string tableName, string fieldName, string value) { throw NotHere(); }
		public int GetCustomLength(int fieldCode, int section) { throw NotHere(); }
		public string ReplaceDescriptions(string text) { throw NotHere(); }

		private static Exception NotHere() { return new NotSupportedException("Field code sections are not read yet."); }
	}

	public interface ICompanyInfo
	{
		string CompanyName { get; }
		string Address1 { get; }
		string Address2 { get; }
		string City { get; }
		string State { get; }
		string Zip { get; }
		string Phone { get; }
	}

	public class CompanyInfoServices
	{
		public ICompanyInfo GetCompanyInfo() { throw new NotSupportedException("Company information is not read yet."); }
	}
}
