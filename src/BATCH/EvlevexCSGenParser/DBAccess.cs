/*
 * Runs MySQL statements, queries and stored procedures for the loader through MySqlConnector.
 * Every call opens and disposes its own connection, so no transaction spans two calls.
 * ExecuteNonQuery logs errors and returns false, while GetDataTable and GetDataTableFromSP let
 * exceptions reach the caller.
 */
using System;
using System.Data;
using MySqlConnector;

namespace EvlevexCSGenParser
{
    public class DBAccess
    {
        string strConnection;
        Logger objLogger;

        public DBAccess(string strDBDetails, Logger objLogger)
        {
            strConnection = strDBDetails;
            this.objLogger = objLogger;
        }

        /// <summary>
        /// Pairs names and values by index. Null names add no parameters, and each name needs a
        /// value at the same position.
        /// </summary>
        static MySqlCommand CreateCommand(MySqlConnection objConn, string strQuery, string[] strParamNames, object[] objParamValues)
        {
            MySqlCommand objCmd = new MySqlCommand(strQuery, objConn);
            for (int iIdx = 0; strParamNames != null && iIdx < strParamNames.Length; iIdx++)
                objCmd.Parameters.AddWithValue(strParamNames[iIdx], objParamValues[iIdx]);
            return objCmd;
        }

        /// <summary>
        /// The enum lookup ignores case, so varchar gives MySqlDbType.VarChar; an unknown name
        /// throws.
        /// </summary>
        static MySqlDbType GetDbType(string strType)
        {
            return (MySqlDbType)Enum.Parse(typeof(MySqlDbType), strType, true);
        }

        public bool ExecuteNonQuery(string strQuery, string[] strParamNames, object[] objParamValues, out int iAffected)
        {
            iAffected = 0;
            try
            {
                using (MySqlConnection objConn = new MySqlConnection(strConnection))
                {
                    objConn.Open();
                    iAffected = CreateCommand(objConn, strQuery, strParamNames, objParamValues).ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception e)
            {
                objLogger.LogMsg("Exception inside ExecuteNonQuery : " + e.Message);
                return false;
            }
        }

        public DataTable GetDataTable(string strQuery, string[] strParamNames, object[] objParamValues)
        {
            // Errors propagate from here, and CSFileJobProcessor.Select turns them into null.
            DataTable objTable = new DataTable();
            using (MySqlConnection objConn = new MySqlConnection(strConnection))
            {
                objConn.Open();
                new MySqlDataAdapter(CreateCommand(objConn, strQuery, strParamNames, objParamValues)).Fill(objTable);
            }
            return objTable;
        }

        public DataTable GetDataTableFromSP(string strSPName, string[,] strInParameters, string[,] strOutParameters, out string strResult)
        {
            DataTable objTable = new DataTable();
            using (MySqlConnection objConn = new MySqlConnection(strConnection))
            {
                objConn.Open();
                MySqlCommand objCmd = new MySqlCommand(strSPName, objConn);
                objCmd.CommandType = CommandType.StoredProcedure;
                // Each IN row is name, type name and value; each OUT row is name and type name.
                for (int iIdx = 0; strInParameters != null && iIdx < strInParameters.GetLength(0); iIdx++)
                    objCmd.Parameters.Add(strInParameters[iIdx, 0], GetDbType(strInParameters[iIdx, 1])).Value = strInParameters[iIdx, 2];
                for (int iIdx = 0; strOutParameters != null && iIdx < strOutParameters.GetLength(0); iIdx++)
                    objCmd.Parameters.Add(strOutParameters[iIdx, 0], GetDbType(strOutParameters[iIdx, 1])).Direction = ParameterDirection.Output;
                new MySqlDataAdapter(objCmd).Fill(objTable);
                // Only the first OUT parameter is read, after Fill has run the procedure; with no
                // OUT rows the result is empty text.
                strResult = strOutParameters != null && strOutParameters.GetLength(0) > 0 ? Convert.ToString(objCmd.Parameters[strOutParameters[0, 0]].Value) : "";
            }
            return objTable;
        }
    }
}
