/*
 * Reads a card-scheme loader configuration from XML and turns fixed-width input files into INSERT
 * statements. Load fills the public settings and the list of TrnRecord layouts.
 * checkInputFileExists then finds the day's files and keeps them for CheckFileHealth and
 * MoveInputFilesToBackup, so it must run before those two. prepareInsertStatements reads the one
 * file named by InputFolder and InputFileName, and needs iFileNumber set by the caller first.
 * Methods log errors and report failure through their return values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace EvlevexCSGenParser
{
    /// <summary>
    /// One record layout: lines that start with strCode are split into columns by 1-based start and
    /// length. They go to strTempTable when it is set, else to the parser's TempTableName.
    /// </summary>
    public class TrnRecord
    {
        public string strTempTable;
        public string strCode;
        public List<(string strColumn, int iStart, int iLength)> lstFields = new List<(string, int, int)>();
    }

    public class CSGenericParser
    {
        const string XML_LICENSE = "License";
        const string XML_CARD_SCHEME = "CardScheme";
        const string XML_DB_NAME = "DBName";
        const string XML_DB_USER = "DBUser";
        const string XML_DB_PASS = "DBPass";
        const string XML_CHANNEL_NO = "ChannelNo";
        const string XML_INPUT_FOLDER = "InputFolder";
        const string XML_INPUT_FILE_NAME = "InputFileName";
        const string XML_NO_OF_FILES = "NoOfFiles";
        const string XML_BACKUP_FOLDER = "BackupFolder";
        const string XML_VERIFY_HEALTH = "VerifyHealth";
        const string XML_TEMP_TABLE_NAME = "TempTableName";
        const string XML_MAIN_TABLE_NAME = "MainTableName";
        const string XML_FILE_NUMBER_SEQ_NAME = "FileNumberSeqName";
        const string XML_NO_OF_BULK_INSERTS = "NoOfBulkInserts";
        const string XML_FETCH_SP_NAME = "FetchSPName";
        const string XML_DEBUG = "Debug";
        const string XML_TRN_RECORD = "TrnRecord";
        const string XML_CODE = "Code";
        const string XML_TEMP_TABLE = "TempTable";
        const string XML_FIELD = "Field";
        const string XML_COLUMN = "Column";
        const string XML_START = "Start";
        const string XML_LENGTH = "Length";

        public string DBName, DBUser, DBPass, CardScheme, ChannelNo, InputFolder, InputFileName, BackupFolder, VerifyHealth;
        public string TempTableName, MainTableName, FileNumberSeqName, FetchSPName, License;
        public int NoOfBulkInserts, NoOfFiles, iFileNumber;
        public bool Debug;
        public List<TrnRecord> lstTrnRcs = new List<TrnRecord>();
        public Logger objLogger;
        string strProcDate;
        string[] arrInputFiles;

        public CSGenericParser(string strLogLocation, string strProcDate)
        {
            this.strProcDate = strProcDate;
            objLogger = new Logger(strLogLocation, "CSGenericParser");
        }

        /// <summary>
        /// Returns false only when reading the settings fails. The licence outcome travels in
        /// strProcSelectQuery, which stays Invalid License unless the check passes and is then
        /// empty, so callers must test both.
        /// </summary>
        public bool Load(string strConfigPath, out string strProcSelectQuery)
        {
            strProcSelectQuery = "Invalid License";
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(strConfigPath);
                XmlElement root = doc.DocumentElement;
                // A missing element gives null and a present one its trimmed text, so the numeric
                // and flag settings below fall back to 1, 0 and false.
                Func<string, string> ReadNode = strName => root[strName]?.InnerText.Trim();

                License = ReadNode(XML_LICENSE);
                CardScheme = ReadNode(XML_CARD_SCHEME);
                DBName = ReadNode(XML_DB_NAME);
                DBUser = ReadNode(XML_DB_USER);
                DBPass = ReadNode(XML_DB_PASS);
                ChannelNo = ReadNode(XML_CHANNEL_NO);
                InputFolder = ReadNode(XML_INPUT_FOLDER);
                InputFileName = ReadNode(XML_INPUT_FILE_NAME);
                NoOfFiles = int.Parse(ReadNode(XML_NO_OF_FILES) ?? "1");
                BackupFolder = ReadNode(XML_BACKUP_FOLDER);
                VerifyHealth = ReadNode(XML_VERIFY_HEALTH);
                TempTableName = ReadNode(XML_TEMP_TABLE_NAME);
                MainTableName = ReadNode(XML_MAIN_TABLE_NAME);
                FileNumberSeqName = ReadNode(XML_FILE_NUMBER_SEQ_NAME);
                NoOfBulkInserts = int.Parse(ReadNode(XML_NO_OF_BULK_INSERTS) ?? "0");
                FetchSPName = ReadNode(XML_FETCH_SP_NAME);
                Debug = bool.Parse(ReadNode(XML_DEBUG) ?? "false");

                // GetElementsByTagName finds TrnRecord elements at any depth, in document order,
                // which is also the order prepareInsertStatements tries them in.
                foreach (XmlElement objRecordNode in root.GetElementsByTagName(XML_TRN_RECORD))
                {
                    TrnRecord objRecord = new TrnRecord();
                    objRecord.strCode = objRecordNode.GetAttribute(XML_CODE);
                    objRecord.strTempTable = objRecordNode.HasAttribute(XML_TEMP_TABLE) ? objRecordNode.GetAttribute(XML_TEMP_TABLE) : null;
                    foreach (XmlElement objField in objRecordNode.GetElementsByTagName(XML_FIELD))
                        objRecord.lstFields.Add((objField.GetAttribute(XML_COLUMN), int.Parse(objField.GetAttribute(XML_START)), int.Parse(objField.GetAttribute(XML_LENGTH))));
                    lstTrnRcs.Add(objRecord);
                }
            }
            catch (Exception e)
            {
                objLogger.LogMsg("Exception inside Load : " + e.Message);
                return false;
            }

            try
            {
                // An exception from the decryption is logged and leaves the query text as it was,
                // so Load still returns true.
                if (DecryptLibrary.DecryptLibrary.DecryptData(License) == CardScheme)
                    strProcSelectQuery = "";
            }
            catch (Exception e)
            {
                objLogger.LogMsg("Exception inside Load while checking the License : " + e.Message);
            }
            return true;
        }

        public bool checkInputFileExists(out int iCount, out string[] arrFilePath)
        {
            iCount = 0;
            arrFilePath = null;
            try
            {
                // InputFileName is a format with {0} for the processing date: VISA_{0}_*.txt with
                // 20261210 gives the pattern VISA_20261210_*.txt. The list is kept even when the
                // count falls short.
                arrInputFiles = Directory.GetFiles(InputFolder, string.Format(InputFileName, strProcDate)).OrderBy(strFile => strFile).ToArray();
                arrFilePath = arrInputFiles;
                iCount = arrInputFiles.Length;
                // More files than NoOfFiles also pass. A missing folder throws and gives false,
                // with a zero count and null paths.
                return iCount >= NoOfFiles;
            }
            catch (Exception e)
            {
                objLogger.LogMsg("Exception inside checkInputFileExists : " + e.Message);
                return false;
            }
        }

        public bool CheckFileHealth(string strVerifyHealth, ref string strResMsg)
        {
            try
            {
                foreach (string strFile in arrInputFiles)
                {
                    // Only the last non-blank line is checked, so trailing empty lines are
                    // allowed. An empty file gives null and fails.
                    string strLastLine = File.ReadLines(strFile).LastOrDefault(strLine => strLine.Trim().Length > 0);
                    if (strLastLine == null || !strLastLine.StartsWith(strVerifyHealth))
                    {
                        // Stops at the first file without the trailer and names it in strResMsg;
                        // when every file passes, strResMsg is left unchanged.
                        strResMsg = "The file <" + Path.GetFileName(strFile) + "> has no trailer <" + strVerifyHealth + ">!";
                        objLogger.LogMsg(strResMsg);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                objLogger.LogMsg("Exception inside CheckFileHealth : " + e.Message);
                return false;
            }
        }

        public string[] prepareInsertStatements()
        {
            try
            {
                List<string> lstStatements = new List<string>();
                // Reads only the single file at InputFolder/InputFileName, so by now InputFileName
                // must hold an actual file name, not the search pattern.
                foreach (string strLine in File.ReadLines(Path.Combine(InputFolder, InputFileName)))
                {
                    // The first layout whose code starts the line wins. Lines that match no layout
                    // add no statement.
                    TrnRecord objRecord = lstTrnRcs.FirstOrDefault(objRec => strLine.StartsWith(objRec.strCode));
                    if (objRecord == null)
                        continue;
                    // Every value is written as quoted text, trimmed, with its quotes doubled, so
                    // O'HARA BOOKS becomes 'O''HARA BOOKS'. A matched line too short for a field
                    // makes Substring throw, and the whole call then returns null instead of a
                    // partial list.
                    lstStatements.Add("INSERT INTO " + (objRecord.strTempTable ?? TempTableName) + " (FILE_NUMBER, " + string.Join(", ", objRecord.lstFields.Select(objField => objField.strColumn))
                        + ") VALUES (" + iFileNumber + ", " + string.Join(", ", objRecord.lstFields.Select(objField => "'" + strLine.Substring(objField.iStart - 1, objField.iLength).Trim().Replace("'", "''") + "'")) + ")");
                }
                return lstStatements.ToArray();
            }
            catch (Exception e)
            {
                objLogger.LogMsg("Exception inside prepareInsertStatements : " + e.Message);
                return null;
            }
        }

        public bool MoveInputFilesToBackup()
        {
            try
            {
                Directory.CreateDirectory(BackupFolder);
                foreach (string strFile in arrInputFiles)
                    File.Move(strFile, Path.Combine(BackupFolder, Path.GetFileName(strFile)), true);
                return true;
            }
            catch (Exception e)
            {
                objLogger.LogMsg("Exception inside MoveInputFilesToBackup : " + e.Message);
                return false;
            }
        }
    }
}
