// Stands in for the transportation server: the in-memory state loaded from seed.json and the rules on it.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BPInfoServer;

public class Seed
{
    public List<Client> Clients { get; set; } = new();
}

public class Client
{
    public string Slug { get; set; } = "";
    public string ClientCode { get; set; } = "";
    public List<Guid> ApplicationGuids { get; set; } = new();
    public List<AccessCode> AccessCodes { get; set; } = new();
    public string NameEN { get; set; } = "";
    public string NameFR { get; set; } = "";
    public string DistrictId { get; set; } = "";
    public string EtaMethod { get; set; } = "radius";   // "radius" (ETA2) or "route" (older ETA)
    public JsonObject Version { get; set; } = new();
    public JsonObject MinimumAppVersion { get; set; } = new();
    public string LogoPng { get; set; } = "";
    public string DisclaimerEN { get; set; } = "";
    public string DisclaimerFR { get; set; } = "";
    public JsonObject LoginSettings { get; set; } = new();
    public JsonObject ChipmunkSettings { get; set; } = new();
    public PasswordRules PasswordRules { get; set; } = new();
    public JsonObject AddStudent { get; set; } = new();
    public List<GradeSeed> Grades { get; set; } = new();
    public List<School> Schools { get; set; } = new();
    public List<Run> Runs { get; set; } = new();
    public List<DistrictStudent> Students { get; set; } = new();
    public List<Account> Accounts { get; set; } = new();
    public List<AlertSeed> Alerts { get; set; } = new();

    public static bool IsFrench(string lang) => (lang ?? "").StartsWith("fr", StringComparison.OrdinalIgnoreCase);
    public int AuthenticationType => AddStudent["StudentAuthenticationType"]?.GetValue<int>() ?? 0;
    public bool Setting(string name) => ChipmunkSettings[name]?.GetValue<bool>() ?? false;
}

public class AccessCode
{
    public string Code { get; set; } = "";
    public bool Enabled { get; set; } = true;
}

public class PasswordRules
{
    public int MinimumLength { get; set; }
    public bool RequireUpperCase { get; set; }
    public bool RequireLowerCase { get; set; }
    public bool RequireDigit { get; set; }
    public bool RequireSymbol { get; set; }

    /// <summary>The failures in the wording the app matches on, or "" when the password passes.</summary>
    public string Check(string password)
    {
        password ??= "";
        var errors = new List<string>();
        if (password.Length < MinimumLength)
            errors.Add($"Passwords must be at least {MinimumLength} characters.");
        if (RequireSymbol && password.All(char.IsLetterOrDigit))
            errors.Add("Passwords must have at least one non letter or digit character.");
        if (RequireDigit && !password.Any(c => c >= '0' && c <= '9'))
            errors.Add("Passwords must have at least one digit ('0'-'9').");
        if (RequireLowerCase && !password.Any(c => c >= 'a' && c <= 'z'))
            errors.Add("Passwords must have at least one lowercase ('a'-'z').");
        if (RequireUpperCase && !password.Any(c => c >= 'A' && c <= 'Z'))
            errors.Add("Passwords must have at least one uppercase ('A'-'Z').");
        return string.Join(" ", errors);
    }
}

public class GradeSeed
{
    public Guid GradeGuid { get; set; }
    public string GradeName { get; set; } = "";
}

public class School
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public List<Guid> Grades { get; set; } = new();
}

public class Run
{
    public Guid RunId { get; set; }
    public string RouteId { get; set; } = "";
    public string Name { get; set; } = "";
    public string Vehicle { get; set; } = "";
    public string Operator { get; set; } = "";
    public string Days { get; set; } = "MTWRF";          // M T W R F S U
    public TimeSpan Start { get; set; }                   // "07:30:00"
    public int RepeatEveryMinutes { get; set; }           // 0: once a day
    public bool Reporting { get; set; } = true;           // false: the bus sends no position
    public List<RunStop> Stops { get; set; } = new();
    public List<double[]> Path { get; set; } = new();     // [latitude, longitude, minute from start]

    public double DurationMinutes => Math.Max(Path.Count > 0 ? Path.Max(p => p[2]) : 0, Stops.Count > 0 ? Stops.Max(s => s.AtMinute) : 0);
    public string Text => $"{RouteId} ({Name})";
}

public class RunStop
{
    public Guid StopGuid { get; set; }
    public string Description { get; set; } = "";
    public double Lat { get; set; }
    public double Lng { get; set; }
    public double AtMinute { get; set; }
    public string Type { get; set; } = "Pickup";

    /// <summary>Index in the app's BusStopTypeEnum.</summary>
    public int TypeValue => Array.IndexOf(StopTypes, Type);
    public bool IsSchoolStop => Type.StartsWith("School");
    public bool IsHomeStop => Type is "Pickup" or "Dropoff" or "PickupDropoff";

    public static readonly string[] StopTypes = { "Pickup", "Dropoff", "SchoolPickup", "SchoolDropoff", "TransferPickup", "TransferDropoff", "WayPoint", "TurnaroundPoint", "PickupDropoff" };

    /// <summary>The stop's id on one run (bus stop run version): the same for the same run and stop.</summary>
    public Guid RunStopGuid(Run run) =>
        new Guid(MD5.HashData(Encoding.UTF8.GetBytes(run.RunId.ToString() + StopGuid)));
}

