/*
 * Declares an empty reservation report class with only a parameterless constructor.
 */
using System.Data.Sql;
using System.Data.SqlClient;

using SBase;
using BelraBex;

namespace TorteBex.Reservations
{
    public class DetailedCancelledReservations
    {
        public DetailedCancelledReservations()
        {
        }
    }
}
