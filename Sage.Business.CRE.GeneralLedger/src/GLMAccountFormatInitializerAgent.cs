/*
 * Fills the first row of the account format table in GLData with the character lengths of the
 * account sections. Those lengths come from the CSLEN values of rows 1 to 5 in the Sections table.
 * ALEN, BLEN and CLEN are cumulative, adding one separator character between sections, while BSLEN
 * and SUFLEN each take a single section. The row is also marked as CREATED.
 */
using System;
using System.ComponentModel;
using System.Data;
using Sage.AOF;
using Sage.CRE.GeneralLedger.Public;

namespace Sage.Business.CRE.GeneralLedger
{
	[
	Category("General Ledger Business-tier Agents"),
	Description("Initializes the GLM header with the current account format")
	]
	public class GLMAccountFormatInitializerAgent : Agent
	{
		protected override void OnActivate()
		{
			DataSet data = (DataSet)this.workingSet.GetValue("GLData");

			// Get our tables and a few important rows
			DataTable dtFormat = data.Tables[GLServiceConstants.AccountFormatTableName];
			DataTable dtSections = data.Tables["Sections"];
			// Only the first row returned by each Select is read later, and an empty result
			// contributes nothing.
			DataRow[] rows1 = dtSections.Select("SECTION=1");
			DataRow[] rows2 = dtSections.Select("SECTION=2");
			DataRow[] rows3 = dtSections.Select("SECTION=3");
			DataRow[] rows4 = dtSections.Select("SECTION=4");
			DataRow[] rows5 = dtSections.Select("SECTION=5");

			// Grab the edit data row from the data set
			DataRow row = dtFormat.Rows[0];

			// And update its values
			if ( row != null)
			{
				row["CREATED"] = true;
				SetLengthValueFromSectionRow(row, "ALEN", rows1);
				// With section lengths 2, 3 and 4, ALEN becomes 2, BLEN 3+1+2 = 6 and CLEN
				// 4+1+3+1+2 = 11.
				SetLengthValueFromSectionRow(row, "BLEN", rows2, rows1);
				SetLengthValueFromSectionRow(row, "CLEN", rows3, rows2, rows1);
				SetLengthValueFromSectionRow(row, "BSLEN", rows4);
				SetLengthValueFromSectionRow(row, "SUFLEN", rows5);
			}
		}

		private static void SetLengthValueFromSectionRow(DataRow row, string strCol, DataRow[] sectionRows)
		{
			SetLengthValueFromSectionRow(row, strCol, sectionRows, null, null);
		}

		private static void SetLengthValueFromSectionRow(DataRow row, string strCol, DataRow[] sectionRows1, DataRow[] sectionRows2)
		{
			SetLengthValueFromSectionRow(row, strCol, sectionRows1, sectionRows2, null);
		}

		private static void SetLengthValueFromSectionRow(DataRow row, string strCol, DataRow[] sectionRows1, DataRow[] sectionRows2, DataRow[] sectionRows3)
		{
			byte iLen = 0;
			if ( sectionRows1 != null && sectionRows1.Length > 0 )
			{
				if ( System.Type.GetType("System.DBNull") != sectionRows1[0]["CSLEN"].GetType() )
					iLen += Convert.ToByte(sectionRows1[0]["CSLEN"]);
			}

			// Later sections are added only when the running length is already above zero. A null
			// or zero first section therefore leaves the total at 0, and a null CSLEN adds neither
			// its length nor a separator.
			if ( iLen > 0 && sectionRows2 != null && 0 < sectionRows2.Length )
			{
				if ( System.Type.GetType("System.DBNull") != sectionRows2[0]["CSLEN"].GetType() )
				{
					iLen++; // For the separator
					iLen += Convert.ToByte(sectionRows2[0]["CSLEN"]);
				}
			}

			if ( iLen > 0 && sectionRows3 != null && 0 < sectionRows3.Length )
			{
				if ( System.Type.GetType("System.DBNull") != sectionRows3[0]["CSLEN"].GetType() )
				{
					iLen++; // For the separator
					iLen += Convert.ToByte(sectionRows3[0]["CSLEN"]);
				}
			}

			// The value is stored as a byte.
			row[strCol] = iLen;
		}
	}
}
