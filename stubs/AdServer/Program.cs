// Stand-in for the ad server and the tracking server: run it as a program (`dotnet run --project stubs/AdServer -- --port N [--adnetworks TORSALIX,ADMOB]`), then point http_proxy at it.
using System;
using System.Linq;
using System.Threading;

namespace AdServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8085;
            string networks = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
                else if (args[i] == "--adnetworks" && i + 1 < args.Length) networks = args[++i];
                else { Console.Error.WriteLine("usage: AdServer [--port N] [--adnetworks TORSALIX,ADMOB,...]"); return 2; }
            }
            using var server = new StandInServer(port);
            if (networks != null) server.AdNetworks = networks.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
            server.OnRequest = r => Console.WriteLine($"{DateTime.Now:HH:mm:ss} {r.Method} {r.Url} -> {r.Status}"
                + (r.Form.Count > 0 ? " form: " + string.Join("&", r.Form.Select(kv => kv.Key + "=" + kv.Value)) : ""));
            server.Start();
            Console.WriteLine($"Stand-in ad/tracking server on {server.Url} (use it as http_proxy={server.Url.TrimEnd('/')}); ad networks: {string.Join(",", server.AdNetworks)}");
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            done.Wait();
            return 0;
        }
    }
}
