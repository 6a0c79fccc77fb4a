/*
 * Holds one CHANNELS_PROCESS_LOG row for CSFileJobProcessor's insert and update.
 */
namespace EvlevexCSGenParser
{
    public class Channels_Process_log
    {
        public string PROCESSING_STATUS, CHANNEL, FILE_DATE, FILE_ID;
        public int FILE_NUMBER, TOTAL_RECORDS, RECORDS_LOADED, RECORDS_REJECTED;
    }
}
