// Stand-in for the CRE business services (Sage.Business.CRE): formatting of custom-field values
// by the field code sections of the folder's system data, and the data folder's company.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using Sage.Data.CRE;

namespace Sage.Business.CRE
{
	/// <summary>
	/// A formatted column holds sections of a field code (FormattedColumns of the system data); each
	/// section has a length and the separator written after it. A section number of several digits
	/// names those sections together, unformatted.
	/// </summary>
	public class FormattingService
	{
		private DataTable _sections;

		public void Refresh() { _sections = null; }

		private DataTable Sections
		{
			get
			{
				if (_sections == null)
				{
					_sections = SystemData.Query("SELECT FieldCode, Section, Length, Separator FROM FieldCodeSections WHERE Length > 0 ORDER BY FieldCode, Section");
				}
				return _sections;
			}
		}

		/// <summary>The configured sections of a field code among the given digits, in order.</summary>
		private List<DataRow> SectionsOf(int fieldCode, string sectionDigits)
		{
			List<DataRow> rows = new List<DataRow>();
			foreach (DataRow row in Sections.Rows)
			{
				if (Convert.ToInt32(row["FieldCode"]) == fieldCode && sectionDigits.IndexOf(row["Section"].ToString()) >= 0)
				{
					rows.Add(row);
				}
			}
			return rows;
		}

		private List<DataRow> SectionsOf(string tableName, string fieldName, out int fieldCode)
		{
			DataTable column = SystemData.Query("SELECT FieldCode, Sections FROM FormattedColumns WHERE TableName = @table AND FieldName = @field", "@table", tableName, "@field", fieldName);
			if (column.Rows.Count == 0)
			{
				throw new ArgumentException(tableName + "." + fieldName + " is not a formatted column.");
			}
			fieldCode = Convert.ToInt32(column.Rows[0]["FieldCode"]);
			return SectionsOf(fieldCode, column.Rows[0]["Sections"].ToString());
		}

		private static string Unformat(List<DataRow> sections, string value)
		{
			foreach (DataRow section in sections)
			{
				string separator = section["Separator"].ToString();
				if (separator.Length > 0) value = value.Replace(separator, "");
			}
			return value;
		}

		/// <summary>The parts of an unformatted value, by section number.</summary>
		private static Dictionary<string, string> Split(List<DataRow> sections, string value)
		{
			Dictionary<string, string> parts = new Dictionary<string, string>();
			value = Unformat(sections, value);
			int start = 0;
			foreach (DataRow section in sections)
			{
				int length = Math.Min(Convert.ToInt32(section["Length"]), Math.Max(0, value.Length - start));
				parts[section["Section"].ToString()] = value.Substring(start, length);
				start += length;
			}
			return parts;
		}

		private static string Select(List<DataRow> sections, string value, int section)
		{
			Dictionary<string, string> parts = Split(sections, value);
			StringBuilder result = new StringBuilder();
			foreach (char digit in section.ToString())
			{
				string part;
				if (parts.TryGetValue(digit.ToString(), out part)) result.Append(part);
			}
			return result.ToString();
		}

		public string GetSection(string tableName, string fieldName, int section, string value)
		{
			int fieldCode;
			return Select(SectionsOf(tableName, fieldName, out fieldCode), value, section);
		}

		public string GetSectionByFieldCodeAndSectionNumber(int fieldCode, int sourceSections, int section, string value)
		{
			return Select(SectionsOf(fieldCode, sourceSections.ToString()), value, section);
		}

		public string FormatText(string tableName, string fieldName, string value)
		{
			int fieldCode;
			List<DataRow> sections = SectionsOf(tableName, fieldName, out fieldCode);
			Dictionary<string, string> parts = Split(sections, value);
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < sections.Count; i++)
			{
				string part = parts[sections[i]["Section"].ToString()];
				if (part.Length == 0) break;
				if (i > 0) result.Append(sections[i - 1]["Separator"]);
				result.Append(part);
			}
			return result.ToString();
		}

		public string UnformatText(string tableName, string fieldName, string value)
		{
			int fieldCode;
			return Unformat(SectionsOf(tableName, fieldName, out fieldCode), value);
		}

		public int GetCustomLength(int fieldCode, int section)
		{
			List<DataRow> sections = SectionsOf(fieldCode, section.ToString());
			return sections.Count == 0 ? 0 : Convert.ToInt32(sections[0]["Length"]);
		}

		/// <summary>Replaces each [code] by its custom description; an unknown code stays.</summary>
		public string ReplaceDescriptions(string text)
		{
			return Regex.Replace(text, @"\[([^\]]+)\]", match =>
			{
				DataTable found = SystemData.Query("SELECT Description FROM CustomDescriptions WHERE Code = @code", "@code", match.Groups[1].Value);
				return found.Rows.Count > 0 ? found.Rows[0][0].ToString() : match.Value;
			});
		}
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

	/// <summary>The company of the data folder, from its system data.</summary>
	public class CompanyInfoServices
	{
		private class CompanyInfo : ICompanyInfo
		{
			private readonly DataRow _row;
			public CompanyInfo(DataRow row) { _row = row; }
			public string CompanyName { get { return _row["Name"].ToString(); } }
			public string Address1 { get { return _row["Address1"].ToString(); } }
			public string Address2 { get { return _row["Address2"].ToString(); } }
			public string City { get { return _row["City"].ToString(); } }
			public string State { get { return _row["State"].ToString(); } }
			public string Zip { get { return _row["Zip"].ToString(); } }
			public string Phone { get { return _row["Phone"].ToString(); } }
		}

		public ICompanyInfo GetCompanyInfo()
		{
			return new CompanyInfo(SystemData.Query("SELECT * FROM Company").Rows[0]);
		}
	}
}
