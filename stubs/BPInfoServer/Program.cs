// Stands in for the transportation server. Usage: dotnet run --project stubs/BPInfoServer -- --urls http://127.0.0.1:5080 [--seed file.json]
string Arg(string name, string fallback)
{
    var i = Array.IndexOf(args, name);
    return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
}

var seed = Arg("--seed", "");
var app = await BPInfoServer.StandInServer.StartAsync(Arg("--urls", "http://127.0.0.1:5080"), seed == "" ? null : seed);
Console.WriteLine($"Transportation server stand-in listening on {string.Join(", ", app.Urls)}");
await app.WaitForShutdownAsync();
