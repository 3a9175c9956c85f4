// Stand-in for the application server, a whole host program that is not rebuilt here.
// Usage: DemandServer.exe PORT USER:PASSWORD [USER:PASSWORD ...]; it stops on Enter or at the end of its input.
using System;
using System.ServiceModel;
using KNmDemanBD.ServiceReference;

namespace DemandServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            for (int i = 1; i < args.Length; i++)
            {
                string[] pair = args[i].Split(new[] { ':' }, 2);
                DemandService.Users[pair[0]] = pair[1];
            }
            ServiceHost host = Open(args[0]);
            Console.WriteLine("DemandServer listening on port " + args[0]);
            Console.ReadLine();
            host.Close();
        }

        /// <summary>
        /// This hosts DemandService at the address that ServiceWrapper builds for the port.
        /// </summary>
        public static ServiceHost Open(string port)
        {
            ServiceHost host = new ServiceHost(typeof(DemandService));
            host.AddServiceEndpoint(typeof(IDemandService), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/" + nameof(IDemandService));
            host.Open();
            return host;
        }
    }
}
