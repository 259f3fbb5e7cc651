/*
 * Checks each offedk*.json.pdf file in the configured folder. For each one, it compares the
 * partner number the database holds for its document id with the number in the matching JSON file.
 * Main sets up logging first, then handles the files one by one. For each file it calls get_bp,
 * reads and deserializes the JSON into OnBaseDokument, and compares the two values. Each mismatch
 * is written to the log, appended to the report file and printed to the console.
 */
using GenDocCli;
using System;

using System.Data.SqlClient;
using System.Collections.Generic;
using Tool_Check_DokID_Partner.Properties;
using System.IO;
using Newtonsoft.Json;

namespace Tool_Check_DokID_Partner
{
    internal class Program
    {

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// At least three arguments are required, or indexing args throws: the log file path,
        /// args[1] and the report file path. A fourth, optional argument sets the log level.
        /// </summary>
        static void Main(string[] args)
        {
            // Log vorbereiten
            string log = args[0];
            string logsql = args[1];
            string reportFile = args[2];
            string loglevel = args.Length > 3 ? args[3] : "INFO";

            // Logger Configuration
            NLogConfigurator.Configure(log, loglevel);
            Logger.Info("Programmstart");

            //  x:\jsontemp
            DirectoryInfo dInfo = new DirectoryInfo(Settings.Default.Path);

            // Only the top level of the folder is searched. A file that does not match the pattern
            // is never checked.
            FileInfo[] files = dInfo.GetFiles("offedk*.json.pdf");

            foreach (FileInfo file in files)
            {
                Logger.Info("File: {0}", file.Name);
                // This is empty when the lookup failed for any reason, including when there is no
                // matching row. get_bp has logged the error, so the file is skipped, not reported.
                string bp = get_bp(file.Name);
                if (bp == "") continue;

                // The JSON file is found from the first 22 characters of the PDF name plus
                // ".json", in the same folder. If that file is missing, ReadAllText throws and
                // ends the run.
                string json = File.ReadAllText(Path.Combine(Settings.Default.Path, file.Name.Substring(0, 22) + ".json"));
                OnBaseDokument dref = JsonConvert.DeserializeObject<OnBaseDokument>(json);


                // A value with more than 8 characters is compared as a person number, and anything
                // else as a BP number.
                if (bp.Length > 8)
                {
                    // For example, a database value of 123456789 becomes "123456789", which has 9
                    // characters. It is therefore compared with personNummer, not bpNummer.
                    if (dref.personNummer != bp)
                    {
                        Logger.Error("Fehler: {0} - {1} - {2}", file.Name, dref.personNummer, bp);
                        // AppendAllText creates the report file if it does not exist. It adds one
                        // line per mismatch, so earlier runs' lines are kept.
                        File.AppendAllText(reportFile, "Personnummer stimmt nicht überein: " + dref.personNummer + " != " + bp + " " + file.Name + Environment.NewLine);
                        Console.WriteLine("Personnummer stimmt nicht überein: " + dref.personNummer + " != " + bp + " " + file.Name);

                    }
                } else
                {
                    if (dref.bpNummer != bp)
                    {
                        Logger.Error("Fehler: {0} - {1} - {2}", file.Name, dref.bpNummer, bp);
                        File.AppendAllText(reportFile, "BP-Nummer stimmt nicht überein: " + dref.bpNummer + " != " + bp + " " + file.Name + Environment.NewLine);
                        Console.WriteLine("BP-Nummer stimmt nicht überein: " + dref.bpNummer + " != " + bp + " " + file.Name);

                    }
                }

            }


            Logger.Info("Ende");
        }

        /// <summary>
        /// Uses the first 22 characters of the file name as the document id and reads nrpar00 from
        /// the first matching dokument row. The using blocks close the connection and command even
        /// when an exception is caught.
        /// </summary>
        static string get_bp(string fileName)
        {
            string dok = fileName.Substring(0,22);
            string sql = "SELECT top 1 nrpar00 from dokument where dokumentid=@dokumentid";
            using (SqlConnection conn = new SqlConnection(Settings.Default.Connectionstring))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                cmd.Parameters.AddWithValue("@dokumentid", dok);
                try
                {
                    conn.Open();
                    // Ausführung
                    int bp = (int)cmd.ExecuteScalar();
                    conn.Close();
                    return bp.ToString();
                }
                catch
                {
                    Logger.Error("Fehler beim Abrufen der BP-Nummer für DokumentID: {0}", dok);
                    return "";
                }
            }
        }

        // Checktool: hier den Inhalt der JSON-Dateien prüfe
        // insb. ob die BP-Nummer in der JSON mit der caseID der DB stimmt


        public class OnBaseDokument
        {
            public string dokumentTyp { get; set; }
            public string dokumentDatum { get; set; }
            public string dateiTyp { get; set; }
            public string bpNummer { get; set; }
            public string personNummer { get; set; }
            public string dokumentDatei { get; set; }
            public string ReferenceId { get; set; }
            public List<attribute> attributes { get; set; }  // Ermöglicht die Abbildung aller Parameter
        }

        /// <summary>
        /// There is no parameterless constructor, so Json.NET has to build each list entry through
        /// this constructor.
        /// </summary>
        public class attribute
        {
            public string fieldname { get; set; }
            public string fieldvalue { get; set; }

            public attribute(string fname, string fvalue)
            {
                this.fieldname = fname;
                this.fieldvalue = fvalue;

            }
        }
    }
}
