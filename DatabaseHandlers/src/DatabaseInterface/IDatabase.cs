/*
 * Declares the operations both back ends provide. A connection is created at construction, and
 * CreateCommand builds one current command. That command is adjusted by timeout, type and
 * parameters, then run once by an Execute method, which discards it. A reader stays open until
 * CloseDataReader or Dispose, and the SQLGet helpers map database nulls to fixed defaults.
 */
using System;
using System.Data;
using System.Data.Common;

namespace DatabaseHandlers.DatabaseInterface
{
    public interface IDatabase : IDisposable
    {
         void CreateConnection();
         void CreateSharedContactsConnection(string pSharedDBName);
         string Database();
         string DataSource();
         void CreateCommand(string pString, DbTransaction pTran = null);
         DbDataAdapter CreateAdapter();
         DbTransaction BeginTransaction();
         void SetCommandTimeout(int pTimeOut);
         void SetCommandType(System.Data.CommandType pType);
         void AddParameter(string pName, DbType pType, object pValue, ParameterDirection pDirection = ParameterDirection.Input);
         object ExecuteScalar();
         int ExecuteNonQuery();
         DbDataReader ExecuteReader();

        void OpenConnection();
        void CloseConnection();
        void CloseDataReader();


        //
        // SQL Return Functions
        //
        bool SQLGetBoolean(DbDataReader reader, int pReaderIndex);
        /// <summary>
        /// Null gives -1 here and in SQLGetLongId, but 0 in SQLGetZeroId.
        /// </summary>
        int SQLGetId(DbDataReader reader, int readerIndex);        
        int SQLGetZeroId(DbDataReader reader, int readerIndex);
        long SQLGetLongId(DbDataReader reader, int readerIndex);
        Guid SQLGetGuid(DbDataReader reader, int readerIndex);
        string SQLGetString(DbDataReader reader, int readerIndex);
        string SQLGetStringMax(DbDataReader reader, int readerIndex, int maxLength);
        /// <summary>
        /// Falls back to pDefaultValue when the value is null or only whitespace.
        /// </summary>
        string SQLGetString(DbDataReader reader, int readerIndex, string pDefaultValue);
        decimal SQLGetDecimal(DbDataReader reader, int readerIndex);
        DateTime SQLGetDateTime(DbDataReader reader, int readerIndex);

    }
}
