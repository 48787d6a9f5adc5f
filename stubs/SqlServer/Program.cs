// A stand-in for SQL Server for this project's tests and local runs: a TDS server on 127.0.0.1 that
// runs the T-SQL on SQLite, one file per database, made from the project's scripts on first use.
// Start: dotnet SqlServer.dll --port P --data DIR --scripts 001_Lib/sql [--parent PID]
using System.Net;
using System.Net.Sockets;
using SqlServer;

int port = 1433, parent = 0;
for (int i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--port": port = int.Parse(args[i + 1]); break;
        case "--data": Db.DataDir = args[i + 1]; break;
        case "--scripts": Db.ScriptsDir = args[i + 1]; break;
        case "--parent": parent = int.Parse(args[i + 1]); break; // stop when that process is gone (tests)
        default: Console.Error.WriteLine($"unknown option {args[i]}"); return 2;
    }
}
Directory.CreateDirectory(Db.DataDir);
Log.File = Path.Combine(Db.DataDir, "server.log");
if (parent != 0)
    new Thread(() =>
    {
        while (true)
        {
            Thread.Sleep(1000);
            try { if (System.Diagnostics.Process.GetProcessById(parent).HasExited) Environment.Exit(0); }
            catch (ArgumentException) { Environment.Exit(0); }
        }
    }) { IsBackground = true }.Start();
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SqlServer stand-in listening on 127.0.0.1:{port}, data {Path.GetFullPath(Db.DataDir)}");
while (true)
{
    var sock = listener.AcceptSocket();
    sock.NoDelay = true;
    new Thread(new Session(sock).Run) { IsBackground = true }.Start();
}
