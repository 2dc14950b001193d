// Starts the server stand-ins on 127.0.0.1: "api" (web API, API_PORT / API_USERS_FILE),
// "photon" (Photon server, PHOTON_PORT) or "all"; runs until killed.
using System;
using System.Threading;

namespace Servers
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string mode = args.Length > 0 ? args[0] : "";
            if (mode != "api" && mode != "photon" && mode != "all")
            {
                Console.Error.WriteLine("usage: Servers api|photon|all");
                return 1;
            }
            if (mode != "photon")
            {
                int port = Setting("API_PORT", 5080);
                new ApiServer(port, Environment.GetEnvironmentVariable("API_USERS_FILE") ?? "./api-users.json").Start();
                Console.WriteLine("web API stand-in on http://127.0.0.1:" + port + "/");
            }
            if (mode != "api")
            {
                int port = Setting("PHOTON_PORT", 5055);
                new PhotonServer(port).Start();
                Console.WriteLine("Photon server stand-in on 127.0.0.1:" + port);
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        static int Setting(string name, int fallback)
        {
            int value;
            return int.TryParse(Environment.GetEnvironmentVariable(name), out value) ? value : fallback;
        }
    }
}
