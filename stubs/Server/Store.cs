// Stand-in for the ticket server: the in-memory state, loaded from seed.json at start.
using System.Text.Json;

namespace TicketServerStub
{
    public class User { public int Id { get; set; } public string UserName { get; set; } public string Password { get; set; } public int EmployeeId { get; set; } }
    public class Employee { public int Id { get; set; } public string FullName { get; set; } public string Function { get; set; } public string Avatar { get; set; } }
    public class Language { public int Id { get; set; } public string Name { get; set; } public string FlagImageFileName { get; set; } public string LanguageCulture { get; set; } public string UniqueSeoCode { get; set; } }
    public class Priority { public int Id { get; set; } public int Order { get; set; } public string Colour { get; set; } public bool Default { get; set; } }
    public class Company { public int Id { get; set; } public string Name { get; set; } public string Phone { get; set; } }
    public class Contact { public int Id { get; set; } public int CompanyId { get; set; } public string FirstName { get; set; } public string LastName { get; set; } public string Email { get; set; } public string Phone { get; set; } public string CellPhone { get; set; } public string Name => (FirstName + " " + LastName).Trim(); }
    public class Address { public int Id { get; set; } public int CompanyId { get; set; } public string Name { get; set; } }
    public class InternalCompany { public int Id { get; set; } public string Name { get; set; } public bool Default { get; set; } }

    public class Ticket
    {
        public int Id { get; set; }
        public string UniqueNumber { get; set; }
        public int CompanyId { get; set; }
        public int ContactId { get; set; }
        public int AddressId { get; set; }
        public int InternalCompanyId { get; set; }
        public int ReporterId { get; set; }
        public List<int> AssigneeIds { get; set; } = new();
        public int PriorityId { get; set; }
        public string TypeName { get; set; }
        public string Subject { get; set; }
        public string DescriptionInternal { get; set; }   // HTML
        public string DescriptionExternal { get; set; }   // HTML
        public string ExtraRemark { get; set; }
        public string Status { get; set; }                // Open, Scheduled, Postponed, WaitingForCustomer, Resolved
        public int? StartDay { get; set; }                // seed: days from today; null = not planned
        public string StartTime { get; set; }
        public int? EndDay { get; set; }
        public string EndTime { get; set; }
        public bool ManageWorkLog { get; set; }
        public int CreatedDaysAgo { get; set; }
        public List<int> WatcherIds { get; set; } = new();
        public List<int> ContactWatcherIds { get; set; } = new();
        public List<int> DependentTicketIds { get; set; } = new();
        public string Solution { get; set; }
        public DateTime? DateStart { get; set; }
        public DateTime? DateStop { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime LastActionDate { get; set; }
    }

    public class Comment
    {
        public int Id { get; set; }
        public int TicketId { get; set; }
        public int EmployeeId { get; set; }
        public string Text { get; set; }                  // HTML
        public bool MakePublic { get; set; }
        public int HoursAgo { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? EditedOn { get; set; }
    }

    public class WorkLog
    {
        public int Id { get; set; }
        public int TicketId { get; set; }
        public int EmployeeId { get; set; }
        public int DaysAgo { get; set; }
        public decimal Hours { get; set; }
        public string Description { get; set; }
        public DateTime Date { get; set; }
        public DateTime CreatedOn { get; set; }
    }

    public class OrderLine { public int Id { get; set; } public string Name { get; set; } public decimal Quantity { get; set; } public decimal Price { get; set; } }
    public class Order
    {
        public int Id { get; set; }
        public int TicketId { get; set; }
        public string UniqueNumber { get; set; }
        public string Subject { get; set; }
        public string Status { get; set; }
        public int EmployeeId { get; set; }
        public int DaysAgo { get; set; }
        public List<OrderLine> Lines { get; set; } = new();
    }

    public class Attachment
    {
        public int Id { get; set; }
        public int TicketId { get; set; }
        public int CommentId { get; set; }
        public int EmployeeId { get; set; }
        public string Name { get; set; }
        public string Base64 { get; set; }
        public bool Pending { get; set; }                 // uploaded for a comment not yet named
        public byte[] Bytes { get; set; }
    }

    public class Session { public string Token; public int UserId; public int EmployeeId; public int LanguageId; public DateTime Issued; public DateTime Expires; }

    public class Store
    {
        public List<User> Users { get; set; } = new();
        public List<Employee> Employees { get; set; } = new();
        public List<Language> Languages { get; set; } = new();
        public Dictionary<string, Dictionary<string, string>> Texts { get; set; } = new();
        public Dictionary<string, string> Files { get; set; } = new();
        public List<Priority> Priorities { get; set; } = new();
        public List<Company> Companies { get; set; } = new();
        public List<Contact> Contacts { get; set; } = new();
        public List<Address> Addresses { get; set; } = new();
        public List<InternalCompany> InternalCompanies { get; set; } = new();
        public List<Ticket> Tickets { get; set; } = new();
        public List<Comment> Comments { get; set; } = new();
        public List<WorkLog> WorkLogs { get; set; } = new();
        public List<Order> Orders { get; set; } = new();
        public List<Attachment> Attachments { get; set; } = new();

        public readonly Dictionary<string, Session> Sessions = new();
        public int LastLanguageId = 3;                    // language of the last texts request, for sign-in
        public readonly object Gate = new();

        public static Store Load(string path)
        {
            var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
                ReadCommentHandling = JsonCommentHandling.Skip,
                AllowTrailingCommas = true,
            });
            var today = DateTime.Today;
            var now = DateTime.Now;
            foreach (var t in store.Tickets)
            {
                if (t.StartDay.HasValue)
                {
                    t.DateStart = today.AddDays(t.StartDay.Value) + Parse.Time(t.StartTime);
                    t.DateStop = today.AddDays(t.EndDay ?? t.StartDay.Value) + Parse.Time(t.EndTime);
                }
                t.CreatedOn = now.AddDays(-t.CreatedDaysAgo);
                t.LastActionDate = t.CreatedOn;
            }
            foreach (var c in store.Comments) c.CreatedOn = now.AddHours(-c.HoursAgo);
            foreach (var w in store.WorkLogs) { w.Date = today.AddDays(-w.DaysAgo); w.CreatedOn = now.AddDays(-w.DaysAgo); }
            foreach (var a in store.Attachments) a.Bytes = Convert.FromBase64String(a.Base64 ?? "");
            return store;
        }

        public int NextId<T>(List<T> list, Func<T, int> id) => list.Count == 0 ? 1 : list.Max(id) + 1;
        public Employee Employee(int id) => Employees.FirstOrDefault(e => e.Id == id);
        public string EmployeeName(int id) => Employee(id)?.FullName ?? "";
        public Ticket Ticket(int id) => Tickets.FirstOrDefault(t => t.Id == id);
        public Company Company(int id) => Companies.FirstOrDefault(c => c.Id == id);
        public Contact Contact(int id) => Contacts.FirstOrDefault(c => c.Id == id);
        public Address Address(int id) => Addresses.FirstOrDefault(a => a.Id == id);
        public InternalCompany InternalCompany(int id) => InternalCompanies.FirstOrDefault(c => c.Id == id);
        public Priority Priority(int id) => Priorities.FirstOrDefault(p => p.Id == id);
    }
}
