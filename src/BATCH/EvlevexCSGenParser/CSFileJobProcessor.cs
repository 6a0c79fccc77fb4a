/*
 * Job control and processing-log bookkeeping for the card-scheme loader, built on DBAccess. Each
 * public method sends one SQL statement whose arguments are bound as @p0, @p1 and so on, in the
 * order given; writes go through Execute, reads through Select or HasRows. A job is an
 * APPLICATION_JOBS row that stays RUNNING until EndApplicationJob marks it ENDED. A file is in
 * process while its CHANNELS_PROCESS_LOG row has no END_TIME, and processed once
 * Upate_Channels_Process_Log sets one. Failures come back as false, null or -1 after logging.
 */
using System;
using System.Data;
using System.Linq;

namespace EvlevexCSGenParser
{
    public class CSFileJobProcessor
    {
        public DBAccess localDB;
        Logger objLogger;

        public CSFileJobProcessor(string strLogLocation, string strDBDetails, string strCardScheme)
        {
            objLogger = new Logger(strLogLocation, strCardScheme);
            localDB = new DBAccess(strDBDetails, objLogger);
        }

        static string[] GetParamNames(object[] objParamValues)
        {
            return Enumerable.Range(0, objParamValues.Length).Select(iIdx => "@p" + iIdx).ToArray();
        }

        bool Execute(string strQuery, params object[] objParamValues)
        {
            int iAffected;
            return localDB.ExecuteNonQuery(strQuery, GetParamNames(objParamValues), objParamValues, out iAffected);
        }

        /// <summary>
        /// Returns null when the query throws, after logging it, so callers tell a failure from an
        /// empty table by the null.
        /// </summary>
        DataTable Select(string strQuery, params object[] objParamValues)
        {
            try
            {
                return localDB.GetDataTable(strQuery, GetParamNames(objParamValues), objParamValues);
            }
            catch (Exception e)
            {
                objLogger.LogMsg("Exception inside Select : " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// False both when the query fails and when it finds nothing.
        /// </summary>
        bool HasRows(string strQuery, params object[] objParamValues)
        {
            DataTable objTable = Select(strQuery, objParamValues);
            return objTable != null && objTable.Rows.Count > 0;
        }

        public string GetJobName(string strCardScheme)
        {
            return strCardScheme + "_CS_LOADER";
        }

        public bool CheckIfJobRunning(string strJobName)
        {
            return HasRows("SELECT 1 FROM APPLICATION_JOBS WHERE JOB_NAME = @p0 AND STATUS = 'RUNNING'", strJobName);
        }

        public bool StartApplicationJob(string strProcDate, string strFileId, string strJobName)
        {
            // Adds a RUNNING row without looking for one already there, so a second call before
            // EndApplicationJob leaves two.
            return Execute("INSERT INTO APPLICATION_JOBS (JOB_NAME, PROC_DATE, FILE_ID, STATUS, START_TIME) VALUES (@p0, @p1, @p2, 'RUNNING', NOW())", strJobName, strProcDate, strFileId);
        }

        public bool EndApplicationJob(string strMsg, string strJobName)
        {
            // Ends every RUNNING row of the job name at once.
            return Execute("UPDATE APPLICATION_JOBS SET STATUS = 'ENDED', MESSAGE = @p0, END_TIME = NOW() WHERE JOB_NAME = @p1 AND STATUS = 'RUNNING'", strMsg, strJobName);
        }

        public int GetNextFileID(string strSeqName)
        {
            // Returns -1 only when the query fails; a result with no row makes Rows[0] throw.
            DataTable objTable = Select("SELECT " + strSeqName + ".NEXTVAL FROM DUAL");
            return objTable == null ? -1 : Convert.ToInt32(objTable.Rows[0][0]);
        }

        public bool Insert_Channels_Process_Log(Channels_Process_log objLog)
        {
            return Execute("INSERT INTO CHANNELS_PROCESS_LOG (FILE_NUMBER, FILE_ID, FILE_DATE, CHANNEL, PROCESSING_STATUS, TOTAL_RECORDS, RECORDS_LOADED, RECORDS_REJECTED) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                objLog.FILE_NUMBER, objLog.FILE_ID, objLog.FILE_DATE, objLog.CHANNEL, objLog.PROCESSING_STATUS, objLog.TOTAL_RECORDS, objLog.RECORDS_LOADED, objLog.RECORDS_REJECTED);
        }

        public bool Upate_Channels_Process_Log(Channels_Process_log objLog)
        {
            return Execute("UPDATE CHANNELS_PROCESS_LOG SET PROCESSING_STATUS = @p0, TOTAL_RECORDS = @p1, RECORDS_LOADED = @p2, RECORDS_REJECTED = @p3, END_TIME = NOW() WHERE FILE_NUMBER = @p4 AND FILE_ID = @p5",
                objLog.PROCESSING_STATUS, objLog.TOTAL_RECORDS, objLog.RECORDS_LOADED, objLog.RECORDS_REJECTED, objLog.FILE_NUMBER, objLog.FILE_ID);
        }

        public bool CheckFileInProcess(string strFileId, string strChannel)
        {
            return HasRows("SELECT 1 FROM CHANNELS_PROCESS_LOG WHERE FILE_ID = @p0 AND CHANNEL = @p1 AND END_TIME IS NULL", strFileId, strChannel);
        }

        public bool CheckFileProcessed(string strFileId, string strChannel)
        {
            return HasRows("SELECT 1 FROM CHANNELS_PROCESS_LOG WHERE FILE_ID = @p0 AND CHANNEL = @p1 AND END_TIME IS NOT NULL", strFileId, strChannel);
        }

        public bool CheckPreviousDayFileProcessed(string strProcDate, string strChannel)
        {
            // Works on yyyyMMdd text, so 20261211 gives 20261210. Text in another format throws
            // from ParseExact, which is not caught here.
            string strPrevDate = DateTime.ParseExact(strProcDate, "yyyyMMdd", null).AddDays(-1).ToString("yyyyMMdd");
            DataTable objTable = Select("SELECT FILE_DATE FROM CHANNELS_PROCESS_LOG WHERE CHANNEL = @p0 AND END_TIME IS NOT NULL", strChannel);
            // True when the channel has no finished row at all, or has one dated the previous day;
            // a failed query gives false. With only 20261210 finished, date 20261212 looks for
            // 20261211 and gets false.
            return objTable != null && (objTable.Rows.Count == 0 || objTable.Select("FILE_DATE = '" + strPrevDate + "'").Length > 0);
        }

        public bool TruncateAnyTable(string strTableName)
        {
            return Execute("TRUNCATE TABLE " + strTableName);
        }

        public bool PopulateTableFromTemp(string strTempTableName, string strMainTableName)
        {
            // The delete runs only when the copy succeeded. Each Execute uses its own connection,
            // so a failed delete leaves the rows in both tables. SELECT * needs both tables to
            // have the same columns in the same order.
            return Execute("INSERT INTO " + strMainTableName + " SELECT * FROM " + strTempTableName) && Execute("DELETE FROM " + strTempTableName);
        }
    }
}
