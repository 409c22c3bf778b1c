/*
 * Builds a catering forecast report with one row per day from the start date. Each row shows
 * arrivals, departures, in-house guests, vacant rooms and the number of products sold in each
 * active meal category. CateringForecastReport sets the column headers and then calls
 * CatForecastReport for the rows. That method builds a single looping SQL batch that returns one
 * SELECT per day, and it gets each day's vacant count from the active venue's reservation counts
 * per product. It then appends a totals row. Both methods walk GarletorCache.MealCategories in the
 * same order with the same IsActive filter, which keeps the headers and the cells aligned.
 */
using System;
using SBase;
using BelraBex;
using System.Collections.Generic;
using System.Data;
using DatabaseHandlers;

namespace TorteBex.FrontDesk
{
	public class CateringForecast
	{
		/// <summary>
		/// Created once in the constructor and used by both methods to make the section, columns,
		/// rows and cells.
		/// </summary>
		ReportBuilder mBuilder;

		public CateringForecast()
		{
			this.mBuilder = new ReportBuilder();
		}

		/// <summary>
		/// Builds a report with one section: a date column, four fixed count columns, then one
		/// column per active meal category in cache order. CatForecastReport must emit its cells in
		/// exactly this order.
		/// </summary>
		public Report CateringForecastReport(DateTime pStartDate, DateTime pEndDate)
		{
			int mealCatCount = 0;
			List<string> details = new List<string>();
			details.Add("Catering Forecast");
			details.Add("This report shows a breakdown of arrivals, departures, inhouse guests, vacant rooms and " +
				"products sold per meal category per day inbetween the user selected period.");
			details.Add("Items are sorted according to the all transactions effective dates.");
			Report report = new Report("Catering Forecast", details, pStartDate, pEndDate);
			Report.Section section = this.mBuilder.NewSection();
			section.Columns.Add(this.mBuilder.NewColumn("Effective Date", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.taLeft));
			section.Columns.Add(this.mBuilder.NewColumn("Arrivals", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.taLeft));
			section.Columns.Add(this.mBuilder.NewColumn("Departures", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.taLeft));
			section.Columns.Add(this.mBuilder.NewColumn("InHouse", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.taLeft));
			section.Columns.Add(this.mBuilder.NewColumn("Vacant", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.taLeft));

			// This uses the same filter and order as the meal subqueries in CatForecastReport, so
			// the Nth meal header lines up with the Nth meal count read back from the query.
			foreach (GarletorMealCategory mealCat in GarletorCache.MealCategories)
			{
				if (mealCat.IsActive)
				{
					section.Columns.Add(this.mBuilder.NewColumn(mealCat.Description, true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.taLeft));
					mealCatCount += 1;
				}
			}

			section.Rows.AddRange(CatForecastReport(pStartDate, pEndDate));
			report.AddSection(section);
			return report;
		}

