// The COM client's part: it creates KNmDeman by its ProgID, as the desktop program does, and calls
// each job once, printing what it gets. Usage: Example.exe HOST PORT USER PASSWORD
using System;
using System.Text;
using KNmDemanBD;
using Microsoft.VisualBasic;

namespace Example
{
    static class Program
    {
        /// <summary>
        /// Object arrays print as "{a, b}" and anything else goes through Convert.ToString.
        /// </summary>
        static string Show(object value)
        {
            return value is object[] items ? "{" + string.Join(", ", items) + "}" : Convert.ToString(value);
        }

        static void Main(string[] args)
        {
            // The object is made by its registered ProgID, so the COM class must be registered on
            // this machine.
            object created = Interaction.CreateObject("KNmDemanBD.KNmDeman");
            IKNmDeman deman = (IKNmDeman)created;
            // One COM object serves both interfaces, so the same instance is cast twice.
            Midas.IAppServer appServer = (Midas.IAppServer)created;
            // The host and port must be set before any other call; a call made before this one
            // fails with a COMException.
            deman.Set_Appserver(args[0], args[1]);

            int login = deman.ProgramLogin(new object[] { args[2], args[3] }, out object dataOut, out string error);
            Console.WriteLine("ProgramLogin: " + login + " " + Show(dataOut) + " " + error);
            Console.WriteLine("BuscarFechaServidor: " + deman.BuscarFechaServidor());

            object ownerData = null;
            object applied = appServer.AS_ApplyUpdates("Clientes", Encoding.UTF8.GetBytes("cliente 1"), 0, out int errorCount, ref ownerData);
            // An update that returns no value reaches the caller as DBNull.Value.
            Console.WriteLine("AS_ApplyUpdates: " + (applied is DBNull ? "DBNull" : Show(applied)) + ", ErrorCount " + errorCount);
            // Params is passed by reference; its value after the call is the one returned by the
            // server.
            object parameters = DBNull.Value;
            // A count of -1 asks for every record.
            object records = appServer.AS_GetRecords("Clientes", -1, out int recsOut, 0, null, ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + recsOut + " " + Encoding.UTF8.GetString((byte[])records));

            int generic = deman.Generic(new object[] { "consulta", 1 }, out dataOut);
            Console.WriteLine("Generic: " + generic + " " + Show(dataOut));
            ((IDisposable)created).Dispose();
            Console.WriteLine("Dispose: done");
        }
    }
}
