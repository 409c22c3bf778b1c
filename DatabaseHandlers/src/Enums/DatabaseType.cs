/*
 * Lists the two back ends DatabaseHandler can select.
 */
namespace DatabaseHandlers.Enums
{
    public enum DatabaseType
    {
        SqlServer,
        Postgress
    }
}
