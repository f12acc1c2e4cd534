// Does the host's part: applies IntegrationModule at start, runs each argument as one WebClient call,
// then lists the stored log as the host's Channels / Log list would.
// dotnet run --project example -- <endpoint> <api-key> "POST /path {json}" "PUT /path {json}" "GET /path" "DELETE /path" clear
using System;
using System.Linq;
using System.Reflection;
using CALRIBEX.LANVARO.Integration.Client;
using CALRIBEX.LANVARO.Integration.Logging;
using CALRIBEX.LANVARO.Integration.Meta.Module;
using CALRIBEX.LANVARO.Mapping;
using CALRIBEX.LANVARO.Model;
using CALRIBEX.LANVARO.Model.Attribute;
using Newtonsoft.Json;

new IntegrationModule().Apply(new ApplicationMappingConfiguration());
var client = new WebClient("Example", args[0], args[1]);
foreach (var call in args.Skip(2))
{
    var parts = call.Split(' ', 3);
    var url = parts.Length > 1 ? client.Endpoint + parts[1] : null;
    try
    {
        object reply = null;
        switch (parts[0])
        {
            case "POST": reply = client.Post(url, JsonConvert.DeserializeObject(parts[2])); break;
            case "PUT": reply = client.Put(url, JsonConvert.DeserializeObject(parts[2])); break;
            case "GET": reply = client.Get(url); break;
            case "DELETE": client.Delete(url); break;
            case "clear": IntegrationLog.Clear(); break;
        }
        Console.WriteLine($"{call} -> {JsonConvert.SerializeObject(reply)}");
    }
    catch (IntegrationException ex)
    {
        Console.WriteLine($"{call} -> IntegrationException: {ex.Message}");
    }
}

Console.WriteLine("Channels / Log:");
var date = typeof(IntegrationLog).GetProperty(nameof(IntegrationLog.ProcessedDate));
var format = date.GetCustomAttribute<FormatStringAttribute>().Format;
var logs = EntityStore.Query<IntegrationLog>();
var sorted = date.GetCustomAttribute<DefaultSortValueAttribute>().Mode == OrderByMode.Descending
    ? logs.OrderByDescending(l => l.ProcessedDate) : logs.OrderBy(l => l.ProcessedDate);
foreach (var log in sorted)
    Console.WriteLine($"{string.Format(format, log.ProcessedDate)}  {log.GetIconName()}  {log.GetStatus().Name}  {log}  {log.Response}");