public class DistrictStudent
{
    public Guid StudentGuid { get; set; }
    public string StudentID { get; set; } = "";
    public string FirstName { get; set; } = "";
    public string LastName { get; set; } = "";
    public DateTime BirthDate { get; set; }
    public string SchoolId { get; set; } = "";
    public Guid GradeGuid { get; set; }
    public List<StudentAddressSeed> Addresses { get; set; } = new();
    public List<StudentStopSeed> Stops { get; set; } = new();
}

public class StudentAddressSeed
{
    public string Title { get; set; } = "";
    public int StreetNum { get; set; }
    public string StreetName { get; set; } = "";
    public string Apt { get; set; } = "";
    public string Municipality { get; set; } = "";
    public string Prov { get; set; } = "";
    public string PC { get; set; } = "";
}

public class StudentStopSeed
{
    public Guid RunId { get; set; }
    public Guid StopGuid { get; set; }
    public string Seat { get; set; } = "";
}

public class Account
{
    public string Email { get; set; } = "";
    public string? Password { get; set; }
    public Guid SubscriberGuid { get; set; } = Guid.NewGuid();
    public List<string> Students { get; set; } = new();   // studentIDs linked on load
    public string? SsoSecret { get; set; }
}

public class AlertSeed
{
    public string Title { get; set; } = "";
    public string Message { get; set; } = "";
    public string Type { get; set; } = "General";   // General, School (SchoolId), Bus (RunId)
    public string? SchoolId { get; set; }
    public Guid? RunId { get; set; }
}

public class Link
{
    public Guid SubscriberChildGuid { get; set; } = Guid.NewGuid();
    public Guid SubscriberGuid { get; set; }
    public Guid StudentGuid { get; set; }
}

public class Store
{
    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    public List<Client> Clients { get; }
    public List<Link> Links { get; } = new();
    // A bearer token is good for the account it was issued to until it expires, even once the account is deleted.
    public Dictionary<string, (string Slug, Account Account, DateTime Expires)> Tokens { get; } = new();
    public Dictionary<string, (string Code, DateTime Expires)> Codes { get; } = new();   // slug|email
    public Dictionary<Guid, string> UserSettings { get; } = new();                        // raw JSON by subscriber
    public List<JsonObject> Messages { get; } = new();
    public List<JsonObject> Feedback { get; } = new();
    public List<JsonObject> Ratings { get; } = new();
    public Dictionary<Guid, int> FailedAdds { get; } = new();                             // by subscriber

    public Store(Seed seed)
    {
        Clients = seed.Clients;
        foreach (var client in Clients)
            foreach (var account in client.Accounts)
                foreach (var studentId in account.Students)
                {
                    var student = client.Students.First(s => s.StudentID == studentId);
                    Links.Add(new Link { SubscriberGuid = account.SubscriberGuid, StudentGuid = student.StudentGuid });
                }
    }

    /// <summary>Reads the seed from a file, or from the copy built into this assembly.</summary>
    public static Store Load(string? seedPath = null)
    {
        using Stream stream = seedPath != null
            ? File.OpenRead(seedPath)
            : typeof(Store).Assembly.GetManifestResourceStream("BPInfoServer.seed.json")!;
        return new Store(JsonSerializer.Deserialize<Seed>(stream, Json)!);
    }

    public Client? FindClient(string slug) =>
        Clients.FirstOrDefault(c => c.Slug.Equals(slug, StringComparison.OrdinalIgnoreCase));

    public static Account? FindAccount(Client client, string email) =>
        client.Accounts.FirstOrDefault(a => a.Email.Equals((email ?? "").Trim(), StringComparison.OrdinalIgnoreCase));

    public string IssueToken(Client client, Account account)
    {
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
        Tokens[token] = (client.Slug, account, DateTime.UtcNow.AddHours(1));
        return token;
    }

    public Account? FromToken(Client client, string? authorization)
    {
        if (authorization == null || !authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            return null;
        if (!Tokens.TryGetValue(authorization.Substring(7).Trim(), out var t) || t.Slug != client.Slug || t.Expires < DateTime.UtcNow)
            return null;
        return t.Account;
    }

    public void RevokeTokens(Client client, Account account)
    {
        foreach (var key in Tokens.Where(t => t.Value.Slug == client.Slug && t.Value.Account == account).Select(t => t.Key).ToList())
            Tokens.Remove(key);
    }

    /// <summary>A six-digit code, valid for an hour, printed for the person who would read the email.</summary>
    public string NewVerificationCode(Client client, Account account)
    {
        var code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
        Codes[client.Slug + "|" + account.Email.ToLowerInvariant()] = (code, DateTime.UtcNow.AddHours(1));
        Console.WriteLine($"[{client.Slug}] verification code for {account.Email}: {code}");
        return code;
    }

    public bool CodeMatches(Client client, Account account, string code) =>
        Codes.TryGetValue(client.Slug + "|" + account.Email.ToLowerInvariant(), out var c) && c.Code == (code ?? "").Trim() && c.Expires >= DateTime.UtcNow;

    public void UseVerificationCode(Client client, Account account) => Codes.Remove(client.Slug + "|" + account.Email.ToLowerInvariant());

    /// <summary>The last code sent to an address (for tests that cannot read the console).</summary>
    public string? VerificationCodeFor(string slug, string email)
    {
        lock (this)
            return Codes.TryGetValue(slug + "|" + email.ToLowerInvariant(), out var c) ? c.Code : null;
    }

    public List<DistrictStudent> StudentsOf(Client client, Account account) =>
        Links.Where(l => l.SubscriberGuid == account.SubscriberGuid)
            .Select(l => client.Students.FirstOrDefault(s => s.StudentGuid == l.StudentGuid))
            .Where(s => s != null).ToList()!;
}
