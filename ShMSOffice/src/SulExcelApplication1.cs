namespace ShMSOffice
{
	/// <summary>
	/// The workbook writer of the desktop's forms; the same one-sheet writer as ClosedXML.
	/// </summary>
	public class SulExcelApplication1 : ClosedXML
	{
		public SulExcelApplication1(string pSheetName) : base(pSheetName)
		{
		}
	}
}
