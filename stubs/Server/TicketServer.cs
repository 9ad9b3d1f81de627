// Stand-in for the ticket server: start-up, the one catch-all route, auth and JSON answers.
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.StaticFiles;

namespace TicketServerStub
{
    /// <summary>A request as the handlers see it: query values (names without case), the server's base
    /// address, the live session (null before sign-in) and, for an upload, the posted files.</summary>
    public class Req
    {
        public HttpContext Http;
        public Store S;
        public Dictionary<string, string> Q = new(StringComparer.OrdinalIgnoreCase);
        public string Base;
        public Session Session;
        public IFormFileCollection Files;

        public string Str(string name) => Q.TryGetValue(name, out var v) ? v : null;
        public int Int(string name) => int.TryParse(Str(name)?.Trim(), out var i) ? i : 0;
        public bool Bool(string name) => bool.TryParse(Str(name)?.Trim(), out var b) && b;
        public int Me => Session.EmployeeId;
        public int LanguageId => Session?.LanguageId ?? S.LastLanguageId;

        /// <summary>Text of a key in the request's language (English, then the key, when missing).</summary>
        public string T(string key)
        {
            if (S.Texts.TryGetValue(LanguageId.ToString(), out var d) && d.TryGetValue(key, out var v)) return v;
            if (S.Texts.TryGetValue("1", out var en) && en.TryGetValue(key, out v)) return v;
            return key;
        }

        /// <summary>The BaseModel answer: {Success, Message, other}.</summary>
        public object Answer(bool ok, string message, string other = null) => new { Success = ok, Message = message, other };
        public object Ok(string key, string other = null) => Answer(true, T(key), other);
        public object Fail(string key) => Answer(false, T(key));

        public string AvatarUrl(int employeeId)
        {
            var a = S.Employee(employeeId)?.Avatar;
            return string.IsNullOrEmpty(a) ? "" : Base + a;
        }
    }

    /// <summary>A non-JSON answer: bytes of a file, or a JSON body with another status code.</summary>
    public record FileAnswer(byte[] Bytes, string Name, bool Inline);
    public record StatusAnswer(int Code, object Body);

    public static class TicketServer
    {
        static readonly JsonSerializerOptions Json = new()
        {
            PropertyNamingPolicy = null,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        /// <summary>Routes open without a session; every other one needs a live session.</summary>
        static readonly HashSet<string> Open = new()
        {
            "installtionapi/getdomain", "installtionapi/getlocalizlist", "installtionapi/getlanguages",
            "customer/signin", "common/downloadattachment",
        };

        static readonly Dictionary<string, Func<Req, object>> Routes = new()
        {
            ["installtionapi/getdomain"] = Account.GetDomain,
            ["installtionapi/getlocalizlist"] = Account.GetLocalizList,
            ["installtionapi/getlanguages"] = Account.GetLanguages,
            ["customer/signin"] = Account.SignIn,
            ["customer/getlogincustomercredentials"] = Account.Credentials,
            ["customer/logout"] = Account.Logout,

            ["ticket/ticketlist"] = Tickets.TicketList,
            ["ticket/editticket"] = Tickets.EditTicket,
            ["company/getallcompanies"] = Tickets.GetAllCompanies,
            ["ticket/getticketinfobycompany"] = Tickets.GetTicketInfoByCompany,
            ["ticket/createticket"] = Tickets.CreateTicket,

            ["ticket/attachmentlist"] = Attachments.AttachmentList,
            ["common/appdeleteattachment"] = Attachments.Delete,
            ["common/uploadattachment"] = Attachments.Upload,
            ["common/downloadattachment"] = Attachments.Download,

            ["ticket/commentlist"] = Comments.CommentList,
            ["ticket/insertticketcomment"] = Comments.Insert,
            ["ticket/editcommentpopup"] = Comments.Edit,
            ["ticket/deleteticketcomment"] = Comments.Delete,
            ["ticket/getticketcommentgenericemployeewatcher"] = Comments.EmployeeWatchers,
            ["ticket/getticketcommentgenericcontactwatcher"] = Comments.ContactWatchers,
            ["ticket/insertemployeewatcher"] = Comments.InsertWatcher,
            ["ticket/deleteemployeewatcher"] = Comments.DeleteWatcher,
            ["ticket/autocompleteemployeewatcher"] = Comments.AutoCompleteEmployee,
            ["dynamicform/getemplyees"] = Comments.SearchEmployees,

            ["ticket/workloggridlist"] = WorkLogs.List,
            ["ticket/worklogcreate"] = WorkLogs.Create,
            ["ticket/worklogeditsave"] = WorkLogs.Edit,
            ["ticket/worklogdelete"] = WorkLogs.Delete,
            ["ticket/ticketresolved"] = WorkLogs.Resolve,
            ["ticket/postponedworklogcomment"] = WorkLogs.Postpone,
            ["ticket/ticketwaitingforcustomer"] = WorkLogs.WaitForCustomer,

            ["ticket/ticketdependingorderlist"] = Dependencies.OrderList,
            ["ticket/ticketdependencymappinglist"] = Dependencies.MappingList,
        };

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var seed = builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
            var store = Store.Load(seed);
            var app = builder.Build();
            app.Map("{**path}", (HttpContext ctx) => Dispatch(ctx, store));
            return app;
        }

