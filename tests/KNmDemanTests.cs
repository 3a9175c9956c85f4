using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using DemandServer;
using KNmDemanBD;
using Xunit;

namespace KNmDemanBD.Tests
{
    /// <summary>
    /// These run KNmDeman against the stand-in server, hosted in this process on a free loopback
    /// port, and read what the server received from the line it prints for each call.
    /// </summary>
    public class KNmDemanTests : IDisposable
    {
        /// <summary>
        /// Collects the service's per-call lines; assertions match substrings of the whole text.
        /// </summary>
        readonly StringWriter log = new StringWriter();
        readonly string port;
        readonly KNmDeman deman = new KNmDeman();
        /// <summary>
        /// Stays null in tests that never call Connect, which is why Dispose uses the
        /// null-conditional call.
        /// </summary>
        ServiceHost host;

        /// <summary>
        /// Seeds the shared user table once, so LogIn's pair is valid unless a test changes it.
        /// </summary>
        static KNmDemanTests()
        {
            DemandService.Users["ana"] = "clave1";
        }

        public KNmDemanTests()
        {
            Console.SetOut(log);
            // Port 0 lets the system choose a free loopback port; the listener is stopped at once
            // so Program.Open can bind the same number later.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
        }

        public void Dispose()
        {
            host?.Abort();
        }

        void Connect()
        {
            host = Program.Open(port);
            deman.Set_Appserver("localhost", port);
        }

        void LogIn()
        {
            Connect();
            // Asserting here keeps a later failure from being a hidden login failure.
            Assert.Equal(1, deman.ProgramLogin(new object[] { "ana", "clave1" }, out _, out _));
        }

        void RestartServer()
        {
            // Abort drops every session, so the next call from deman reaches a new service
            // instance where no user has logged in.
            host.Abort();
            host = Program.Open(port);
        }

        [Fact]
        public void CallBeforeSetAppserverReachesCallerAsComException()
        {
            // This local instance never gets Set_Appserver, and the failure must reach the caller
            // as a COMException.
            IKNmDeman deman = new KNmDeman();
            Assert.Throws<COMException>(() => deman.BuscarFechaServidor());
        }

