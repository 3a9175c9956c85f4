// Stand-in for the application server's service: it answers from what its session has been sent, and
// prints one line for each call it serves. Only what crosses Mono's WCF travels in an object slot:
// strings, numbers, dates and byte[].
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmDemanBD.ServiceReference;

namespace DemandServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class DemandService : IDemandService
    {
        /// <summary>
        /// The USER:PASSWORD pairs given on the command line.
        /// </summary>
        public static readonly Dictionary<string, string> Users = new Dictionary<string, string>();
        const string Separator = ";";
        string user;
        string company = "";
        readonly Dictionary<string, List<byte[]>> providers = new Dictionary<string, List<byte[]>>();

        static string Show(object value)
        {
            if (value == null) return "null";
            if (value is object[] items) return "{" + string.Join(", ", items.Select(Show)) + "}";
            if (value is byte[] bytes) return bytes.Length + " bytes";
            return value is string ? "\"" + value + "\"" : Convert.ToString(value);
        }

        void Serve(string operation, params object[] args)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", args.Select(Show)) + ")");
            if (user == null)
                throw new FaultException("No hay sesión iniciada: " + operation + " requiere ProgramLogin");
        }

        object[] Echo(object[] data)
        {
            return new object[] { user, company }.Concat(data).ToArray();
        }

        List<byte[]> Packets(string provider)
        {
            if (!providers.TryGetValue(provider, out List<byte[]> packets))
                providers[provider] = packets = new List<byte[]>();
            return packets;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string name = Convert.ToString(pDataIN[0]);
            Console.WriteLine("ProgramLogin(" + Show(name) + ")");
            if (Users.TryGetValue(name, out string password) && password == Convert.ToString(pDataIN[1]))
            {
                user = name;
                pDataOUT = new object[] { user };
                pStError = "";
                return 1;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o contraseña no válidos: " + name;
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Serve("Generic", (object)pDataIN);
            pDataOUT = Echo(pDataIN);
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Serve("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Serve("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Serve("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(code => (object)(code + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Serve("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Serve("AsignaEmpresa", (object)pDataIN);
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Serve("EjecutarSQL", (object)pDataIN);
            pDataOUT = Echo(pDataIN);
            pStError = "";
            return 0;
        }

        public int DiviPol(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Serve("DiviPol", (object)pDataIn);
            pDataOut = Echo(pDataIn);
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Serve("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Packets(ProviderName).Add((byte[])Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Serve("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            List<byte[]> packets = Packets(ProviderName).Take(Count == -1 ? int.MaxValue : Count).ToList();
            RecsOut = packets.Count;
            return packets.SelectMany(packet => packet).ToArray();
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Serve("AS_DataRequest", ProviderName, Data);
            return string.Join(Separator, Echo(Data));
        }

        public object AS_GetProviderNames()
        {
            Serve("AS_GetProviderNames");
            return string.Join(Separator, providers.Where(provider => provider.Value.Count > 0).Select(provider => provider.Key));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Serve("AS_GetParams", ProviderName, OwnerData);
            return Packets(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Serve("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Packets(ProviderName).Find(packet => Row is byte[] row && packet.SequenceEqual(row));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Serve("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            OwnerData = Packets(ProviderName).Count;
        }
    }
}
