// Stand-in for the transportation server (filled in by the server work).
var app = WebApplication.CreateBuilder(args).Build();
app.Run();
