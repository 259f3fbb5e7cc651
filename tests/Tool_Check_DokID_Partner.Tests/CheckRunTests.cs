/*
 * Runs the program in-process against a database served by a Python script seeded from SQL, then
 * checks the report and tool log it writes. Run points Settings.Default at a per-test temp folder
 * and the script's printed port, invokes the entry point, and kills the script afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using NLog;
using Tool_Check_DokID_Partner.Properties;
using Xunit;

namespace Tool_Check_DokID_Partner.Tests
{
    public class CheckRunTests
    {
        readonly string dir = Directory.CreateTempSubdirectory().FullName;

        void Document(string id, string json)
        {
            // An empty .json.pdf file sits beside each .json; findings in the report name the .pdf
            // file.
            File.WriteAllText(Path.Combine(dir, id + ".json.pdf"), "");
            File.WriteAllText(Path.Combine(dir, id + ".json"), json);
        }

        // Runs the program over the folder against a stand-in seeded with the given rows.
        string[] Run(string rows)
        {
            string seed = Path.Combine(dir, "seed.sql");
            // Rows must be a non-empty list of (id, number) SQL tuples.
            File.WriteAllText(seed, "create table dokument (dokumentid text, nrpar00 int); insert into dokument values " + rows + ";");
            var start = new ProcessStartInfo("python3") { RedirectStandardOutput = true };
            foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "sqlserver.py"), "0", seed })
                start.ArgumentList.Add(arg);
            using Process stub = Process.Start(start);
            try
            {
                Settings.Default.Path = dir;
                // Blocks until the script prints its first line, used as the port.
                Settings.Default.Connectionstring = "data source=127.0.0.1," + stub.StandardOutput.ReadLine() + ";initial catalog=beltatra_dms;user id=sa;password=x";
                string[] args = { Path.Combine(dir, "tool.log"), Path.Combine(dir, "sql.log"), Path.Combine(dir, "report.txt") };
                typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { args });
                LogManager.Flush();
                return File.ReadAllLines(args[2]);
            }
            finally
            {
                // Runs even if the program throws.
                stub.Kill();
            }
        }

        [Fact]
        public void ReportsTheDocumentWhoseBpNumberDiffers()
        {
            Document("offedk0000000000000001", "{\"bpNummer\":\"12345678\"}");
            Document("offedk0000000000000002", "{\"bpNummer\":\"11111111\"}");

            // Document 2 differs: JSON value first, database value second; matching document 1
            // adds nothing.
            string[] report = Run("('offedk0000000000000001', 12345678), ('offedk0000000000000002', 22222222)");

            Assert.Equal(new[] { "BP-Nummer stimmt nicht überein: 11111111 != 22222222 offedk0000000000000002.json.pdf" }, report);
        }

        [Fact]
        public void PersonNumbersUnknownIdsAndAnExistingReport()
        {
            File.WriteAllText(Path.Combine(dir, "report.txt"), "earlier finding" + Environment.NewLine);
            // With personNummer set, nrpar00 is compared to it, so document 3 is silent despite
            // bpNummer 1.
            Document("offedk0000000000000003", "{\"bpNummer\":\"1\",\"personNummer\":\"123456789\"}");
            Document("offedk0000000000000004", "{\"bpNummer\":\"1\",\"personNummer\":\"999999999\"}");
            Document("offedk0000000000000005", "{\"bpNummer\":\"33333333\"}");

            string[] report = Run("('offedk0000000000000003', 123456789), ('offedk0000000000000004', 123456780)");

            // Order is not checked; the earlier line must survive beside the new finding.
            Assert.Equivalent(new[]
            {
                "Personnummer stimmt nicht überein: 999999999 != 123456780 offedk0000000000000004.json.pdf",
                "earlier finding",
            }, report, strict: true);
            // Document 5 has no row, so it is logged as an error instead of reported.
            Assert.Contains("|ERROR|Fehler beim Abrufen der BP-Nummer für DokumentID: offedk0000000000000005|",
                File.ReadAllText(Path.Combine(dir, "tool.log")));
        }
    }
}
