// Stands in for the transportation server: the central API (/api) and each client's API (/clients/{client}/Rest) on one port.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BPInfoServer;

public static class StandInServer
{
    /// <summary>Starts the server on `url` (port 0 picks a free one; read it back from app.Urls).</summary>
    public static async Task<WebApplication> StartAsync(string url, string? seedPath = null)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls(url);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var store = Store.Load(seedPath);
        builder.Services.AddSingleton(store);
        var app = builder.Build();
        MapCentral(app, store);
        MapClient(app.MapGroup("/clients/{client}/Rest"), store);
        app.MapFallback((HttpRequest req) => NoResource(req));
        await app.StartAsync();
        return app;
    }

    static IResult Text(string text, int status = 200) => Results.Text(text, "text/plain", Encoding.UTF8, status);

    static IResult NoResource(HttpRequest req) =>
        Text($"No HTTP resource was found that matches the request URI '{req.Scheme}://{req.Host}{req.Path}{req.QueryString}'.", 404);

    static async Task<IFormCollection> Form(HttpRequest req) =>
        req.HasFormContentType ? await req.ReadFormAsync() : FormCollection.Empty;

    static async Task<JsonObject> Body(HttpRequest req) =>
        (await JsonNode.ParseAsync(req.Body))?.AsObject() ?? new JsonObject();

    static void MapCentral(WebApplication app, Store store)
    {
        app.MapGet("/api/ClientCodes", (Guid applicationGuid) =>
        {
            lock (store)
                return Results.Json(store.Clients.Where(c => c.ApplicationGuids.Contains(applicationGuid)).Select(c => c.ClientCode).ToList());
        });

        app.MapGet("/api/AccessCodes/{code}", (HttpRequest req, string code, Guid applicationGuid, bool isClientCode) =>
        {
            lock (store)
            {
                var client = store.Clients.Where(c => c.ApplicationGuids.Contains(applicationGuid)).FirstOrDefault(c => isClientCode
                    ? c.ClientCode.Equals(code, StringComparison.OrdinalIgnoreCase)
                    : c.AccessCodes.Any(a => a.Code.Equals(code, StringComparison.OrdinalIgnoreCase)));
                if (client == null)
                    return Text($"Access code '{code}' was not found.", 404);
                if (!isClientCode && !client.AccessCodes.First(a => a.Code.Equals(code, StringComparison.OrdinalIgnoreCase)).Enabled)
                    return Text($"Access code '{code}' is not enabled.", 400);
                return Results.Json(new
                {
                    ClientEndpointUrl = $"{req.Scheme}://{req.Host}/clients/{client.Slug}",
                    ConsortiumFriendlyNameEN = client.NameEN,
                    ConsortiumFriendlyNameFR = client.NameFR,
                });
            }
        });

        app.MapPost("/api/Feedback", async (HttpRequest req) =>
        {
            var body = await Body(req);
            lock (store)
                store.Feedback.Add(body);
            Console.WriteLine($"Feedback received: {body.ToJsonString()}");
            return Results.Json(true);
        });

        app.MapPost("/api/Rating", async (HttpRequest req) =>
        {
            var body = await Body(req);
            lock (store)
                store.Ratings.Add(body);
            Console.WriteLine($"Rating received: {body.ToJsonString()}");
            return Results.Json(true);
        });
    }

    static void MapClient(RouteGroupBuilder g, Store store)
    {
        IResult WithClient(string slug, Func<Client, IResult> f)
        {
            lock (store)
            {
                var client = store.FindClient(slug);
                return client == null ? Text($"No client named '{slug}'.", 404) : f(client);
            }
        }

        IResult WithAccount(string slug, HttpRequest req, Func<Client, Account, IResult> f) => WithClient(slug, client =>
        {
            var account = store.FromToken(client, req.Headers.Authorization);
            return account == null ? Text("Authorization has been denied for this request.", 401) : f(client, account);
        });

        // ---- client information (no login needed)
        g.MapGet("/ServiceInformation", (string client) => WithClient(client, c => Results.Json(c.Version)));
        g.MapGet("/MinimumAppVersion", (string client) => WithClient(client, c => Results.Json(c.MinimumAppVersion)));
        g.MapGet("/ClientLogo", (string client) => WithClient(client, c => Results.Bytes(Convert.FromBase64String(c.LogoPng), "image/png")));
        g.MapGet("/DistrictId", (string client) => WithClient(client, c => Results.Json(c.DistrictId)));
        g.MapGet("/ChipmunkSettings", (string client) => WithClient(client, c => Results.Json(c.ChipmunkSettings)));
        g.MapGet("/ChipmunkLoginSettings", (string client) => WithClient(client, c => Results.Json(c.LoginSettings)));
        g.MapGet("/PasswordRequirements", (string client) => WithClient(client, c => Results.Json(c.PasswordRules)));
        g.MapGet("/Disclaimer", (string client, string? lang) =>
            WithClient(client, c => Results.Json(Client.IsFrench(lang ?? "") && c.DisclaimerFR != "" ? c.DisclaimerFR : c.DisclaimerEN)));

        // ---- accounts
        g.MapPost("/Token", async (string client, HttpRequest req) =>
        {
            var form = await Form(req);
            return WithClient(client, c =>
            {
                var account = Store.FindAccount(c, form["username"].ToString());
                var password = form["password"].ToString();
                if (form["grant_type"] != "password" || account == null || password == ""
                    || (password != account.Password && password != account.SsoSecret))
                    return Results.Json(new { error = "invalid_grant", error_description = "The user name or password is incorrect." }, statusCode: 400);
                return Results.Json(new { access_token = store.IssueToken(c, account), expires_in = 3600 });
            });
        });

        g.MapPost("/Account", async (string client, HttpRequest req) =>
        {
            var form = await Form(req);
            return WithClient(client, c =>
            {
                var email = form["email"].ToString().Trim();
                var password = form["password"].ToString();
                if (!System.Text.RegularExpressions.Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                    return Text($"Email '{email}' is invalid.", 400);
                if (Store.FindAccount(c, email) != null)
                    return Text($"Name {email} is already taken.", 400);
                var failures = c.PasswordRules.Check(password);
                if (failures != "")
                    return Text(failures, 400);
                c.Accounts.Add(new Account { Email = email, Password = password });
                Console.WriteLine($"[{c.Slug}] account created: {email}");
                return Results.Json(true);
            });
        });

        g.MapPost("/Account/VerificationCode", async (string client, HttpRequest req) =>
        {
            var form = await Form(req);
            return WithClient(client, c =>
            {
                var account = Store.FindAccount(c, form["email"].ToString());
                if (account == null)
                    return Text($"No subscribers found with the email {form["email"]}", 400);
                store.NewVerificationCode(c, account);
                return Results.Json(true);
            });
        });

        g.MapPost("/Account/Password", async (string client, HttpRequest req) =>
        {
            var form = await Form(req);
            return WithClient(client, c =>
            {
                var account = Store.FindAccount(c, form["email"].ToString());
                if (account == null)
                    return Text($"No subscribers found with the email {form["email"]}", 400);
                if (!store.CodeMatches(c, account, form["verificationCode"].ToString()))
                    return Text($"No token found matching verificationCode {form["verificationCode"]}", 400);
                var password = form["password"].ToString();
                var failures = c.PasswordRules.Check(password);
                if (failures != "")
                    return Text(failures, 400);
                store.UseVerificationCode(c, account);
                account.Password = password;
                store.RevokeTokens(c, account);
                Console.WriteLine($"[{c.Slug}] password changed: {account.Email}");
                return Results.Json(true);
            });
        });

        g.MapDelete("/Account", (string client, HttpRequest req) => WithAccount(client, req, (c, a) =>
        {
            c.Accounts.Remove(a);
            store.Links.RemoveAll(l => l.SubscriberGuid == a.SubscriberGuid);
            store.Messages.RemoveAll(m => m["SubscriberGuid"]!.GetValue<Guid>() == a.SubscriberGuid);
            Console.WriteLine($"[{c.Slug}] account deleted: {a.Email}");
            return Results.Json(true);
        }));

        // The sign-in service's token (the phone stand-in's sign-in answers "sso:<email>") is
        // exchanged for a credential the token endpoint accepts.
        async Task<IResult> TokenLogin(string client, HttpRequest req, bool oidc)
        {
            var form = await Form(req);
            return WithClient(client, c =>
            {
                var s = c.LoginSettings;
                var enabled = oidc
                    ? s["OidcEnabled"]?.GetValue<bool>() == true
                    : Enumerable.Range(1, 3).Any(i => s[$"SSO{i}Enabled"]?.GetValue<bool>() == true);
                if (!enabled)
                    return Text("Single sign-on is not enabled for this client.", 400);
                var token = form["token"].ToString();
                var email = token.StartsWith("sso:") ? token.Substring(4).Trim() : "";
                if (!email.Contains('@'))
                    return Text("The sign-in token is not valid.", 400);
                var account = Store.FindAccount(c, email);
                if (account == null)
                {
                    account = new Account { Email = email };
                    c.Accounts.Add(account);
                    Console.WriteLine($"[{c.Slug}] account created by sign-in: {email}");
                }
                account.SsoSecret ??= Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16));
                return Results.Json(new { Username = account.Email, Password = account.SsoSecret });
            });
        }
        g.MapPost("/SSOTokenLogin", (string client, HttpRequest req) => TokenLogin(client, req, false));
        g.MapPost("/OidcTokenLogin", (string client, HttpRequest req) => TokenLogin(client, req, true));

        g.MapGet("/SubscriberGuid", (string client, HttpRequest req) => WithAccount(client, req, (c, a) => Results.Json(a.SubscriberGuid)));

        // ---- students
        g.MapGet("/AddStudentSettings", (string client, HttpRequest req) => WithAccount(client, req, (c, a) =>
        {
            var settings = c.AddStudent.DeepClone().AsObject();
            settings["Schools"] = new JsonArray(c.Schools.Select(s => (JsonNode)new JsonObject { ["Name"] = s.Name, ["SchoolID"] = s.Id }).ToArray());
            return Results.Json(settings);
        }));

        g.MapGet("/AddStudentGrades", (string client, string? schoolId, HttpRequest req) => WithAccount(client, req, (c, a) =>
        {
            var school = c.Schools.FirstOrDefault(s => s.Id == schoolId);
            return Results.Json(c.Grades.Where(gr => school != null && school.Grades.Contains(gr.GradeGuid)).ToList());
        }));

        g.MapPost("/Students", async (string client, HttpRequest req) =>
        {
            var body = await Body(req);
            return WithAccount(client, req, (c, a) =>
            {
                // Results as the app's AddStudentResults: 0 failed, 1 success, 2 already added, 3 too many failed attempts.
                var failed = store.FailedAdds.GetValueOrDefault(a.SubscriberGuid);
                if (failed >= 5)
                    return Results.Json(3);
                var student = MatchStudent(c, body);
                if (student == null)
                {
                    store.FailedAdds[a.SubscriberGuid] = failed + 1;
                    return Results.Json(0);
                }
                if (store.Links.Any(l => l.SubscriberGuid == a.SubscriberGuid && l.StudentGuid == student.StudentGuid))
                    return Results.Json(2);
                store.FailedAdds.Remove(a.SubscriberGuid);
                store.Links.Add(new Link { SubscriberGuid = a.SubscriberGuid, StudentGuid = student.StudentGuid });
                Console.WriteLine($"[{c.Slug}] {a.Email} added student {student.StudentID}");
                return Results.Json(1);
            });
        });

        g.MapGet("/Students", (string client, HttpRequest req) => WithAccount(client, req, (c, a) =>
            Results.Json(store.Links.Where(l => l.SubscriberGuid == a.SubscriberGuid).Select(l =>
            {
                var s = c.Students.First(st => st.StudentGuid == l.StudentGuid);
                return new
                {
                    s.StudentGuid, l.SubscriberChildGuid, l.SubscriberGuid, s.FirstName, s.LastName, s.StudentID, s.BirthDate,
                    Grade = c.Grades.FirstOrDefault(gr => gr.GradeGuid == s.GradeGuid)?.GradeName ?? "",
                };
            }).ToList())));

        g.MapDelete("/Students/{subscriberChildGuid:guid}", (string client, Guid subscriberChildGuid, HttpRequest req) => WithAccount(client, req, (c, a) =>
        {
            var removed = store.Links.RemoveAll(l => l.SubscriberGuid == a.SubscriberGuid && l.SubscriberChildGuid == subscriberChildGuid);
            return removed == 0 ? Text($"No student with subscriberChildGuid {subscriberChildGuid} on this account.", 400) : Results.Json(true);
        }));

        g.MapGet("/Students/{studentGuid:guid}/Information", (string client, Guid studentGuid, HttpRequest req) => WithAccount(client, req, (c, a) =>
        {
            var s = store.StudentsOf(c, a).FirstOrDefault(st => st.StudentGuid == studentGuid);
            if (s == null)
                return Text($"No student with guid {studentGuid} on this account.", 400);
            var now = DateTime.Now;
            var trips = Schedule.Trips(c, s, now);
            var grade = c.Grades.FirstOrDefault(gr => gr.GradeGuid == s.GradeGuid)?.GradeName ?? "";
            return Results.Json(new
            {
                studentInfo = new { s.FirstName, s.LastName, School = c.Schools.FirstOrDefault(sc => sc.Id == s.SchoolId)?.Name ?? "", Grade = grade },
                studentPickupStops = trips.ToSchool,
                studentDropoffStops = trips.FromSchool,
                studentAddresses = s.Addresses.Select(ad => new { AddressTitle = ad.Title, ad.Apt, ad.StreetNum, ad.StreetName, ad.Municipality, ad.Prov, ad.PC }).ToList(),
                studentScans = c.Setting("ShowStudentScans") ? Schedule.Scans(c, s, now) : new List<object>(),
            });
        }));

        g.MapGet("/StudentStops", (string client, HttpRequest req) => WithAccount(client, req, (c, a) =>
            Results.Json(store.StudentsOf(c, a).SelectMany(s => s.Stops.Select(st =>
            {
                var run = c.Runs.First(r => r.RunId == st.RunId);
                var stop = run.Stops.First(x => x.StopGuid == st.StopGuid);
                return new { s.StudentGuid, BusStopRunV = stop.RunStopGuid(run), StopText = stop.Description, Latitude = stop.Lat, Longitude = stop.Lng, StopSchedule = run.Days };
            })).ToList())));

        // ---- messages to the transportation office
        g.MapGet("/Messages", (string client, HttpRequest req) => WithAccount(client, req, (c, a) =>
            Results.Json(store.Messages.Where(m => m["SubscriberGuid"]!.GetValue<Guid>() == a.SubscriberGuid).ToList())));

        g.MapPost("/Messages", async (string client, HttpRequest req) =>
        {
            var body = await Body(req);
            return WithAccount(client, req, (c, a) =>
            {
                if (!c.Setting("ParentMessagesEnabled"))
                    return Text("Messages to the transportation office are not enabled.", 400);
                var text = body["Message"]?.GetValue<string>() ?? "";
                if (text.Trim() == "")
                    return Results.Json(false);
                var studentGuid = body["StudentGuid"]?.GetValue<Guid>() ?? Guid.Empty;
                // Guid.Empty: the same message for each of the account's students.
                var students = store.StudentsOf(c, a).Where(s => studentGuid == Guid.Empty || s.StudentGuid == studentGuid).ToList();
                if (students.Count == 0)
                    return Results.Json(false);
                foreach (var s in students)
                    store.Messages.Add(new JsonObject
                    {
                        ["SubscriberGuid"] = a.SubscriberGuid, ["SubscriberEmail"] = a.Email,
                        ["StudentGuid"] = s.StudentGuid, ["StudentID"] = s.StudentID, ["SentTime"] = body["SentTime"]?.DeepClone() ?? DateTime.Now,
                        ["Message"] = text,
                    });
                Console.WriteLine($"[{c.Slug}] message from {a.Email}: {text}");
                return Results.Json(true);
            });
        });

        // ---- ETAs
        g.MapGet("/ETA", (string client, string? lang, HttpRequest req) => WithAccount(client, req, (c, a) =>
        {
            var students = store.StudentsOf(c, a);
            var settings = store.UserSettings.TryGetValue(a.SubscriberGuid, out var raw) ? JsonNode.Parse(raw) : null;
            var now = DateTime.Now;
            return Results.Json(new
            {
                studentETAs = students.Select(s => Schedule.Current(c, s, now, settings)).Where(x => x != null)
                    .Select(x => Schedule.Eta(x!, lang ?? "", c.EtaMethod == "route")).ToList(),
                alerts = Schedule.Alerts(c, students),
            });
        }));

        g.MapGet("/ETA2", (string client, string? lang, HttpRequest req) =>
        {
            // A client still on route ETAs has no radius ETA resource at all.
            if (store.FindClient(client)?.EtaMethod == "route")
                return NoResource(req);
            return WithAccount(client, req, (c, a) =>
            {
                var students = store.StudentsOf(c, a);
                var settings = store.UserSettings.TryGetValue(a.SubscriberGuid, out var raw) ? JsonNode.Parse(raw) : null;
                var now = DateTime.Now;
                return Results.Json(new
                {
                    studentETAs = students.Select(s => Schedule.Current(c, s, now, settings)).Where(x => x != null).Select(x => Schedule.Eta2(x!, lang ?? "")).ToList(),
                    alerts = Schedule.Alerts(c, students),
                });
            });
        });

        // ---- the app's saved settings for the account
        g.MapGet("/UserSettings", (string client, HttpRequest req) => WithAccount(client, req, (c, a) =>
            store.UserSettings.TryGetValue(a.SubscriberGuid, out var raw)
                ? Results.Text(raw, "application/json")
                : Text($"Get UserSettings failed. No user with guid {a.SubscriberGuid} could be found", 400)));

        g.MapPut("/UserSettings", async (string client, HttpRequest req) =>
        {
            var body = await Body(req);
            return WithAccount(client, req, (c, a) =>
            {
                body["SubscriberGuid"] = a.SubscriberGuid;
                store.UserSettings[a.SubscriberGuid] = body.ToJsonString();
                return Results.Json(true);
            });
        });

        g.MapDelete("/UserSettings", (string client, HttpRequest req) => WithAccount(client, req, (c, a) =>
            Results.Json(store.UserSettings.Remove(a.SubscriberGuid))));
    }

    /// <summary>
    /// The district student that every field the client's add-student form shows matches (the same
    /// fields per authentication type as the app's form), or null.
    /// </summary>
    static DistrictStudent? MatchStudent(Client c, JsonObject body)
    {
        var type = c.AuthenticationType;
        bool shows(params int[] types) => types.Contains(type);
        string str(string name) => (body[name]?.GetValue<string>() ?? "").Trim();
        bool same(string a, string b) => a.Equals(b, StringComparison.OrdinalIgnoreCase);

        bool studentId = shows(2, 4, 5, 7, 8, 9), first = shows(11), last = shows(3, 11), birth = shows(3, 4, 5, 8, 9, 11),
            school = shows(2, 3, 4, 5, 7, 8, 9, 11), grade = shows(2, 3, 4, 7, 8, 11), street = shows(2, 5, 7, 9);
        if (!(studentId || first || last))
            return null;
        var birthDate = body["BirthDate"]?.GetValue<DateTime>() ?? default;
        var gradeGuid = body["Grade"]?.GetValue<Guid>() ?? Guid.Empty;
        var streetNum = body["HomeResidence"]?.GetValue<int>() ?? 0;

        return c.Students.FirstOrDefault(s =>
            (!studentId || same(s.StudentID, str("StudentID")))
            && (!first || same(s.FirstName, str("FirstName")))
            && (!last || same(s.LastName, str("LastName")))
            && (!birth || s.BirthDate.Date == birthDate.Date)
            && (!school || same(s.SchoolId, str("District")))
            && (!grade || gradeGuid == Guid.Empty || s.GradeGuid == gradeGuid)
            && (!street || s.Addresses.Any(ad => ad.StreetNum == streetNum)));
    }
}
