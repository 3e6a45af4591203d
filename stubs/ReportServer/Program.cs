// Runs the report server stand-in (ReportServer.cs) on 127.0.0.1 until stopped:
// dotnet run --project stubs/ReportServer [PORT]   (default port 8090)
using System;
using System.IO;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
        using var server = new ReportServer(port, Path.Combine(AppContext.BaseDirectory, "online-param.json"));
        Console.WriteLine("[report server] stand-in listening on " + server.Url);
        Thread.Sleep(Timeout.Infinite);
    }
}
