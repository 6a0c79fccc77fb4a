/*
 * xUnit tests that drive CSGenericParser, CSFileJobProcessor, DBAccess and EJCSLoader with the
 * sample VISA configuration and a live MySQL database. Parallel runs are switched off because each
 * test changes the process-wide current directory, and several tests empty shared tables such as
 * APPLICATION_JOBS and CHANNELS_PROCESS_LOG. The parser is always loaded with the licence check
 * failing, so Load_CS itself is checked only as far as its early returns.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using BelvoNia;
using EvlevexCSGenParser;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs in a copy of examples/LoadCS/sample, against the database that db/setup.sh prepares.
public class LoaderTests
{
    /// <summary>
    /// With the usual bin/configuration/framework output folders, five steps up from the test
    /// binaries reach the folder that holds examples.
    /// </summary>
    static readonly string strSample = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../examples/LoadCS/sample"));

    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets a fresh copy with its
    /// subfolders kept. The current directory moves there, so relative paths such as ., in and
    /// backup point into the copy.
    /// </summary>
    public LoaderTests()
    {
        string strDir = Directory.CreateTempSubdirectory().FullName;
        foreach (string strFile in Directory.GetFiles(strSample, "*", SearchOption.AllDirectories))
        {
            string strTarget = Path.Combine(strDir, Path.GetRelativePath(strSample, strFile));
            Directory.CreateDirectory(Path.GetDirectoryName(strTarget));
            File.Copy(strFile, strTarget);
        }
        Directory.SetCurrentDirectory(strDir);
    }

    static CSGenericParser LoadParser(string strProcDate = "20261210")
    {
        // Log location . puts the parser log into the copy, and 20261210 is the date of the sample
        // input file.
        CSGenericParser objParser = new CSGenericParser(".", strProcDate);
        string strProcSelectQuery;
        // Every test that loads the parser requires the licence check to have failed, leaving
        // Invalid License in the query text.
        Assert.True(objParser.Load("VISA_Config.xml", out strProcSelectQuery));
        Assert.Equal("Invalid License", strProcSelectQuery);
        return objParser;
    }

    // The connection string as Load_CS builds it, with the plain user.
    static CSFileJobProcessor NewJobProcessor(CSGenericParser objParser)
    {
        return new CSFileJobProcessor(".", "Data Source =" + objParser.DBName + "; User Id = evlevex ; Password =evlevex;", objParser.CardScheme);
    }

    [Fact]
    public void LoadSPConfiguration_TakesValuesFromContentElseDefaults()
    {
        string strProcName;
        string[,] strIn, strOut;
        // A null content object leaves the configured value 0 for P_FILE_NUMBER.
        Assert.True(new EJCSLoader().LoadSPConfiguration(".", "VISA", null, "FetchVisa", out strProcName, out strIn, out strOut));
        Assert.Equal("FETCH_VISA", strProcName);
        Assert.Equal(new[] { "P_FILE_NUMBER", "Int32", "0", "P_RESULT", "VarChar" }, new[] { strIn[0, 0], strIn[0, 1], strIn[0, 2], strOut[0, 0], strOut[0, 1] });
        // The function name is matched regardless of case, and a content property named after a
        // parameter replaces that parameter's value.
        Assert.True(new EJCSLoader().LoadSPConfiguration(".", "VISA", new JObject { ["P_FILE_NUMBER"] = 7 }, "FETCHVISA", out strProcName, out strIn, out strOut));
        Assert.Equal("7", strIn[0, 2]);

        // The changed copy is named for card scheme BAD, the one passed next, and its two-type
        // entry must make the configuration fail to load.
        File.WriteAllText("BAD_DB_Config.xml", File.ReadAllText("VISA_DB_Config.xml").Replace(">Int32<", ">Int32,VarChar<"));
        Assert.False(new EJCSLoader().LoadSPConfiguration(".", "BAD", null, "FetchVisa", out strProcName, out strIn, out strOut));
    }

    [Fact]
    public void Load_CS_EndsAtTheLicenceOrWithoutConfiguration()
    {
        string strResMsg;
        // VISA stops at the licence with -2, while MASTER, for which the copy holds no
        // configuration, stops earlier with -1.
        Assert.Equal(-2, new EJCSLoader().Load_CS(".", "20261210", "VISA", out strResMsg));
        Assert.Equal("The Product License is tempered or is not valid for this CardScheme!", strResMsg);
        Assert.Equal(-1, new EJCSLoader().Load_CS(".", "20261210", "MASTER", out strResMsg));
    }

    [Fact]
    public void Parser_FindsChecksAndBacksUpInputFiles()
    {
        CSGenericParser objParser = LoadParser();
        int iCount;
        string[] arrFilePath;
        string strResMsg = "";
        // A date with no matching input file fails the file check.
        Assert.False(LoadParser("20261211").checkInputFileExists(out iCount, out arrFilePath));
        Assert.True(objParser.checkInputFileExists(out iCount, out arrFilePath));
        Assert.Equal(1, iCount);
        Assert.True(objParser.CheckFileHealth(objParser.VerifyHealth, ref strResMsg));
        // The appended line becomes the last non-blank line, so the trailer check fails and names
        // the file.
        File.AppendAllText(arrFilePath[0], "0541\n");
        Assert.False(objParser.CheckFileHealth(objParser.VerifyHealth, ref strResMsg));
        Assert.Contains("VISA_20261210_01.txt", strResMsg);
        // Moving relies on the file list that checkInputFileExists kept for the 20261210 parser.
        Assert.True(objParser.MoveInputFilesToBackup());
        Assert.True(File.Exists("backup/VISA_20261210_01.txt"));
        Assert.Empty(Directory.GetFiles("in"));
    }

    [Fact]
    public void Parser_PreparesInsertStatementsForRecordsOnly()
    {
        CSGenericParser objParser = LoadParser();
        // prepareInsertStatements reads this exact name under the input folder, and 9 appears as
        // the first value of each statement.
        objParser.InputFileName = "VISA_20261210_01.txt";
        objParser.iFileNumber = 9;
        // Only the two record lines of the sample yield statements, and the quote in O'HARA is
        // doubled.
        Assert.Equal(new[] {
            "INSERT INTO VISA_TEMP (FILE_NUMBER, CARD_NO, MERCHANT, AMOUNT) VALUES (9, '4111111111111111', 'CORNER SHOP', '000000012345')",
            "INSERT INTO VISA_TEMP (FILE_NUMBER, CARD_NO, MERCHANT, AMOUNT) VALUES (9, '4000000000000002', 'O''HARA BOOKS', '000000005000')" }, objParser.prepareInsertStatements());
        File.AppendAllText("in/VISA_20261210_01.txt", "0541\n");
        // With the appended line, the whole call returns null rather than a shorter list.
        Assert.Null(objParser.prepareInsertStatements());
    }

    [Fact]
    public void JobControl_StartsRunsAndEnds()
    {
        CSFileJobProcessor objJobProcessor = NewJobProcessor(LoadParser());
        string strJobName = objJobProcessor.GetJobName("VISA");
        // Emptying the table first stops rows left by earlier runs from making the job look
        // already running.
        Assert.True(objJobProcessor.TruncateAnyTable("APPLICATION_JOBS"));
        Assert.False(objJobProcessor.CheckIfJobRunning(strJobName));
        Assert.True(objJobProcessor.StartApplicationJob("20261210", "VISA_{0}_*.txt", strJobName));
        Assert.True(objJobProcessor.CheckIfJobRunning(strJobName));
        Assert.True(objJobProcessor.EndApplicationJob("Successful", strJobName));
        Assert.False(objJobProcessor.CheckIfJobRunning(strJobName));
        DataRow objRow = objJobProcessor.localDB.GetDataTable("SELECT STATUS, MESSAGE FROM APPLICATION_JOBS WHERE END_TIME IS NOT NULL", null, null).Rows[0];
        Assert.Equal(new object[] { "ENDED", "Successful" }, objRow.ItemArray);
    }

    [Fact]
    public void ProcessLog_InProcessThenProcessed_AndPreviousDay()
    {
        CSFileJobProcessor objJobProcessor = NewJobProcessor(LoadParser());
        // An empty log counts as having the previous day, so the first check passes.
        Assert.True(objJobProcessor.TruncateAnyTable("CHANNELS_PROCESS_LOG"));
        Assert.True(objJobProcessor.CheckPreviousDayFileProcessed("20261210", "1"));
        Channels_Process_log objLog = new Channels_Process_log { FILE_NUMBER = objJobProcessor.GetNextFileID("FILE_NUMBER_SEQ"), FILE_ID = "VISA_20261210_01.txt", FILE_DATE = "20261210", CHANNEL = "1", PROCESSING_STATUS = "001" };
        // Each GetNextFileID call takes a new number, one above the last.
        Assert.Equal(objLog.FILE_NUMBER + 1, objJobProcessor.GetNextFileID("FILE_NUMBER_SEQ"));
        Assert.True(objJobProcessor.Insert_Channels_Process_Log(objLog));
        Assert.True(objJobProcessor.CheckFileInProcess(objLog.FILE_ID, "1"));
        Assert.False(objJobProcessor.CheckFileProcessed(objLog.FILE_ID, "1"));

        objLog.PROCESSING_STATUS = "002";
        objLog.RECORDS_LOADED = 2;
        Assert.True(objJobProcessor.Upate_Channels_Process_Log(objLog));
        Assert.False(objJobProcessor.CheckFileInProcess(objLog.FILE_ID, "1"));
        Assert.True(objJobProcessor.CheckFileProcessed(objLog.FILE_ID, "1"));
        Assert.Equal("002", objJobProcessor.localDB.GetDataTable("SELECT PROCESSING_STATUS FROM CHANNELS_PROCESS_LOG WHERE RECORDS_LOADED = 2", null, null).Rows[0][0]);
        // 20261211 finds the finished 20261210 row, while 20261212 needs a 20261211 row that does
        // not exist.
        Assert.True(objJobProcessor.CheckPreviousDayFileProcessed("20261211", "1"));
        Assert.False(objJobProcessor.CheckPreviousDayFileProcessed("20261212", "1"));
    }

    [Fact]
    public void Load_BatchMovesToMainAndFetchProcedureReturnsRows()
    {
        CSGenericParser objParser = LoadParser();
        CSFileJobProcessor objJobProcessor = NewJobProcessor(objParser);
        int iCount, iAffected;
        string[] arrFilePath;
        Assert.True(objParser.checkInputFileExists(out iCount, out arrFilePath));
        objParser.InputFileName = Path.GetFileName(arrFilePath[0]);
        // The file number comes from the configured sequence and is written into every prepared
        // statement.
        objParser.iFileNumber = objJobProcessor.GetNextFileID(objParser.FileNumberSeqName);
        Assert.True(objJobProcessor.TruncateAnyTable(objParser.TempTableName) && objJobProcessor.TruncateAnyTable(objParser.MainTableName));
        string[] astrInsertStatement = objParser.prepareInsertStatements();
        // Both prepared statements, one for each sample record, go in one command text.
        Assert.True(objJobProcessor.localDB.ExecuteNonQuery("begin " + astrInsertStatement[0] + ";\ncommit;\n" + astrInsertStatement[1] + ";\n end;", null, null, out iAffected));
        Assert.True(objJobProcessor.PopulateTableFromTemp(objParser.TempTableName, objParser.MainTableName));
        // PopulateTableFromTemp emptied the temp table after copying it.
        Assert.Empty(objJobProcessor.localDB.GetDataTable("SELECT * FROM VISA_TEMP", null, null).Rows);

        string strProcName, strResult;
        string[,] strIn, strOut;
        // P_FILE_NUMBER carries this run's file number into the fetch procedure's IN parameter.
        Assert.True(new EJCSLoader().LoadSPConfiguration(".", "VISA", new JObject { ["P_FILE_NUMBER"] = objParser.iFileNumber }, objParser.FetchSPName, out strProcName, out strIn, out strOut));
        DataTable objRows = objJobProcessor.localDB.GetDataTableFromSP(strProcName, strIn, strOut, out strResult);
        // The first OUT parameter gives the result text.
        Assert.Equal("SUCCESSFUL", strResult);
        Assert.Equal(new object[] { "4111111111111111", "4000000000000002" }, objRows.Rows.Cast<DataRow>().Select(objRow => objRow["CARD_NO"]));
        // The doubled quote is stored as a single one.
        Assert.Equal("O'HARA BOOKS", objRows.Rows[1]["MERCHANT"]);
    }

    [Fact]
    public void Database_RefusesAndStepsReturnFalse()
    {
        CSFileJobProcessor objJobProcessor = NewJobProcessor(LoadParser());
        Assert.False(objJobProcessor.TruncateAnyTable("NO_SUCH_TABLE"));
        // The copy from a missing table fails, so the delete never runs and the result is false.
        Assert.False(objJobProcessor.PopulateTableFromTemp("NO_SUCH_TABLE", "VISA_TXN"));
        // A user the database refuses makes opening the connection fail, which ExecuteNonQuery
        // turns into false.
        Assert.False(new CSFileJobProcessor(".", "Data Source =localhost;Database=evlevex; User Id = nobody ; Password =none;", "VISA").StartApplicationJob("20261210", "VISA_{0}_*.txt", "VISA_CS_LOADER"));
    }
}
