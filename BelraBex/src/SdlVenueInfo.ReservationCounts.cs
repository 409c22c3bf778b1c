#if SPMS
    using SBase = SPMS;
#endif

namespace BelraBex
{
    public partial class SdlVenueInfo
    {

        /// <summary>
        /// Saves the expiry value, trial and support flags of the venue
        /// </summary>
        /// <returns></returns>
        public bool saveSerial()
        {
            var retval = false;
            string sql;
            sql = "UPDATE SdVenues SET ExpiryValue=@ExpiryValue,IsTrail=" +
                    DatabaseHandlers.DatabaseHandler.SQLBoolean(mIsTrail) + ",SuppOpt1=" +
                    DatabaseHandlers.DatabaseHandler.SQLBoolean(mHasSupport1) + ",DisallowUpgrade=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(mDisallowUpgrade) + " WHERE VenueID=" +
                    mVenueID;
            try
            {
                using (var Db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    Db.CreateCommand(sql, null);
                    Db.AddParameter("@ExpiryValue", System.Data.DbType.String, mExpiryValue.Trim(), System.Data.ParameterDirection.Input);
                    retval = (Db.ExecuteNonQuery() == 1);
                }

                if (SdlCache.ActiveVenue != null)
                {
                    SdlCache.ActiveVenue = this; // set the active venue
                }
            }
            catch (System.Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.DataAccess);
                throw new System.Exception("Could not save Venue information for VenueID=" + mVenueID, ex);
            }
            return retval;
        }

