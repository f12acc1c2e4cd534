// Stand-in for the outside system: dotnet run --project stubs/Api -- <prefix> <api-key>
using System;
using System.Threading;

var server = new Api.ApiServer(args[0], args[1]);
server.Start();
Console.WriteLine($"Stand-in API listening on {args[0]}; Ctrl+C stops it.");
Thread.Sleep(Timeout.Infinite);