        [Fact]
        public void ProgramLoginLogsInWithAGivenPair()
        {
            Connect();
            Assert.Equal(1, deman.ProgramLogin(new object[] { "ana", "clave1" }, out object dataOut, out string error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void BuscarFechaServidorGivesTheServersClock()
        {
            LogIn();
            Assert.InRange(deman.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void GenericSendsTheDataAndGivesBackTheAnswer()
        {
            LogIn();
            Assert.Equal(0, deman.Generic(new object[] { "consulta", 1 }, out object dataOut));
            // Echo puts the session's user and company ahead of the data; the company stays ""
            // until AsignaEmpresa.
            Assert.Equal(new object[] { "ana", "", "consulta", 1 }, dataOut);
        }

        [Fact]
        public void ActualizarSalidasSendsTheProgramCode()
        {
            LogIn();
            deman.ActualizarSalidas("P001");
            Assert.Contains("ActualizarSalidas(\"P001\")", log.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArregloGivesOneEntryPerProgram()
        {
            LogIn();
            deman.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "-x", "A", "ana", out object paths);
            // Each program code is joined to the parameters with one space: "P1" and "-x" give "P1
            // -x".
            Assert.Equal(new object[] { "P1 -x", "P2 -x" }, paths);
        }

        [Fact]
        public void GenerarRMTReturnsTheServersCount()
        {
            LogIn();
            Assert.Equal(3, deman.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresaSetsTheSessionsCompany()
        {
            LogIn();
            deman.AsignaEmpresa(new object[] { "E01" });
            deman.Generic(new object[] { "x" }, out object dataOut);
            Assert.Equal(new object[] { "ana", "E01", "x" }, dataOut);
        }

        [Fact]
        public void EjecutarSQLGivesBackTheAnswerAndError()
        {
            LogIn();
            Assert.Equal(0, deman.EjecutarSQL(new object[] { "select 1" }, out object dataOut, out string error));
            Assert.Equal(new object[] { "ana", "", "select 1" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void DiviPolGivesBackTheAnswerAndError()
        {
            LogIn();
            Assert.Equal(0, deman.DiviPol(new object[] { "05" }, out object dataOut, out string error));
            Assert.Equal(new object[] { "ana", "", "05" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProviderCallsKeepAndReadPackets()
        {
            LogIn();
            object ownerData = null;
            object parameters = DBNull.Value;
            // The service returns null, which reaches the caller as DBNull.Value.
            Assert.Equal(DBNull.Value, deman.AS_ApplyUpdates("Clientes", new byte[] { 1, 2 }, 0, out int errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            deman.AS_ApplyUpdates("Clientes", new byte[] { 3 }, 0, out errorCount, ref ownerData);
            // Count 1 takes only the first packet, {1, 2}; -1 below takes both, concatenated into
            // {1, 2, 3}.
            Assert.Equal(new byte[] { 1, 2 }, deman.AS_GetRecords("Clientes", 1, out int recsOut, 0, "", ref parameters, ref ownerData));
            Assert.Equal(1, recsOut);
            Assert.Equal(new byte[] { 1, 2, 3 }, deman.AS_GetRecords("Clientes", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            Assert.Equal(2, recsOut);
            Assert.Equal("Clientes", deman.AS_GetProviderNames());
            // AS_GetParams and, below, AS_Execute's OwnerData both give the number of packets
            // kept, 2.
            Assert.Equal(2, deman.AS_GetParams("Clientes", ref ownerData));
            Assert.Equal(new byte[] { 3 }, deman.AS_RowRequest("Clientes", new byte[] { 3 }, 0, ref ownerData));
            deman.AS_Execute("Clientes", "borrar", ref parameters, ref ownerData);
            Assert.Equal(2, ownerData);
            // User, empty company and "a" are joined with ";", giving "ana;;a".
            Assert.Equal("ana;;a", deman.AS_DataRequest("Clientes", new object[] { "a" }));
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            LogIn();
            deman.Dispose();
            COMException error = Assert.Throws<COMException>(() => deman.BuscarFechaServidor());
            Assert.Contains("ObjectDisposedException", error.Message);
        }

        [Fact]
        public void RefusedLoginReturnsZeroWithTheServersText()
        {
            Connect();
            // A refused login returns 0 with the server's text instead of throwing.
            Assert.Equal(0, deman.ProgramLogin(new object[] { "ana", "otra" }, out _, out string error));
            Assert.StartsWith("Usuario o contraseña no válidos", error);
        }

        [Fact]
        public void ServiceFaultReachesCallerAsComExceptionWithItsText()
        {
            Connect();
            // The service's FaultException text survives into the COMException message, for AS_
            // calls as well.
            Assert.Contains("requiere ProgramLogin", Assert.Throws<COMException>(() => deman.Generic(new object[] { "x" }, out _)).Message);
            Assert.Contains("requiere ProgramLogin", Assert.Throws<COMException>(() => deman.AS_GetProviderNames()).Message);
        }

        [Fact]
        public void AsGetRecordsSendsCommandTextAndParamsAsTheContractTakesThem()
        {
            LogIn();
            object ownerData = null;
            // Whatever Params holds, it comes back as "", and the logged lines show what was sent:
            // a null CommandText as "", DBNull as {""}, 5 as {5} and an array unchanged.
            foreach (object sent in new object[] { DBNull.Value, 5, new object[] { "a", "b" } })
            {
                object parameters = sent;
                deman.AS_GetRecords("Clientes", -1, out _, 0, null, ref parameters, ref ownerData);
                Assert.Equal("", parameters);
            }
            Assert.Contains("AS_GetRecords(\"Clientes\", -1, 0, \"\", {\"\"}, null)", log.ToString());
            Assert.Contains("AS_GetRecords(\"Clientes\", -1, 0, \"\", {5}, null)", log.ToString());
            Assert.Contains("AS_GetRecords(\"Clientes\", -1, 0, \"\", {\"a\", \"b\"}, null)", log.ToString());
        }

        [Fact]
        public void GenericAndAsDataRequestSendDBNullAsOneEmptyString()
        {
            LogIn();
            // DBNull data is sent as one empty string, so the echo is user, company and "".
            deman.Generic(DBNull.Value, out object dataOut);
            Assert.Equal(new object[] { "ana", "", "" }, dataOut);
            Assert.Equal("ana;;", deman.AS_DataRequest("Clientes", DBNull.Value));
        }

        [Fact]
        public void AfterServerRestartAsCallsAndEjecutarSQLRepeatTheLoginWhileGenericReportsInactivity()
        {
            LogIn();
            object parameters = DBNull.Value;
            object ownerData = null;
            RestartServer();
            // The repeated login gives a new session with no packets kept, hence an empty array.
            Assert.Equal(new byte[0], deman.AS_GetRecords("Clientes", -1, out _, 0, "", ref parameters, ref ownerData));
            RestartServer();
            Assert.Equal(0, deman.EjecutarSQL(new object[] { "select 1" }, out _, out _));
            // Changing the shared password makes the automatic repeated login fail; the finally
            // block restores it for the other tests.
            DemandService.Users["ana"] = "cambiada";
            RestartServer();
            try
            {
                COMException refused = Assert.Throws<COMException>(() => deman.AS_GetRecords("Clientes", -1, out _, 0, "", ref parameters, ref ownerData));
                Assert.StartsWith("Usuario o contraseña no válidos", refused.Message);
            }
            finally
            {
                DemandService.Users["ana"] = "clave1";
            }
            RestartServer();
            // Generic does not log in again; it ends its message with the inactivity text instead.
            COMException error = Assert.Throws<COMException>(() => deman.Generic(new object[] { "x" }, out _));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", error.Message);
        }

        [Fact]
        public void ProgramLoginAgainstAServerThatWentAwayReturnsZeroWithTheErrorText()
        {
            LogIn();
            host.Abort();
            // With the host gone, ProgramLogin returns 0 and a non-empty error, and dataOut holds
            // 0, instead of throwing.
            Assert.Equal(0, deman.ProgramLogin(new object[] { "ana", "clave1" }, out object dataOut, out string error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }
    }
}
