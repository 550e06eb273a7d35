// Plays the COM client's part: creates KNmPcaht and calls it through the two interfaces that a
// COM client sees. Usage: mono Client.exe SERVER SERVICE USER PASSWORD [PROVIDER ROW...]
using System;
using System.Runtime.InteropServices;
using KNmPcahtBD;

namespace Client
{
    static class Program
    {
        static int Main(string[] args)
        {
            // The one object created here answers through both interfaces a COM client sees, so
            // the two casts below reach the same instance, and the finally block disposes it
            // however Main leaves.
            KNmPcaht created = new KNmPcaht();
            IKNmPcaht server = created;
            Midas.IAppServer provider = created;
            try
            {
                server.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                // A result of 1 means the login failed and error holds the server's text; the
                // program prints that text and exits with code 1.
                int result = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + result);
                if (result == 1)
                {
                    Console.WriteLine(error);
                    return 1;
                }
                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
                if (args.Length > 4)
                {
                    object owner = null;
                    int errorCount;
                    // The rows after PROVIDER are joined with newlines into one delta: the
                    // arguments "a" "b" give "a\nb". With PROVIDER alone the delta is "".
                    provider.AS_ApplyUpdates(args[4], string.Join("\n", args, 5, args.Length - 5), 0, out errorCount, ref owner);
                    // As the tests show, a DBNull filter matches every row; a Count of -1 asks for
                    // no limit.
                    object filter = DBNull.Value;
                    int recsOut;
                    Console.WriteLine("AS_GetRecords:\n" + provider.AS_GetRecords(args[4], -1, out recsOut, 0, "", ref filter, ref owner));
                    Console.WriteLine("RecsOut: " + recsOut);
                }
                return 0;
            }
            catch (COMException e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }
            finally
            {
                created.Dispose();
            }
        }
    }
}
