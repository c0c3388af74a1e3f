using BPInfoServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PhoneStandIn;
using Xunit;

// The app's state is static (as on a phone): one app runs at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Chipmunk.Tests;

/// <summary>
/// The app started on the phone stand-in against a fresh server stand-in (in-process, free loopback port),
/// with the phone's stored settings in a folder of its own.
/// </summary>
public sealed class OnPhone : IAsyncDisposable
{
    public WebApplication Server { get; private set; } = null!;
    public string Url { get; private set; } = "";
    public string Data { get; } = Directory.CreateTempSubdirectory("chipmunk-phone").FullName;
    public Phone Phone { get; private set; } = null!;

    public static async Task<OnPhone> Start()
    {
        var on = new OnPhone();
        on.Server = await StandInServer.StartAsync("http://127.0.0.1:0");
        on.Url = on.Server.Urls.First();
        on.Boot();
        return on;
    }

    /// <summary>Starts the app (again) with the same stored settings.</summary>
    public void Boot()
    {
        Phone?.Quit();
        Phone = Phone.Start(new[] { "--api", Url, "--data", Data });
    }

    public string Screen => Phone.DialogShown ?? Phone.Screen();

    /// <summary>Runs a command, or answers the dialog shown; returns the screen.</summary>
    public string Do(string line) => Phone.Do(line);

    /// <summary>Taps the first element whose line says text.</summary>
    public string Tap(string text) => Phone.Do($"tap {Phone.Find(text)}");

    public string Type(string field, string text) => Phone.Do($"type {Phone.Find(field)} {text}");

    /// <summary>The line of element n on the screen.</summary>
    public string Line(int n) => Phone.Screen().Split('\n').First(l => l.StartsWith(n + ". "));

    /// <summary>Picks the choice of the first picker whose line says field.</summary>
    public string Pick(string field, string choice)
    {
        var n = Phone.Find(field);
        var index = System.Text.RegularExpressions.Regex.Match(Line(n), @"(\d+):" + System.Text.RegularExpressions.Regex.Escape(choice)).Groups[1].Value;
        return Phone.Do($"pick {n} {index}");
    }

    /// <summary>Rows of the list shown, in order.</summary>
    public static List<string> Rows(string screen) =>
        screen.Split('\n').Where(l => l.Contains(". row: ")).Select(l => l[(l.IndexOf("row: ") + 5)..]).ToList();

    /// <summary>First start: answers the notifications question (allows them), goes through the welcome and the
    /// terms to the code entry page, and waits for its list of organisations.</summary>
    public void ToQuickCode(string notifications = "Allow")
    {
        Do(notifications);
        Tap("Next");
        Tap("I Agree");
        Phone.WaitFor("Lakeview County");
    }

    /// <summary>First start through the code entry (a client from the list, its disclaimer if any accepted) to the login page.</summary>
    public void ToLogin(string client = "Northbrook DSB", string notifications = "Allow")
    {
        ToQuickCode(notifications);
        Pick("picker", client);
        Tap("Next");
        if (Phone.DialogShown != null)
            Do("I Agree");
    }

    /// <summary>First start to the main page, logged in with the parent's email and password.</summary>
    public string LogIn(string client = "Northbrook DSB", string password = "Parent#2024", string notifications = "Allow")
    {
        ToLogin(client, notifications);
        Type("Email Address", "parent@example.com");
        Type("Password", password);
        return Tap("[Login]");
    }

    /// <summary>From the code entry page (see ToQuickCode) to the main page in demo mode: verifies the demo code and
    /// logs in (the demo takes any email and password, and no server); returns the screen.</summary>
    public string LogInToDemo(string code = "demo")
    {
        Type("Entry", code);
        Tap("[Verify]");
        Phone.WaitFor("[Next]");
        Tap("[Next]");
        Type("Email Address", "me@example.com");
        Type("Password", "x");
        return Tap("[Login]");
    }

    /// <summary>The server stand-in's store.</summary>
    public Store Store => Server.Services.GetRequiredService<Store>();

    /// <summary>Reads or changes the Northbrook client (and the store) on the running server, holding the store's lock.</summary>
    public T OnServer<T>(Func<Store, Client, T> f)
    {
        var store = Store;
        lock (store)
            return f(store, store.FindClient("northbrook")!);
    }

    /// <summary>Changes the Northbrook client (and the store) on the running server, holding the store's lock.</summary>
    public void OnServer(Action<Store, Client> change) => OnServer((s, c) => { change(s, c); return 0; });

    /// <summary>Takes the Northbrook student with that first name off every account, as another phone removing them would.</summary>
    public void Unlink(string firstName) => OnServer((s, c) =>
        s.Links.RemoveAll(l => l.StudentGuid == c.Students.First(st => st.FirstName == firstName).StudentGuid));

    /// <summary>The server's runs start each day afresh: a test that sets a run to start about now waits from
    /// 23:58 until 00:02:30, so the trip neither starts the day before nor crosses midnight.</summary>
    public static void WaitOutMidnight()
    {
        var clear = DateTime.Today.AddDays(DateTime.Now.Hour == 23 ? 1 : 0).AddMinutes(2.5);
        if (clear - DateTime.Now < TimeSpan.FromMinutes(4.5))
            Thread.Sleep(clear - DateTime.Now > TimeSpan.Zero ? clear - DateTime.Now : TimeSpan.Zero);
    }

    public async ValueTask DisposeAsync()
    {
        Phone?.Quit();
        await Server.StopAsync();
    }
}