        static async Task Dispatch(HttpContext ctx, Store store)
        {
            // The raw target keeps "//", "&&" and the company search's "GetAllCompanies&regex[ID]=.." intact.
            var raw = ctx.Features.Get<IHttpRequestFeature>()?.RawTarget ?? (ctx.Request.Path + ctx.Request.QueryString);
            var qmark = raw.IndexOf('?');
            var rawPath = qmark < 0 ? raw : raw[..qmark];
            var req = new Req { Http = ctx, S = store, Base = $"{ctx.Request.Scheme}://{ctx.Request.Host}/" };
            var segments = rawPath.Split('/', StringSplitOptions.RemoveEmptyEntries).ToList();
            if (segments.Count > 0 && segments[^1].Contains('&'))
            {
                var last = segments[^1];
                AddQuery(req.Q, last[(last.IndexOf('&') + 1)..]);
                segments[^1] = last[..last.IndexOf('&')];
            }
            if (qmark >= 0) AddQuery(req.Q, raw[(qmark + 1)..]);
            segments = segments.Select(Uri.UnescapeDataString).ToList();

            if (segments.Count > 1 && segments[0].Equals("Content", StringComparison.OrdinalIgnoreCase))
            {
                await Write(ctx, Content(req, segments));
                return;
            }

            // Prefix: any "..._api" spelling, then an optional "api" (iVision_api/api/Company/..., /api/dynamicform/...).
            int k = 0;
            if (k < segments.Count && segments[k].EndsWith("_api", StringComparison.OrdinalIgnoreCase)) k++;
            if (k < segments.Count && segments[k].Equals("api", StringComparison.OrdinalIgnoreCase)) k++;
            var route = segments.Count - k == 2 ? (segments[k] + "/" + segments[k + 1]).ToLowerInvariant() : "";

            if (route == "common/uploadattachment" && ctx.Request.HasFormContentType)
                req.Files = (await ctx.Request.ReadFormAsync()).Files;

            object answer;
            lock (store.Gate)
            {
                req.Session = FindSession(ctx, store);
                if (!Routes.TryGetValue(route, out var handler))
                    answer = new StatusAnswer(404, req.Fail("server.route.unknown"));
                else if (req.Session == null && !Open.Contains(route))
                    answer = new StatusAnswer(401, req.Fail("server.session.invalid"));
                else
                    answer = handler(req);
            }
            await Write(ctx, answer);
        }

        static void AddQuery(Dictionary<string, string> q, string raw)
        {
            foreach (var pair in raw.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = pair.IndexOf('=');
                var name = Uri.UnescapeDataString(eq < 0 ? pair : pair[..eq]);
                var value = eq < 0 ? "" : Uri.UnescapeDataString(pair[(eq + 1)..]);
                q.TryAdd(name, value);
            }
        }

        /// <summary>The bearer token, else the MELNOTOR.AUTH cookie, when it names a live session.</summary>
        static Session FindSession(HttpContext ctx, Store store)
        {
            var auth = ctx.Request.Headers.Authorization.ToString();
            var token = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth[7..].Trim() : null;
            foreach (var t in new[] { token, ctx.Request.Cookies["MELNOTOR.AUTH"] })
            {
                if (!string.IsNullOrEmpty(t) && store.Sessions.TryGetValue(t, out var s))
                {
                    if (s.Expires > DateTime.UtcNow) return s;
                    store.Sessions.Remove(t);
                }
            }
            return null;
        }

        /// <summary>Files under /Content/: seed files (avatars, flags) and attachments as
        /// /Content/Attachments/{id}/{name}.</summary>
        static object Content(Req req, List<string> segments)
        {
            var path = string.Join('/', segments);
            if (req.S.Files.TryGetValue(path, out var b64))
                return new FileAnswer(Convert.FromBase64String(b64), segments[^1], true);
            if (segments.Count == 4 && segments[1].Equals("Attachments", StringComparison.OrdinalIgnoreCase) && int.TryParse(segments[2], out var id))
            {
                lock (req.S.Gate)
                {
                    var a = req.S.Attachments.FirstOrDefault(x => x.Id == id);
                    if (a != null) return new FileAnswer(a.Bytes, a.Name, true);
                }
            }
            return new StatusAnswer(404, req.Fail("server.file.notfound"));
        }

        static async Task Write(HttpContext ctx, object answer)
        {
            if (answer is FileAnswer f)
            {
                if (!new FileExtensionContentTypeProvider().TryGetContentType(f.Name, out var type)) type = "application/octet-stream";
                ctx.Response.ContentType = type;
                var disposition = new System.Net.Mime.ContentDisposition { FileName = f.Name, Inline = f.Inline };
                ctx.Response.Headers.ContentDisposition = disposition.ToString();
                await ctx.Response.Body.WriteAsync(f.Bytes);
                return;
            }
            if (answer is StatusAnswer s)
            {
                ctx.Response.StatusCode = s.Code;
                answer = s.Body;
            }
            ctx.Response.ContentType = "application/json; charset=utf-8";
            await ctx.Response.WriteAsync(JsonSerializer.Serialize(answer, answer.GetType(), Json));
        }
    }
}
