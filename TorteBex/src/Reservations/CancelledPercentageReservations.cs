/*
 * Counts reservations whose stay overlaps a date range, split by IsActive into active and
 * cancelled, and shows the cancelled share as a percentage. CancelledPercentageReservationsReport
 * sets the header and four columns and fills them from CancelledPercentageResReport. That method
 * runs one SQL statement of two COUNT subqueries and turns its single result row into one report
 * row.
 */
using System;
using System.Data;
using System.Collections.Generic;
using DatabaseHandlers;
using SBase;
using BelraBex;
using BelraBex.Structs;

namespace TorteBex.Reservations
{	
	public class CancelledPercentageReservations
	{
        // for report building
        ReportBuilder mBuilder;

		public CancelledPercentageReservations()
		{
            mBuilder = new ReportBuilder();
        }
		
		/// <summary>
		/// The two dates both filter the counts and become the report's stated period.
		/// </summary>
		public Report CancelledPercentageReservationsReport(DateTime pStartDate, DateTime pEndDate)
		{
			// header
            List<string> aHeader = new List<string>();
			aHeader.Add("Cancelled Percentage");
			aHeader.Add("This report shows the amount of cancelled reservations expressed as a percentage.");
			aHeader.Add("Percentage is worked out by dividing the amount of cancelled reservations by the total amount of reservation(Active plus Cancelled) where the arrival date falls within the user specified time period.");

			Report aReport = new Report("Cancelled Percentage",aHeader,pStartDate,pEndDate);
			
			// columns
            Report.Section aSection = mBuilder.NewSection();
			aSection.Columns.Add(mBuilder.NewColumn("Active", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
			aSection.Columns.Add(mBuilder.NewColumn("Cancelled", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            aSection.Columns.Add(mBuilder.NewColumn("Total Reservations", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
			aSection.Columns.Add(mBuilder.NewColumn("% Cancelled", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));

			aSection.Rows.AddRange(CancelledPercentageResReport(pStartDate,pEndDate));


			aReport.AddSection(aSection);

			// return report
			return aReport;
		}
		
		private List<Report.Row> CancelledPercentageResReport(DateTime pStartDate, DateTime pEndDate)
		{
            List<Report.Row> aReport = new List<Report.Row>();
 
			// A reservation counts when it departs after the start and arrives on or before the
			// end. With a range of the 1st to the 10th, a stay from the 10th to the 12th counts,
			// but one departing on the 1st does not.
			string strSQL=
				"SELECT (SELECT COUNT(*) from SdReservations where DateDepart>@StartDate AND DateArrival<=@EndDate and IsActive=" + DatabaseHandler.SQLBoolean(true) + ")," +
				"(SELECT COUNT(*) from SdReservations where DateDepart>@StartDate AND DateArrival<=@EndDate and IsActive=" + DatabaseHandler.SQLBoolean(false) + ")";
			
			decimal cancelledPercentage=0;
			
			try	
			{
                // execute sql
                List<DBParam> aParams = new List<DBParam>();
                DBParam aParam = new DBParam();
                // .Date drops the time of day, so a start of 14:30 on the 1st is compared as
                // midnight on the 1st.
                aParam.Name = "@StartDate"; aParam.DBType = DbType.DateTime; aParam.Value = pStartDate.Date; aParams.Add(aParam);
                aParam.Name = "@EndDate"; aParam.DBType = DbType.DateTime; aParam.Value = pEndDate.Date; aParams.Add(aParam);
                DataTable aResult = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(strSQL, aParams));

				// generate report				
				foreach(DataRow row in aResult.Rows)	
				{
					// row
                    Report.Row aRow = mBuilder.NewRow(-1, Report.EntityTypeEnum.NotApplicable, false, false, "", "", 0, 0);
 
					// COUNT(*) always returns a number, so both fields convert without a null
					// check.
					int aTotNbActive = System.Convert.ToInt32(row[0]);
					int aTotNbCancelled = System.Convert.ToInt32(row[1]);
					
					// cells
                    aRow.Cells.Add(mBuilder.NewCell(aTotNbActive.ToString(),-1,Report.EntityTypeEnum.NotApplicable,false,false,"","",0,BelraBex.ReportBuilder.HorizontalAlignment.Left));
                    aRow.Cells.Add(mBuilder.NewCell(aTotNbCancelled.ToString(),-1,Report.EntityTypeEnum.NotApplicable,false,false,"","",0,BelraBex.ReportBuilder.HorizontalAlignment.Left));
                    aRow.Cells.Add(mBuilder.NewCell((aTotNbActive+aTotNbCancelled).ToString(),-1,Report.EntityTypeEnum.NotApplicable, false,false,"","",0, BelraBex.ReportBuilder.HorizontalAlignment.Left));

					if((aTotNbActive+aTotNbCancelled)>0)
					{
						// The cast to decimal avoids integer division. For example, 3 cancelled
						// out of 12 gives 0.25 × 100 = 25.
						cancelledPercentage=((decimal)aTotNbCancelled/(aTotNbActive+aTotNbCancelled))*100m;
					}
					else{
						// This branch runs only when both counts are zero, so the result is 0.
						cancelledPercentage=((decimal)aTotNbCancelled/1)*100m;
					}

                    // One decimal place, e.g. 33.333… is shown as 33.3.
                    aRow.Cells.Add(mBuilder.NewCell(cancelledPercentage.ToString("0.0"), -1, Report.EntityTypeEnum.NotApplicable, false, false, "", "", 0, BelraBex.ReportBuilder.HorizontalAlignment.Left));

					aReport.Add(aRow);
				}
			}
			catch(Exception x)
			{
                // On failure the exception is logged and an empty list is returned, so the report
                // has columns but no rows.
                Utils.WriteLog(x, Utils.LogType.Exceptions);
			}

			return aReport;
		}
	}

}