        /// <summary>
        /// Counts the reservations with the specified status on the specified product
        /// </summary>
        /// <param name="prodID">the ProductID</param>
        /// <param name="resStatusID">the reservation status, e.g: (int)SdetReservationStatus.Confirmed</param>
        /// <param name="ignoreResID">a reservation ID to be ignored (i.e.: Check_Location_Unit)</param>
        /// <returns></returns>
        public int CountReservationStatusOnProduct(int prodID, int resStatusID, int ignoreResID)
        {
            int retval = -1;

            if (prodID <= 0 || resStatusID < 0)
            {
                return 0;
            }

            try
            {
                string sql = "SELECT COUNT(ReservationID) " +
                             "FROM SdReservations " +
                             "WHERE SdReservations.IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + " AND SdReservations.NoShow=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) +
                             " AND SdReservations.VenueID=" + VenueID +
                             " AND ProductID=" + prodID +
                             " AND ReservationStatusID=" + resStatusID +
                             " AND ReservationID<>" + ignoreResID;

                using (var Db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    Db.CreateCommand(sql, null);
                    using (var Db_read = Db.ExecuteReader())
                    {
                        if (Db_read.Read())
                        {
                            retval = Db_read.GetInt32(0);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.DataAccess);
                throw new System.Exception("Could not get reservation statuses on ProductID=" + prodID + " for ReservationStatusID=" + resStatusID, ex);
            }

            return retval;
        }

        public System.Collections.Generic.Dictionary<int, int> CountReservationsOnProduct(System.Collections.Generic.List<int> pProductIDs, System.DateTime pStartDate, System.DateTime pEndDate)
        {
            System.Collections.Generic.Dictionary<int, int> retValue = new System.Collections.Generic.Dictionary<int, int>();

            foreach (int pProductID in pProductIDs)
            {
                string startTime = pStartDate.ToString("HH:mm");
                string endTime = pEndDate.ToString("HH:mm");
                int dic = CountReservationsOnProduct(pStartDate, pEndDate, startTime, endTime, pProductID);
                retValue.Add(pProductID, dic);
            }

            return retValue;
        }

        /// <summary>
        /// Counts the reservations in the provided time interval on the specified product
        /// </summary>
        /// <param name="arrive">arrival date</param>
        /// <param name="depart">departure date</param>
        /// <param name="prodID">the ProductID</param>
        /// <returns></returns>
        public int CountReservationsOnProduct(System.DateTime arrive, System.DateTime depart, string startTime, string endTime, int prodID)
        {
            return CountReservationsOnProduct(arrive, depart, startTime, endTime, prodID, -1);
        }

        /// <summary>
        /// Counts the reservations in the provided time interval on the specified product
        /// </summary>
        /// <param name="arrive">arrival date</param>
        /// <param name="depart">departure date</param>
        /// <param name="prodID">the ProductID</param>
        /// <param name="ignoreResID">a reservation ID to be ignored</param>
        /// <returns></returns>
        public int CountReservationsOnProduct(System.DateTime arrive, System.DateTime depart, string startTime, string endTime, int prodID, int ignoreResID)
        {
            int retval = 0;
            var is24h = SdhProducts.Is24Hours(prodID);
            if (is24h && (arrive <= System.Data.SqlTypes.SqlDateTime.MinValue.Value || depart <= System.Data.SqlTypes.SqlDateTime.MinValue.Value))
            {
                return retval;
            }
            string sql;

            if (prodID <= 0)
            {
                return 0;
            }

            if (!is24h && !string.IsNullOrEmpty(startTime) && !string.IsNullOrEmpty(endTime))
            {
                if (startTime.Length >= 5 && endTime.Length >= 5)
                {
                    startTime = startTime.Trim();
                    endTime = endTime.Trim();
                }
            }
            else
            {
                // use global ArriveDepartTimes based on conference or not
                if (SdhProducts.IsConference(prodID))
                {
                    startTime = SdlCache.ActiveVenue.CMSTimeArrive;
                    endTime = SdlCache.ActiveVenue.CMSTimeDepart;
                }
                else
                {
                    startTime = SdlCache.ActiveVenue.TimeArrive;
                    endTime = SdlCache.ActiveVenue.TimeDepart;
                }
            }

            try
            {
                using (var Db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    if (is24h)
                    {
                        sql = "SELECT COUNT(ReservationID) " +
                            "FROM SdReservations " +
                            "WHERE SdReservations.IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + " AND SdReservations.NoShow=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + " AND SdReservations.TempStorage=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) +
                            " AND SdReservations.VenueID=" + VenueID +
                            " AND DateDepart>@DateDepart AND DateArrival<=@DateArrival AND Is24Hours=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) +
                            " AND ProductID=" + prodID +
                            " AND ReservationID<>" + ignoreResID;
                        Db.CreateCommand(sql, null);
                        Db.AddParameter("@DateDepart", System.Data.DbType.DateTime, arrive.Date, System.Data.ParameterDirection.Input);
                        Db.AddParameter("@DateArrival", System.Data.DbType.DateTime, depart.AddDays(-1).Date, System.Data.ParameterDirection.Input);
                    }
                    else
                    {
                        System.DateTime arrTime;
                        System.DateTime depTime;
                        if (System.DateTime.TryParse(startTime, out arrTime))
                        {
                            arrTime = new System.DateTime(arrive.Year, arrive.Month, arrive.Day, arrTime.Hour, arrTime.Minute, arrTime.Second, arrTime.Millisecond);
                        }
                        else
                        {
                            arrTime = new System.DateTime(arrive.Year, arrive.Month, arrive.Day);
                        }

                        if (System.DateTime.TryParse(endTime, out depTime))
                        {
                            depTime = new System.DateTime(depart.Year, depart.Month, depart.Day, depTime.Hour, depTime.Minute, depTime.Second, depTime.Millisecond);
                        }
                        else
                        {
                            depTime = new System.DateTime(depart.Year, depart.Month, depart.Day);
                        }

                        sql = "SELECT COUNT(ReservationID) " +
                            "FROM SdReservations " +
                            "WHERE SdReservations.IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + " AND SdReservations.NoShow=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + " AND SdReservations.TempStorage=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + 
                            " AND SdReservations.VenueID=" + VenueID +
                            " AND Is24Hours=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) +
                            " AND ProductID=" + prodID +
                            " AND ReservationID<>" + ignoreResID +
                            " AND (CONVERT(DATETIME, (CASE WHEN StartTime IS NULL THEN (DateArrival) ELSE (DateArrival + ' ' + StartTime) END)) <= @paramDateDep) AND " +
                            "(CONVERT(DATETIME, (CASE WHEN EndTime IS NULL THEN (DateDepart) ELSE (DateDepart + ' ' + EndTime) END)) >= @paramDateArr)";
                        Db.CreateCommand(sql, null);
                        Db.AddParameter("@paramDateArr", System.Data.DbType.DateTime, arrTime, System.Data.ParameterDirection.Input);
                        Db.AddParameter("@paramDateDep", System.Data.DbType.DateTime, depTime, System.Data.ParameterDirection.Input);
                    }

                    using (var Db_read = Db.ExecuteReader())
                    {
                        if (Db_read.Read())
                        {
                            retval = Db_read.GetInt32(0);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.DataAccess);
                throw new System.Exception("Could not get reservations for ProductID=" + prodID, ex);
            }

            return retval;
        }

        public bool CountReservationOnProductType(int productTypeID, int month, int year, System.Collections.Generic.List<int> nonInternetBookings, System.Collections.Generic.List<int> internetBookings)
        {
            // ie say we need reservations betwen jan 15 and feb 05
            // algorithm:
            // so arr date and dep dates can be in the following positions related to our minimum and maximum search points(min,max are not affexted by our search below )
            //
            // min max
            // xx--x
            // -xx--x
            // x--xx--x
            // ---xx-
            // ---xxx
            //
            // So the following conditions should be examined to cover every possible input and the work around them is as follows
            // condition1	r.DateArrival<min && r.DateDepart > min: then the count of days we have to inspect in this search is count days from min date to r.dep date
            // condition2	r.DateArrival>min && r.DateDepart > max: then the count of days we have to inspect in this search is count days from r.arrival date to max date
            // condition3	r.DateArrival>min && r.DateDepart < max: then the count of days we have to inspect in this search is count days from r.arr date to r.dep date
            // condition4	r.DateArrival<min && r.DateDepart < max: then the count of days we have to inspect in this search is count days from  minDate to r.Dep date

            bool blank = true;
            bool hasReservations = false;
            string sql;

            System.DateTime d1;
            System.DateTime d2;
            System.DateTime itDate;

            for (int calcDay = 0; calcDay < 31; calcDay++)
            {
                nonInternetBookings[calcDay] = internetBookings[calcDay] = 0;
            }

            try
            {
                sql = "SELECT DateArrival,DateDepart,WebResNumber FROM SdReservations WHERE SdReservations.IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + " AND SdReservations.TempStorage=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) +
                            " AND SdReservations.VenueID=" + VenueID +
                            " AND DateDepart>=@DateDepart AND DateArrival<=@DateArrival AND Is24Hours=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + " AND SdReservations.NoShow=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + " AND (";

                foreach (SdhProduct product in SdlCache.Products)
                {
                    if (product.ProductTypeID == productTypeID)
                    {
                        if (blank)
                        {
                            blank = false;
                            sql += "ProductID=" + product.ProductID;
                        }
                        else
                        {
                            sql += " OR ProductID=" + product.ProductID;
                        }
                    }
                }
                sql += ")";

                if (blank)
                {
                    return hasReservations;
                }

                d1 = new System.DateTime(year, month, 1);
                using (var Db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    Db.CreateCommand(sql, null);
                    Db.AddParameter("@DateDepart", System.Data.DbType.DateTime, d1, System.Data.ParameterDirection.Input);
                    Db.AddParameter("@DateArrival", System.Data.DbType.DateTime, d1.AddMonths(1).AddDays(-1), System.Data.ParameterDirection.Input);
                    using (var Db_read = Db.ExecuteReader())
                    {
                        while (Db_read.Read())
                        {
                            d1 = Db_read.GetDateTime(0);
                            d2 = Db_read.GetDateTime(1);

                            if (d1.Month != month) // condition 1 or 3
                            {
                                // condition1 = we trim the minimum date to days in the month we are searching
                                d1 = new System.DateTime(d1.Year, d1.Month, 1);
                                d1 = d1.AddMonths(1); // add 1 month so we get started
                                while (d1.Month != month)
                                {
                                    // condition3 = we trim the minimum date to days in the month we are searching
                                    d1 = d1.AddMonths(1);
                                }
                            }

                            itDate = d1;
                            while (itDate < d2)
                            {
                                if (itDate.Month != month) // always do this because of: condition2 or 4
                                {
                                    // conditions2 or 4 we trim the maximum date to days in the month we are searching
                                    break;
                                }
                                // count in days
                                if (Db_read.IsDBNull(2))
                                {
                                    nonInternetBookings[itDate.Day - 1]++;
                                }
                                else
                                {
                                    internetBookings[itDate.Day - 1]++;
                                }
                                itDate = itDate.AddDays(1);
                            }

                            hasReservations = true;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.DataAccess);
                throw new System.Exception("Could not get Internet reservations for ProductTypeID=" + productTypeID, ex);
            }

            return hasReservations;
        }


        /// <summary>
        /// Get number of reservations on each product from and to days provided
        /// </summary>
        /// <param name="arrive">arrival day</param>
        /// <param name="depart">departure day</param>
        /// <returns></returns>
        public System.Collections.Generic.List<int> CountReservationsOnAllProducts(System.DateTime arrive, System.DateTime depart, string startTime, string endTime, int ignoreResID)
        {
            return this.CountReservationsOnAllProducts(arrive, depart, startTime, endTime, ignoreResID, "");
        }

        /// <summary>
        /// Get number of reservations on each product from and to days provided
        /// </summary>
        /// <param name="arrive">arrival day</param>
        /// <param name="depart">departure day</param>
        /// <param name="pWhereStr">Additional where statement. DO NOT USE 'AND' IN FRONT OF IT. SAMPLE: ' WHERE PT.ProductTypeID = 300'</param>
        /// <returns></returns>
        public System.Collections.Generic.List<int> CountReservationsOnAllProducts(System.DateTime arrive, System.DateTime depart, string startTime, string endTime, int ignoreResID, string pWhereStr)
        {
            System.Collections.Generic.List<int> retval = new System.Collections.Generic.List<int>();
            System.Collections.Generic.List<Structs.AvailableProductType> availTypes = new System.Collections.Generic.List<Structs.AvailableProductType>();

            if (startTime != null && endTime != null)
            {
                if (startTime.Length >= 5 && endTime.Length >= 5)
                {
                    startTime = startTime.Substring(0, 5).Trim();
                    endTime = endTime.Substring(0, 5).Trim();
                }
            }

            try
            {
                availTypes = this.getReservationsOnAllProducts(arrive, depart, startTime, endTime, ignoreResID, pWhereStr);

                foreach (SdhProduct pr in SdlCache.Products)
                {
                    bool found = false;

                    foreach (Structs.AvailableProductType item in availTypes)
                    {
                        if (!SdlCache.ListIsNullOrEmpty(item.ProductID))
                        {
                            if (pr.ProductID == item.ProductID[0])
                            {
                                found = true;
                                retval.Add(item.Count);
                                break;
                            }
                        }
                    }

                    if (!found)
                    {
                        retval.Add(0);
                    }
                }
            }
            catch (System.Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.DataAccess);
                throw new System.Exception("Could not count reservations for all the Products from " + arrive.ToShortDateString() + " to " + depart.ToShortDateString(), ex);
            }

            return retval;
        }

        /// <summary>
        /// Get number of reservations on each product from and to days provided
        /// </summary>
        /// <param name="arrive">arrival day</param>
        /// <param name="depart">departure day</param>
        /// <param name="pWhereStr">Additional where statement. DO NOT USE 'AND' IN FRONT OF IT. SAMPLE: ' WHERE PT.ProductTypeID = 300'</param>
        /// <returns></returns>
        public System.Collections.Generic.List<Structs.AvailableProductType> GetReservationsOnAllProducts(System.DateTime arrive, System.DateTime depart, string startTime, string endTime, int ignoreResID, string pWhereStr)
        {
            System.Collections.Generic.List<Structs.AvailableProductType> retval = new System.Collections.Generic.List<Structs.AvailableProductType>();
            System.Collections.Generic.List<Structs.AvailableProductType> availTypes = new System.Collections.Generic.List<Structs.AvailableProductType>();

            if (startTime != null && endTime != null)
            {
                if (startTime.Length >= 5 && endTime.Length >= 5)
                {
                    startTime = startTime.Substring(0, 5).Trim();
                    endTime = endTime.Substring(0, 5).Trim();
                }
            }

            try
            {
                availTypes = this.getReservationsOnAllProducts(arrive, depart, startTime, endTime, ignoreResID, pWhereStr);

                foreach (SdhProduct pr in SdlCache.Products)
                {
                    bool found = false;

                    foreach (Structs.AvailableProductType item in availTypes)
                    {
                        if (!SdlCache.ListIsNullOrEmpty(item.ProductID))
                        {
                            if (pr.ProductID == item.ProductID[0])
                            {
                                found = true;
                                retval.Add(item);
                                break;
                            }
                        }
                    }

                    if (!found)
                    {
                        retval.Add(new Structs.AvailableProductType() 
                        {
                            ProductID = new System.Collections.Generic.List<int>(){pr.ProductID},
                            ProductTypeID = pr.ProductTypeID,    
                            Count = 0,
                            Rooms = new System.Collections.Generic.List<string>(),
                            Description = ""                           
                        });
                    }
                }
            }
            catch (System.Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.DataAccess);
                throw new System.Exception("Could not count reservations for all the Products from " + arrive.ToShortDateString() + " to " + depart.ToShortDateString(), ex);
            }

            return retval;
        }

        /// <summary>
        /// Counts the reservations in the provided time interval on all the products
        /// </summary>
        /// <param name="arrive">arrive date</param>
        /// <param name="depart">depart date</param>
        /// <returns></returns>
        private System.Collections.Generic.List<Structs.AvailableProductType> getReservationsOnAllProducts(System.DateTime arrive, System.DateTime depart, string startTime, string endTime, int ignoreResID, string pWhereStr)
        {
            System.Collections.Generic.List<Structs.AvailableProductType> retval = new System.Collections.Generic.List<Structs.AvailableProductType>();
            Structs.AvailableProductType type;
            bool hasTimes = false ;

            if (startTime != null && endTime != null)
            {
                if (startTime.Length >= 5 && endTime.Length >= 5)
                {
                    startTime = startTime.Substring(0, 5).Trim();
                    endTime = endTime.Substring(0, 5).Trim();
                }
            }

            hasTimes = !(string.IsNullOrEmpty(startTime) || string.IsNullOrEmpty(endTime));

            // check times
            if (string.IsNullOrEmpty(startTime))
            {
                startTime = SdlCache.ActiveVenue.TimeArrive;
            }
            if (string.IsNullOrEmpty(endTime))
            {
                endTime = SdlCache.ActiveVenue.TimeDepart;
            }
            try
            {
                // Changed SQL to SdReservations.DateDepart>@pDateArr AND SdReservations.DateArrival<=DATEADD(D, -1, @pDateDep)

                string sql = "SELECT P.ProductID, P.ProductTypeID, COUNT(ReservationID) AS ResersOnProduct " +
                             "FROM SdReservations R, SdlProducts P, SdlProductTypes PT " +
                             "WHERE R.ProductID = P.ProductID AND PT.ProductTypeID = P.ProductTypeID";

                if (!string.IsNullOrEmpty(pWhereStr.Trim()))
                {
                    sql += pWhereStr;
                }

                sql += " AND R.IsActive = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) +
                    " AND R.NoShow = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) +
                    " AND R.TempStorage = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) +
                    " AND R.VenueID = " + VenueID +
                    " AND R.ReservationID <> " + ignoreResID +
                    " AND P.ProductID IS NOT NULL AND " +
                    "( (R.Is24Hours=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + " AND R.DateDepart > @pDateArr AND R.DateArrival<=DATEADD(D,-1,@pDateDep))" +
                    " OR (R.Is24Hours=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + " AND ( " +
                    // arr = arrive date, dep = depart date, timeDep = time depart, timeArr = time arrive
                    "(R.DateArrival = R.DateDepart AND  R.DateArrival = @pDateArr AND R.DateDepart = @pDateDep AND (R.EndTime > (CASE WHEN (@pHasTimes = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + ") THEN @pTimeArr ELSE (SELECT CASE WHEN (PT.ProductTypeType = " + ((int)Structs.ProductTypeTypes.Classroom) + ") THEN V.CMSTimeArrive ELSE V.TimeArrive end AS timeArr FROM SdVenues V WHERE V.VenueID = " + VenueID + ") end) AND R.StartTime < (CASE WHEN (@pHasTimes = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + ") THEN @pTimeDepart ELSE (SELECT CASE WHEN (PT.ProductTypeType = " + ((int)Structs.ProductTypeTypes.Classroom) + ") THEN V.CMSTimeDepart ELSE V.TimeDepart end AS timeArr FROM SdVenues V WHERE V.VenueID = " + VenueID + ") end))) OR " +
                    // arr
                    "(R.DateArrival = R.DateDepart AND R.DateArrival = @pDateArr AND R.DateArrival <> @pDateDep AND (R.EndTime > (CASE WHEN (@pHasTimes = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + ") THEN @pTimeArr ELSE (SELECT CASE WHEN (PT.ProductTypeType = " + ((int)Structs.ProductTypeTypes.Classroom) + ") THEN V.CMSTimeArrive ELSE V.TimeArrive end AS timeArr FROM SdVenues V WHERE V.VenueID = " + VenueID + ") end))) OR " +
                    "(R.DateArrival = R.DateDepart AND R.DateArrival = @pDateDep AND R.DateArrival <> @pDateArr AND (R.StartTime < (CASE WHEN (@pHasTimes = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + ") THEN @pTimeDepart ELSE (SELECT CASE WHEN (PT.ProductTypeType = " + ((int)Structs.ProductTypeTypes.Classroom) + ") THEN V.CMSTimeDepart ELSE V.TimeDepart end AS timeArr FROM SdVenues V WHERE V.VenueID = " + VenueID + ") end))) OR " +
                    "((R.DateArrival < @pDateArr AND R.DateDepart > @pDateDep) OR (R.DateArrival > @pDateArr AND R.DateDepart < @pDateDep) OR (R.DateArrival <> R.DateDepart AND R.DateArrival = @pDateArr AND R.DateDepart = @pDateDep)) OR " +
                    "(R.DateArrival = @pDateArr AND R.DateArrival = @pDateDep AND R.DateDepart <> @pDateArr AND (R.StartTime < (CASE WHEN (@pHasTimes = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + ") THEN @pTimeDepart ELSE (SELECT CASE WHEN (PT.ProductTypeType = " + ((int)Structs.ProductTypeTypes.Classroom) + ") THEN V.CMSTimeDepart ELSE V.TimeDepart end AS timeArr FROM SdVenues V WHERE V.VenueID = " + VenueID + ") end))) OR " +
                    "(R.DateArrival <> @pDateArr AND R.DateArrival = @pDateDep AND R.DateDepart <> @pDateArr AND R.DateDepart <> @pDateDep AND (R.StartTime < (CASE WHEN (@pHasTimes = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + ") THEN @pTimeDepart ELSE (SELECT CASE WHEN (PT.ProductTypeType = " + ((int)Structs.ProductTypeTypes.Classroom) + ") THEN V.CMSTimeDepart ELSE V.TimeDepart end AS timeArr FROM SdVenues V WHERE V.VenueID = " + VenueID + ") end))) OR " +
                    "(R.DateArrival = @pDateArr AND R.DateArrival <> @pDateDep AND R.DateDepart <> @pDateArr AND R.DateDepart <> @pDateDep) OR " +
                    // dep
                    "(R.DateDepart = @pDateArr AND R.DateDepart = @pDateDep AND R.DateArrival <> @pDateArr AND R.DateArrival <> @pDateDep AND (R.EndTime > (CASE WHEN (@pHasTimes = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + ") THEN @pTimeArr ELSE (SELECT CASE WHEN (PT.ProductTypeType = " + ((int)Structs.ProductTypeTypes.Classroom) + ") THEN V.CMSTimeArrive ELSE V.TimeArrive end AS timeArr FROM SdVenues V WHERE V.VenueID = " + VenueID + ") end))) OR " +
                    "(R.DateDepart <> @pDateArr AND R.DateDepart = @pDateDep AND R.DateArrival <> @pDateArr AND R.DateArrival <> @pDateDep) OR " +
                    "(R.DateDepart = @pDateArr AND R.DateDepart <> @pDateDep AND R.DateArrival <> @pDateArr AND R.DateArrival <> @pDateDep AND (R.EndTime > (CASE WHEN (@pHasTimes = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + ") THEN @pTimeArr ELSE (SELECT CASE WHEN (PT.ProductTypeType = " + ((int)Structs.ProductTypeTypes.Classroom) + ") THEN V.CMSTimeArrive ELSE V.TimeArrive end AS timeArr FROM SdVenues V WHERE V.VenueID = " + VenueID + ") end)))))) GROUP BY P.ProductID, P.ProductTypeID";

                using (var Db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    Db.CreateCommand(sql, null);
                    Db.AddParameter("@pDateArr", System.Data.DbType.DateTime, arrive, System.Data.ParameterDirection.Input);
                    Db.AddParameter("@pDateDep", System.Data.DbType.DateTime, depart, System.Data.ParameterDirection.Input);
                    Db.AddParameter("@pHasTimes", System.Data.DbType.Boolean, hasTimes, System.Data.ParameterDirection.Input);
                    Db.AddParameter("@pTimeArr", System.Data.DbType.String, startTime, System.Data.ParameterDirection.Input);
                    Db.AddParameter("@pTimeDepart", System.Data.DbType.String, endTime, System.Data.ParameterDirection.Input);

                    using (var Db_read = Db.ExecuteReader())
                    {
                        System.Collections.Generic.List<string> tempRoomList = new System.Collections.Generic.List<string>();
                        while (Db_read.Read())
                        {
                            type = new Structs.AvailableProductType();
                            type.ProductID = new System.Collections.Generic.List<int>();
                            type.ProductID.Add(Db.SQLGetId(Db_read, 0));
                            type.ProductTypeID = Db.SQLGetId(Db_read, 1);
                            type.Count = Db_read.GetInt32(2);
                            type.Rooms = tempRoomList;
                            type.Description = "";
                            retval.Add(type);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.DataAccess);
                throw new System.Exception("Could not count reservations for all the Products from " + arrive.ToShortDateString() + " to " + depart.ToShortDateString(), ex);
            }

            return retval;
        }


        /// <summary>
        /// Returns a list with the product types depending on the passed in date
        /// </summary>
        /// <param name="pStartDate">arrival day</param>
        /// <param name="pEndDate">departure day</param>
        /// <returns></returns>
        public System.Collections.Generic.List<Structs.AvailableProductType> GetAvailWizardProductTypes(System.DateTime pStartDate, System.DateTime pEndDate)
        {
            int currentTypeID = 0, propID = 0;
            string name = "";
            System.Collections.Generic.List<Structs.AvailableProductType> retValue = new System.Collections.Generic.List<Structs.AvailableProductType>();

            try
            {
                Structs.AvailableProductType productType;
                productType.ProductID = new System.Collections.Generic.List<int>();
                productType.Count = 0;
                productType.Rooms = new System.Collections.Generic.List<string>();
                productType.Description = "";
                productType.ProductTypeID = -1;

                string sql = "SELECT ProductID,ProductTypeID,Name,Description " +
                    " FROM SdlProducts WHERE VenueID = " + VenueID +
                    " AND IsActive = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) +
                    " AND IsHidden = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) +
                    " AND ProductID NOT IN (" +
                        " SELECT ProductID FROM SdReservations WHERE DateDepart > @DateDepart AND DateArrival <= @DateArrival" +
                        " AND VenueID = " + VenueID +
                        " AND SdReservations.Is24Hours=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) +
                        " AND TempStorage = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) +
                        " AND NoShow = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) +
                        " AND IsActive = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) +
                        " AND IsConference = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(false) + ")" +
                    " AND ProductTypeID IN" +
                        " (SELECT ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType = " + ((int)Structs.ProductTypeTypes.Bedroom) + " AND VenueID = " + VenueID +
                        " AND Is24Hours=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) +
                        " AND IsActive = " + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + ")" +
                     " ORDER BY ProductTypeID";

                using (var Db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    Db.CreateCommand(sql, null);
                    Db.AddParameter("@DateDepart", System.Data.DbType.DateTime, pStartDate.Date, System.Data.ParameterDirection.Input);
                    Db.AddParameter("@DateArrival", System.Data.DbType.DateTime, pEndDate.AddDays(-1).Date, System.Data.ParameterDirection.Input);

                    using (var Db_read = Db.ExecuteReader())
                    {
                        while (Db_read.Read())
                        {
                            propID = Db.SQLGetId(Db_read, 0);
                            currentTypeID = Db.SQLGetId(Db_read, 1);
                            name = Db.SQLGetString(Db_read, 2);

                            if (productType.ProductTypeID > 0 && productType.ProductTypeID != currentTypeID)
                            {
                                retValue.Add(productType);
                                productType.ProductID = new System.Collections.Generic.List<int>();
                                productType.Count = 0;
                                productType.Rooms = new System.Collections.Generic.List<string>();
                                productType.Description = "";
                                productType.ProductTypeID = -1;
                            }

                            productType.ProductID.Add(propID);
                            productType.Count++;
                            productType.Rooms.Add(name);
                            productType.Description = Db.SQLGetString(Db_read, 3);
                            productType.ProductTypeID = currentTypeID;
                        }
                        if (productType.ProductTypeID > 0)
                        {
                            retValue.Add(productType);
                        }
                        // always do this, even if no records are found!
                        Db_read.Close();
                    }
                }
            }
            catch (System.Exception ex)
            {
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.DataAccess);
                throw new System.Exception("Could not count product types", ex);
            }

            return retValue;
        }
    }
}
