using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using ClosedXML.Excel;

namespace ShMSOffice
{
	/// <summary>
	/// One worksheet of a workbook built with the ClosedXML package. Rows and columns count from 1.
	/// </summary>
	public class ClosedXML
	{
		private readonly XLWorkbook mWorkbook;
		private readonly IXLWorksheet mSheet;

		public ClosedXML(string pSheetName)
		{
			mWorkbook = new XLWorkbook();
			mSheet = mWorkbook.Worksheets.Add(pSheetName);
		}

		/// <summary>
		/// Excel's number format for amounts: the current culture's currency symbol, thousands
		/// separators and two decimals.
		/// </summary>
		public string getCurrencyFormat()
		{
			return "\"" + CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol.Replace("\"", "") + "\" #,##0.00";
		}

		public void setColFontSize(int pCol, int pSize)
		{
			mSheet.Column(pCol).Style.Font.FontSize = pSize;
		}

		public void setColWidth(int pCol, int pWidth)
		{
			mSheet.Column(pCol).Width = pWidth;
		}

		public void setColFormat(int pCol, string pFormat)
		{
			mSheet.Column(pCol).Style.NumberFormat.Format = pFormat;
		}

		public void setColAlignment(int pCol, HorizontalAlignment pAlignment)
		{
			mSheet.Column(pCol).Style.Alignment.Horizontal = pAlignment == HorizontalAlignment.Right ? XLAlignmentHorizontalValues.Right
				: pAlignment == HorizontalAlignment.Center ? XLAlignmentHorizontalValues.Center : XLAlignmentHorizontalValues.Left;
		}

		public void setRowFontBold(int pRow)
		{
			mSheet.Row(pRow).Style.Font.Bold = true;
		}

		public void setRowFontSize(int pRow, int pSize)
		{
			mSheet.Row(pRow).Style.Font.FontSize = pSize;
		}

		public void setCellValue(int pRow, int pCol, string pValue)
		{
			mSheet.Cell(pRow, pCol).SetValue(pValue);
		}

		public void setCellValue(int pRow, int pCol, decimal pValue)
		{
			mSheet.Cell(pRow, pCol).SetValue(pValue);
		}
	
		/// <summary>
		/// Excel can't be opened here: the workbook is saved in the temp folder, named after its
		/// sheet and the time, and its path is written to the console.
		/// </summary>
		public void showExcel()
		{
			string lFile = Path.Combine(Path.GetTempPath(), mSheet.Name + DateTime.Now.ToString(" yyyyMMdd-HHmmss-fff") + ".xlsx");
			mWorkbook.SaveAs(lFile);
			Console.WriteLine("Workbook saved to " + lFile);
		}
	}
}
