/*
 * Configures and runs a batch load of one scheme's input files into database tables.
 * LoadSPConfiguration reads a stored procedure's name and parameter lists from an XML file and
 * fills the input values from a JSON object. Load_CS parses the scheme config, builds a connection
 * string from decrypted credentials, takes a job lock, and then loads each input file. For each
 * file it truncates staging tables, writes a process log row, runs generated inserts in batched
 * blocks, copies staging to the main table and optionally runs a procedure. Once
 * StartApplicationJob succeeds, every exit path calls EndApplicationJob first.
 */
using System;
using System.Xml;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using EvlevexCSGenParser;
using System.Linq;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelvoNia
{
    /// <summary>
    /// Holds the parameter arrays parsed by LoadSPConfiguration as instance fields, so a call's
    /// results can depend on an earlier call on the same object.
    /// </summary>
    public class EJCSLoader
    {
        const string XML_DB_ROOT_NODE = "EvlevexDBCfg";

        const string XML_OBJ_NAME = "ObjectName";
        const string XML_IN_PARAM_NAMES = "InParameterNames";
        const string XML_IN_PARAM_TYPES = "InParameterTypes";
        const string XML_IN_PARAM_VALUES = "InParameterValues";
        const string XML_IN_PARAM_DEF_VALUES = "InParameterDefValues";
        const string XML_OUT_PARAM_NAMES = "OutParameterNames";
        const string XML_OUT_PARAM_TYPES = "OutParameterTypes";

        /// <summary>
        /// Each array is the comma-split text of one XML child element. Matching positions across
        /// the in-arrays describe one parameter. They are assigned only when their element is
        /// present, so a value from an earlier call stays if the current function node omits that
        /// element.
        /// </summary>
        string[] inParamNames;
        string[] inParamTypes;
        string[] inParamValues;
        string[] inParamDefValues;
        string[] outParamNames;
        string[] outParamTypes;

        [DllImport("EncDecDLL.dll")]
        static extern void rijndael_decrypt(String src, StringBuilder string_filled_in_dll);
        /// <summary>
        /// Decrypts in two stages: DecryptLibrary first, then the native rijndael_decrypt, which
        /// writes its result into the StringBuilder that is returned. The order matters, because
        /// the native routine takes the output of the managed one.
        /// </summary>
        static private string decryptConnectionString(string strEncryptedString)
        {
            string strDecryptedString = DecryptLibrary.DecryptLibrary.DecryptData(strEncryptedString);
            StringBuilder des = new StringBuilder();
            rijndael_decrypt(strDecryptedString, des);
            strDecryptedString = des.ToString();
            return strDecryptedString;
        }

        /// <summary>
        /// Returns true with the name and parameter tables filled, or false on a length mismatch or
        /// any exception, which is logged rather than thrown. strInParameters rows hold name, type
        /// and value. stroutParameters rows hold name and type, with the third column left null.
        /// </summary>
        public virtual bool LoadSPConfiguration(string strLogLocation, string strCardScheme, JObject content, string strFuncName, out string strProcName, out string[,] strInParameters, out string[,] stroutParameters)
        {
            // The config file is expected in the log folder, named after the card scheme, for
            // example "VISA_DB_Config.xml" for scheme "VISA".
            string strDBConfigLocation = Path.Combine(strLogLocation, strCardScheme + "_DB_Config.xml");
            var objLogger = new Logger(strLogLocation, strCardScheme);
            strProcName = "";
            strInParameters = null;
            stroutParameters = null;

            try
            {
                if (content != null)
                {
                    objLogger.LogMsg("content are read as :" + content.ToString());
                }
                XmlElement root;
                XmlDocument doc = new XmlDocument();
                // Load throws if the file is missing or malformed. The catch below turns that into
                // a logged false.
                doc.Load(strDBConfigLocation);
                root = doc.DocumentElement;

                if (root != null && root.ChildNodes.Count > 0)
                {
                    foreach (XmlNode node in root.ChildNodes)
                    {
                        // The function name is matched case-insensitively against the element
                        // names directly under the root. Every matching node is read, so a later
                        // duplicate overwrites the values from an earlier one.
                        if (node.Name.ToUpper() != strFuncName.ToUpper())
                        {
                            continue;
                        }

                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            // XML comments inside a function node are skipped. Elements with
                            // unrecognised names fall through every branch and are ignored.
                            if (childNode.NodeType == XmlNodeType.Comment)
                                continue;
                            else if (childNode.Name == XML_OBJ_NAME) strProcName = childNode.InnerText;
                            else if (childNode.Name == XML_IN_PARAM_NAMES) inParamNames = childNode.InnerText.Split(',');
                            else if (childNode.Name == XML_IN_PARAM_TYPES) inParamTypes = childNode.InnerText.Split(',');
                            else if (childNode.Name == XML_IN_PARAM_VALUES) inParamValues = childNode.InnerText.Split(',');
                            else if (childNode.Name == XML_IN_PARAM_DEF_VALUES) inParamDefValues = childNode.InnerText.Split(',');
                            else if (childNode.Name == XML_OUT_PARAM_NAMES) outParamNames = childNode.InnerText.Split(',');
                            else if (childNode.Name == XML_OUT_PARAM_TYPES) outParamTypes = childNode.InnerText.Split(',');
                        }
                    }
                }

                // A procedure with no parameters is accepted early. It returns true with both
                // parameter tables still null and only the name set.
                if (inParamNames == null && outParamNames == null && !string.IsNullOrWhiteSpace(strProcName))
                    return true;
                objLogger.LogMsg("Procedure Name Read as:" + strProcName);
                // When the name-array fields are null at this point, this line throws, and the
                // method returns false through the catch.
                objLogger.LogMsg(" Parameters Length Read as : inParamNames.Length" + inParamNames.Length + " inParamTypes.Length-" + inParamTypes.Length + " inParamDefValues.Length-" + inParamDefValues.Length + " outParamNames.Length-" + outParamNames.Length + " outParamTypes.Length-" + outParamTypes.Length);

                // All four input arrays must have the same length, and both output arrays must
                // match each other. Otherwise the method returns false without filling either
                // table.
                if (inParamNames.Length == inParamTypes.Length && inParamTypes.Length == inParamValues.Length && inParamTypes.Length == inParamDefValues.Length && outParamNames.Length == outParamTypes.Length)
                {
                    // Example: InParameterNames "P_A, P_B" gives a 2x3 table whose first column
                    // holds "P_A" and "P_B" after trimming.
                    strInParameters = new string[inParamNames.Length, 3];
                    for (int iLoopIdx = 0; iLoopIdx < inParamNames.Length; iLoopIdx++)
                    {
                        strInParameters[iLoopIdx, 0] = inParamNames[iLoopIdx].Trim();
                        strInParameters[iLoopIdx, 1] = inParamTypes[iLoopIdx].Trim();
                        inParamValues[iLoopIdx] = inParamValues[iLoopIdx].Trim();
                        // Each value entry is used as a key into the JSON content. If the key is
                        // present its token text is used, otherwise the trimmed default. For
                        // example, value "P_FILE_NUMBER" with Load_CS's spcontent yields the file
                        // number as a string.
                        strInParameters[iLoopIdx, 2] = (content != null && content[inParamValues[iLoopIdx]] != null) ? content[inParamValues[iLoopIdx]].ToString() : inParamDefValues[iLoopIdx].Trim();

                        objLogger.LogMsg(" Input Parameters Values are Read as : strInParameters[" + iLoopIdx + ", 0] -" + strInParameters[iLoopIdx, 0]);
                        objLogger.LogMsg(" Input Parameters Values are Read as : strInParameters[" + iLoopIdx + ", 1] -" + strInParameters[iLoopIdx, 1]);
                        objLogger.LogMsg(" Input Parameters Values are Read as : strInParameters[" + iLoopIdx + ", 2] -" + strInParameters[iLoopIdx, 2]);
                    }

                    // The output table is sized from the types array, which the check above
                    // ensures equals the names array in length.
                    stroutParameters = new string[outParamTypes.Length, 3];
                    int iLoopIdxOut = 0;
                    while (iLoopIdxOut < outParamNames.Length)
                    {
                        stroutParameters[iLoopIdxOut, 0] = outParamNames[iLoopIdxOut].Trim();
                        stroutParameters[iLoopIdxOut, 1] = outParamTypes[iLoopIdxOut].Trim();
                        iLoopIdxOut++;
                    }

                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                objLogger.LogMsg("Exception inside LoadSPConfiguration : " + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Returns 0 on success or a negative code, with a message in strResMsg. Codes -1 to -3
        /// come before any job or database work. Later codes come in pairs: the lower code means
        /// the step failed and the job was ended, and the other means ending the job also failed,
        /// whose message replaces the original.
        /// </summary>
        public int Load_CS(string strLogLocationIN, string strProcDate, string strCSName, out string strResMsg)
        {
            string strProcSelectQuery = "";
            bool bStatus;
            int iNoOfBulkInserts, iCount;
            string[] astrInsertStatement;
            CSGenericParser objParser = new CSGenericParser(strLogLocationIN, strProcDate);
            CSFileJobProcessor objJobProcessor;
            Channels_Process_log objChannelsLog;

            // The parser reads the scheme config from the log folder and returns a select query.
            // Only that query's "Invalid License" value is examined here.
            bStatus = objParser.Load(Path.Combine(strLogLocationIN, strCSName + "_Config.xml"), out strProcSelectQuery);
            if (!bStatus)
            {
                strResMsg = "The XML Configuration was not loadded!";
                return -1;
            }

            // The sentinel text from the parser marks a licence failure, which is distinct from a
            // load failure.
            if (strProcSelectQuery.Equals("Invalid License"))
            {
                strResMsg = "The Product License is tempered or is not valid for this CardScheme!";
                return -2;
            }

            // The user and password from config pass through the two-stage decryption before they
            // go into the connection string. The database name goes in as read.
            string strDBDetails = "Data Source =" + objParser.DBName + "; User Id = " + decryptConnectionString(objParser.DBUser) + " ; Password =" + decryptConnectionString(objParser.DBPass) + ";";
            string[] arrFilePath;

            // Yields how many files were found and their paths. Only the first iCount paths are
            // processed below.
            if (!objParser.checkInputFileExists(out iCount, out arrFilePath))
            {
                strResMsg = "The Input file(s) not found in required numbers!";
                return -3;
            }
            strResMsg = "";
            // The health check runs only when the config names one. CheckFileHealth may write into
            // strResMsg, but on failure that text is overwritten.
            if (!string.IsNullOrWhiteSpace(objParser.VerifyHealth))
            {
                if (!objParser.CheckFileHealth(objParser.VerifyHealth, ref strResMsg))
                {
                    strResMsg = "The file(s) are not valid!";
                    return -11;
                }
            }

            // All database work below goes through this processor, which holds the connection
            // built from the decrypted details.
            objJobProcessor = new CSFileJobProcessor(strLogLocationIN, strDBDetails, objParser.CardScheme);
            // Acts as a lock per job name, so a second run for the same scheme stops here with -4
            // before it changes anything.
            if (objJobProcessor.CheckIfJobRunning(objJobProcessor.GetJobName(objParser.CardScheme)))
            {
                strResMsg = "Job is Already Running!";
                return -4; // Job Already Running
            }

            if (!objJobProcessor.StartApplicationJob(strProcDate, objParser.InputFileName, objJobProcessor.GetJobName(objParser.CardScheme)))
            {
                strResMsg = "Unable to Start Application Job!";
                return -5; // Error while starting Job
            }

            // One log object is reused for every file. RECORDS_LOADED and FILE_ID are reset per
            // file, but RECORDS_REJECTED is not, so it grows across files.
            objChannelsLog = new Channels_Process_log();
            objChannelsLog.PROCESSING_STATUS = "001";
            objChannelsLog.RECORDS_LOADED = 0;
            objChannelsLog.RECORDS_REJECTED = 0;
            objChannelsLog.CHANNEL = objParser.ChannelNo;
            objChannelsLog.FILE_DATE = strProcDate;
            objChannelsLog.FILE_ID = objParser.InputFileName;
            // The file number is taken once from the sequence, so every file in this run is logged
            // under the same number.
            objChannelsLog.FILE_NUMBER = objJobProcessor.GetNextFileID(objParser.FileNumberSeqName);
            // From here on, job name lookups and the stored procedure config file name use the
            // caller's scheme name rather than the value read from config.
            objParser.CardScheme = strCSName;

            // For each file, the previous-day, already-processed and in-process checks end the job
            // and return -7 (or -6) on the first failure, so later files are not attempted.
            for (int iFileLoop = 0; iFileLoop < iCount; iFileLoop++)
            {
                objParser.InputFileName = Path.GetFileName(arrFilePath[iFileLoop]);
                if (!objJobProcessor.CheckPreviousDayFileProcessed(strProcDate, objParser.ChannelNo.Trim()))
                {
                    strResMsg = "While Running for Date <" + strProcDate + ">, previous day file is not Processed!";
                    if (!objJobProcessor.EndApplicationJob(strResMsg, objJobProcessor.GetJobName(objParser.CardScheme)))
                    {
                        strResMsg = "Unable to End Application Job!";
                        return -6;
                    }
                    return -7;
                }
                if (objJobProcessor.CheckFileProcessed(objParser.InputFileName, objParser.ChannelNo.Trim()))
                {
                    strResMsg = "File is Already Processed!";
                    if (!objJobProcessor.EndApplicationJob(strResMsg, objJobProcessor.GetJobName(objParser.CardScheme)))
                    {
                        strResMsg = "Unable to End Application Job!";
                        return -6;
                    }
                    return -7;
                }
                if (objJobProcessor.CheckFileInProcess(objParser.InputFileName, objParser.ChannelNo.Trim()))
                {
                    strResMsg = "File is In Process!";
                    if (!objJobProcessor.EndApplicationJob(strResMsg, objJobProcessor.GetJobName(objParser.CardScheme)))
                    {
                        strResMsg = "Unable to End Application Job!";
                        return -6;
                    }
                    return -7;
                }
                // The main staging table is truncated only before the first file, so later files
                // add to it. A name of "IGNORE" in any case disables staging.
                if (iFileLoop == 0 && !objParser.TempTableName.ToUpper().Equals("IGNORE") && !objJobProcessor.TruncateAnyTable(objParser.TempTableName))
                {
                    strResMsg = "Unable to Truncate Data from <" + objParser.TempTableName + "> !";
                    if (!objJobProcessor.EndApplicationJob(strResMsg, objJobProcessor.GetJobName(objParser.CardScheme)))
                    {
                        strResMsg = "Unable to End Application Job!";
                        return -9;
                    }
                    return -8;
                }

                // Each transaction record type with its own staging table is truncated for every
                // file, unlike the main staging table above.
                for (int iLoopCount = 0; iLoopCount < objParser.lstTrnRcs.Count(); iLoopCount++)
                {
                    if (objParser.lstTrnRcs[iLoopCount].strTempTable != null)
                    {
                        if (!objJobProcessor.TruncateAnyTable(objParser.lstTrnRcs[iLoopCount].strTempTable))
                        {
                            strResMsg = "Unable to Truncate Data from <" + objParser.lstTrnRcs[iLoopCount].strTempTable + "> !";
                            if (!objJobProcessor.EndApplicationJob(strResMsg, objJobProcessor.GetJobName(objParser.CardScheme)))
                            {
                                strResMsg = "Unable to End Application Job!";
                                return -9;
                            }
                            return -8;
                        }
                    }
                }

                // The log row is inserted for each file with that file's name and the shared file
                // number. The parser also receives the number, which presumably ties generated
                // rows to it.
                objChannelsLog.FILE_ID = objParser.InputFileName;
                objParser.iFileNumber = objChannelsLog.FILE_NUMBER;
                if (!objJobProcessor.Insert_Channels_Process_Log(objChannelsLog))
                {
                    strResMsg = "Unable to add Process Log!";
                    if (!objJobProcessor.EndApplicationJob(strResMsg, objJobProcessor.GetJobName(objParser.CardScheme)))
                    {
                        strResMsg = "Unable to End Application Job!";
                        return -11;
                    }
                    return -10;
                }

                objParser.objLogger.LogMsg("Before Prepare Statements ");
                // A null array signals a failure inside the parser and ends the run with -12.
                // Entries inside the array may still be null, and those are skipped below.
                astrInsertStatement = objParser.prepareInsertStatements();
                objParser.objLogger.LogMsg("After Prepare Statements ");

                if (astrInsertStatement == null)
                {
                    strResMsg = "Exception in Loading Data, Abnormal Exit!";
                    if (!objJobProcessor.EndApplicationJob(strResMsg, objJobProcessor.GetJobName(objParser.CardScheme)))
                    {
                        strResMsg = "Unable to End Application Job!";
                        return -13;
                    }
                    return -12;
                }

                // This value sets how many blocks the statements are split into, not how many
                // statements go in a block. Zero becomes one block holding everything. A value
                // above the count, or a negative one, becomes the count, giving one statement per
                // block.
                iNoOfBulkInserts = objParser.NoOfBulkInserts == 0 ? 1 : objParser.NoOfBulkInserts;
                if (iNoOfBulkInserts > astrInsertStatement.Count() || iNoOfBulkInserts < 0)
                    iNoOfBulkInserts = astrInsertStatement.Count();

                // The total starts at the array length and drops by one for each null entry found
                // while batching.
                objChannelsLog.TOTAL_RECORDS = astrInsertStatement.Count();
                objChannelsLog.RECORDS_LOADED = 0;

                objParser.objLogger.LogMsg("Start Preparing Batch Statements ");

                int iAffected;
                // The outer loop advances only through the inner loop or the null skip, and each
                // pass sends one anonymous begin/end block.
                for (int iLoop = 0; iLoop < astrInsertStatement.Count();)
                {
                    if (astrInsertStatement[iLoop] == null)
                    {
                        objChannelsLog.TOTAL_RECORDS--;
                        iLoop++;
                        continue;
                    }
                    // The argument sets the builder's initial capacity, which it grows past as
                    // statements are appended.
                    StringBuilder str = new StringBuilder(iNoOfBulkInserts);
                    str.Append("begin ");
                    int iBatchCount = 0; bool flagStat;
                    // Example: 10 statements with NoOfBulkInserts 3 gives 10 / 3 = 3 slots per
                    // block, so blocks of 3, 3, 3 and 1. A null entry uses up a slot, so that
                    // block holds fewer statements.
                    for (int i = 0; i < astrInsertStatement.Count() / iNoOfBulkInserts; i++)
                    {
                        // A null inside a block is skipped and counted off the total. If it was
                        // the last entry, the block is closed with whatever it already holds.
                        if (astrInsertStatement[iLoop] == null)
                        {
                            objChannelsLog.TOTAL_RECORDS--;
                            if (++iLoop >= astrInsertStatement.Count())
                                break;
                            continue;
                        }
                        str.Append(astrInsertStatement[iLoop] + ";\n");
                        // The slot index restarts at 0 for each block, so a commit follows the
                        // first statement of every block and then every 1000th slot after it.
                        if (i % 1000 == 0)
                        {
                            str.Append("commit;\n");
                        }

                        iLoop++;
                        iBatchCount++;
                        if (iLoop >= astrInsertStatement.Count())
                            break;
                    }
                    // The whole block runs as one statement, so success or failure is counted for
                    // all of its iBatchCount statements together.
                    str.Append(" end;");
                    flagStat = objJobProcessor.localDB.ExecuteNonQuery(str.ToString(), null, null, out iAffected);
                    if (flagStat)
                    {
                        // Debug logging shows only the last statement of the block, and its
                        // position printed as iLoop + 1.
                        objChannelsLog.RECORDS_LOADED = objChannelsLog.RECORDS_LOADED + iBatchCount;
                        if (objParser.Debug)
                        {
                            objParser.objLogger.LogMsg("INSERT STATEMENT: " + astrInsertStatement[iLoop - 1]);
                            objParser.objLogger.LogMsg("Successfully Inserted Record[" + (iLoop + 1) + "]  of[" + astrInsertStatement.Count() + "]");
                        }
                    }
                    else
                    {
                        // Failed blocks are counted as rejected and loading goes on with the next
                        // block. A failed block never ends the job.
                        objChannelsLog.RECORDS_REJECTED = objChannelsLog.RECORDS_REJECTED + iBatchCount;

                        if (objParser.Debug)
                        {
                            objParser.objLogger.LogMsg("INSERT STATEMENT: " + astrInsertStatement[iLoop - 1]);
                            objParser.objLogger.LogMsg("Failed to Insert Record [" + (iLoop + 1) + "]  of [" + astrInsertStatement.Count() + "]");
                        }
                    }
                }

                objParser.objLogger.LogMsg("Before Executing Populating To Transaction Table ");
                // The staging contents are copied into the main table only when neither name is
                // "IGNORE". This happens for every file, and the staging table was truncated only
                // before the first file.
                if (!objParser.TempTableName.ToUpper().Equals("IGNORE") && !objParser.MainTableName.ToUpper().Equals("IGNORE"))
                {
                    if (!objJobProcessor.PopulateTableFromTemp(objParser.TempTableName, objParser.MainTableName))
                    {
                        strResMsg = "Unable to Move Data from <" + objParser.TempTableName + "> to <" + objParser.MainTableName + ">!";
                        if (!objJobProcessor.EndApplicationJob(strResMsg, objJobProcessor.GetJobName(objParser.CardScheme)))
                        {
                            strResMsg = "Unable to End Application Job!";
                            return -17;
                        }
                        return -16;
                    }
                }
                objParser.objLogger.LogMsg("After Executing Populating To Transaction Table ");

                // Status starts at "001" and changes to "002" only when the optional procedure
                // reports success. Procedure failures are logged and do not stop the run.
                objChannelsLog.PROCESSING_STATUS = "001";
                if (!string.IsNullOrEmpty(objParser.FetchSPName))
                {
                    string spName;
                    string[,] inPara, outPara;
                    // The JSON key must match an InParameterValues entry in the DB config for the
                    // file number to replace that parameter's default.
                    JObject spcontent = new JObject();
                    spcontent.Add("P_FILE_NUMBER", objParser.iFileNumber);
                    objParser.objLogger.LogMsg("Before Executing Procedure 2 for Populating To Transaction Table ");
                    // The procedure definition is looked up by FetchSPName in the scheme's
                    // "_DB_Config.xml", using the same instance fields on every pass of the loop.
                    if (LoadSPConfiguration(strLogLocationIN, objParser.CardScheme, spcontent, objParser.FetchSPName, out spName, out inPara, out outPara))
                    {
                        string resultProcess;
                        try
                        {
                            DataTable resultSet = objJobProcessor.localDB.GetDataTableFromSP(spName, inPara, outPara, out resultProcess);
                            // Success is read from the procedure's result text, compared
                            // case-insensitively with "SUCCESSFUL". The returned table is not
                            // used.
                            if (resultProcess.ToUpper().Equals("SUCCESSFUL"))
                            {
                                objParser.objLogger.LogMsg("Transactions are successfully filled to Main table. ");
                                objChannelsLog.PROCESSING_STATUS = "002";
                            }
                            else
                                objParser.objLogger.LogMsg("Transactions could not be filled to Main table, with exception message as " + resultProcess);
                        }
                        catch (Exception e)
                        {
                            objParser.objLogger.LogMsg("Error in Store Procedure Configuration Processing with DB Exception< " + objParser.FetchSPName + ">  exeption is " + e.Message);
                        }
                    }
                    else
                    {
                        objParser.objLogger.LogMsg("Error in Store Procedure Configuration Processing< " + objParser.FetchSPName + ">");
                    }
                    objParser.objLogger.LogMsg("After Executing Procedure 2 for Populating To Transaction Table ");
                }

                // The per-file update stores the counts and status. Failing it ends the job and
                // returns -14, and input files are not moved.
                if (!objJobProcessor.Upate_Channels_Process_Log(objChannelsLog))
                {
                    strResMsg = "Unable to update Process Log!";
                    if (!objJobProcessor.EndApplicationJob(strResMsg, objJobProcessor.GetJobName(objParser.CardScheme)))
                    {
                        strResMsg = "Unable to End Application Job!";
                        return -15;
                    }
                    return -14;
                }
            }

            // Input files are moved to the backup folder only after every file has loaded, so an
            // early return leaves them in place.
            objParser.objLogger.LogMsg("Before Mvoing Files ");
            if (!objParser.MoveInputFilesToBackup())
            {
                strResMsg = "Unable to Move Files to Backup folder!";
                if (!objJobProcessor.EndApplicationJob(strResMsg, objJobProcessor.GetJobName(objParser.CardScheme)))
                {
                    strResMsg = "Unable to End Application Job!";
                    return -19;
                }
                return -18;
            }

            // The job is ended with "Successful" only after the move. If this fails the method
            // returns -20 even though the data and files were already handled.
            if (!objJobProcessor.EndApplicationJob("Successful", objJobProcessor.GetJobName(objParser.CardScheme)))
            {
                strResMsg = "Unable to End Application Job!";
                return -20;
            }
            objParser.objLogger.LogMsg("End Mvoing Files ");
            strResMsg = "Process Completed Successfully!!";
            return 0;
        }
    }
}