		/// <summary>
		/// Runs one SQL batch and turns every returned day into a row, then adds a totals row. On
		/// any exception the error is logged and the rows built so far are returned.
		/// </summary>
		private List<Report.Row> CatForecastReport(DateTime pStartdate, DateTime pEndDate)
		{
			List<Report.Row> rowList = new List<Report.Row>();
			int days = 0;
			DateTime temp = DateTime.Today;
			int iCol;
			string mealCatAndArr = "";
			int arrivals = 0,
				departures = 0,
				inHouse = 0;
			int totalArrivals = 0,
				totalDepartures = 0,
				totalInHouse = 0;
			int mealcount = 0;
			// This tells how many meal-count columns follow the three reservation counts in each
			// result row.
			foreach (GarletorMealCategory cat in GarletorCache.MealCategories)
			{
				if (cat.IsActive)
				{
					mealcount += 1;
				}
			}
			// The batch runs @tempDaysCount SELECTs, advancing @Date1 one day each time. Every
			// count skips inactive and no-show reservations, other venues and status ID 5.
			// In-house uses strict comparisons on both dates, so guests arriving or departing on
			// @Date1 are not counted as in-house.
			mealCatAndArr = "DECLARE @count AS int " +
							"SET @count=0 " +
							"WHILE (@count < @tempDaysCount) " +
							"BEGIN " +
							"SELECT @Date1," +
							"(select COUNT(*) " +
								//Arrivals
								"FROM SdReservations (NOLOCK) " +
								"WHERE " +
								"SdReservations.IsActive= " + DatabaseHandler.SQLBoolean(true) + " AND " +
								"SdReservations.NoShow= " + DatabaseHandler.SQLBoolean(false) + " AND " +
								"SdReservations.VenueID= " + GarletorCache.ActiveVenue.VenueID.ToString() + " AND " +
								"SdReservations.DateArrival=@Date1 AND " +
								"SdReservations.ReservationStatusID<>5) AS Arrivals, " +
							"(select COUNT(*) " +
								//Departures
								"FROM SdReservations (NOLOCK) " +
								"WHERE " +
								"SdReservations.IsActive= " + DatabaseHandler.SQLBoolean(true) + " AND " +
								"SdReservations.NoShow= " + DatabaseHandler.SQLBoolean(false) + " AND " +
								"SdReservations.VenueID= " + GarletorCache.ActiveVenue.VenueID.ToString() + " AND " +
								"SdReservations.ReservationStatusID<>5 AND " +
								"SdReservations.DateDepart=@Date1) AS Depatures, " +
							"(select COUNT(*) " +
								//In-House
								"FROM SdReservations (NOLOCK) " +
								"WHERE " +
								"SdReservations.IsActive= " + DatabaseHandler.SQLBoolean(true) + " AND " +
								"SdReservations.NoShow= " + DatabaseHandler.SQLBoolean(false) + " AND " +
								"SdReservations.VenueID= " + GarletorCache.ActiveVenue.VenueID.ToString() + " AND " +
										"SdReservations.DateDepart>@Date1 AND SdReservations.DateArrival < @Date1 AND " +
										"SdReservations.ReservationStatusID<>5) AS Inhouse,";
			foreach (GarletorMealCategory cat in GarletorCache.MealCategories)
			{
				if (cat.IsActive)
				{
					// Counts uncancelled transactions effective from midnight of @Date1 up to, but
					// not including, the next midnight, whose product is in this meal category.
					// Each subquery ends with a comma so the next one can follow.
					mealCatAndArr = mealCatAndArr +
						" (select COUNT(*) " +
							"FROM SdTransactions " +
							"INNER JOIN GarletorProducts (NOLOCK) ON (SdTransactions.ProductID = GarletorProducts.ProductID) " +
							"WHERE " +
							"SdTransactions.DateEffective>=@Date1 AND SdTransactions.DateEffective<DATEADD(DAY,1,@Date1) AND " +
							"SdTransactions.ProductID IS NOT NULL AND SdTransactions.Cancel_TransactionID IS NULL AND " +
							"GarletorProducts.MealCategoryID IS NOT NULL AND GarletorProducts.MealCategoryID = " + cat.MealCategoryID.ToString() + " " +
						"),";
				}
			}
			//remove last ,
			mealCatAndArr = mealCatAndArr.Remove(mealCatAndArr.Length - 1);
			// The comma removed above is normally the one after the last meal subquery. With no
			// active categories it is the comma after Inhouse, and the SELECT still ends cleanly
			// before SET.
			mealCatAndArr = mealCatAndArr +
							" SET @count = @count + 1; " +
							"set @Date1 = DATEADD(DAY,1,@Date1) " +
							"set @Date2 = DATEADD(DAY,1,@Date1) " +
							"END";
			// For example, a start of the 1st and an end of the 4th, both at midnight, gives 3, so
			// the days run from the 1st to the 3rd. Equal dates still give one day.
			var tempSearchDays = (pEndDate - pStartdate).Days;
			days = tempSearchDays == 0 ? 1 : tempSearchDays;

			try
			{
				List<Structs.DBParam> paramList = new List<Structs.DBParam>();
				paramList.Add(new Structs.DBParam
				{
					Name = "@tempDaysCount",
					DBType = DbType.Int32,
					Value = days
				});
				paramList.Add(new Structs.DBParam
				{
					Name = "@Date1",
					DBType = DbType.DateTime,
					Value = pStartdate.Date
				});
				paramList.Add(new Structs.DBParam
				{
					Name = "@Date2",
					DBType = DbType.DateTime,
					Value = pEndDate.Date
				});

				Report.Row row;
				DataSet data = null;
				int vacantCounter = 0;
				data = HelperClass.GetDataSet2(mealCatAndArr, paramList);
				if (data != null)
				{
					// Each loop pass's SELECT comes back as its own table, so the days are read
					// table by table.
					foreach (DataTable item in data.Tables)
					{
						foreach (DataRow DR in item.Rows)
						{
							row = mBuilder.NewRow();
							iCol = 0;
							// iCol advances through date, arrivals, departures and in-house,
							// leaving it on the first meal count for the loop below.
							temp = Utils.SQLObjectGetDateTime(DR[iCol++]);

							arrivals = Utils.SQLObjectGetId(DR[iCol++]);
							departures = Utils.SQLObjectGetId(DR[iCol++]);
							inHouse = Utils.SQLObjectGetId(DR[iCol++]);

							totalArrivals += arrivals;
							totalDepartures += departures;
							totalInHouse += inHouse;

							// Vacant counts active accommodation products with no reservation that
							// night. The list is matched to GarletorCache.Products by position,
							// and indexes past the product list are skipped.
							List<int> list = GarletorCache.ActiveVenue
										 .CountReservationsOnAllProducts(temp, temp.AddDays(1d), "", "", -1);
							if (list != null)
							{
								for (int iProd = 0; iProd < list.Count; iProd++)
								{
									if (iProd < GarletorCache.Products.Count)
									{
										int productId = GarletorCache.Products[iProd].ProductID;
										if (list[iProd] == 0 && GarletorCache.IsAccommodation(productId) && GarletorCache.Products[iProd].IsActive)
										{
											vacantCounter += 1;
										}

									}
								}
							}
							// The vacant cell is placed between in-house and the meal counts to
							// match the header order. Its value comes from the product counts, not
							// from the query row.
							row.Cells.Add(mBuilder.NewCell(temp.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
							row.Cells.Add(mBuilder.NewCell(arrivals.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
							row.Cells.Add(mBuilder.NewCell(departures.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
							row.Cells.Add(mBuilder.NewCell(inHouse.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
							row.Cells.Add(mBuilder.NewCell(vacantCounter.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
							for (int iMeal = 0; iMeal < mealcount; iMeal++)
							{
								row.Cells.Add(mBuilder.NewCell(Utils.SQLObjectGetId(DR[iCol++]).ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
							}
							// Reset so that the next day's vacant total starts from zero.
							vacantCounter = 0;
							rowList.Add(row);
						}
					}
				}

				// The totals row sums only arrivals, departures and in-house, so it has no vacant
				// or meal cells.
				row = mBuilder.NewRow(isSubTotal: true);
				rowList.Add(row);
				//Totals row
				row.Cells.Add(mBuilder.NewCell("Totals", -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
				row.Cells.Add(mBuilder.NewCell(totalArrivals.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
				row.Cells.Add(mBuilder.NewCell(totalDepartures.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
				row.Cells.Add(mBuilder.NewCell(totalInHouse.ToString(), -1, Report.EntityTypeEnum.None, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.taLeft));
			}
			catch (Exception ex)
			{
				// The exception is logged here instead of thrown, so the caller still receives a
				// list.
				Utils.WriteLog(ex, Utils.LogType.taError);
			}
			return rowList;
		}
	}
}
