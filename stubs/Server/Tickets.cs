// Stand-in for the ticket server: ticket lists (scheduled by date, to be scheduled by priority),
// ticket detail, company search, ticket info per company and ticket creation.
using System.Globalization;
using System.Net;

namespace TicketServerStub
{
    public static class Tickets
    {
        static readonly string[] Statuses = { "Open", "Scheduled", "Postponed", "WaitingForCustomer", "Resolved" };

        public static string StatusName(Req r, string status) => r.T("server.status." + (status ?? "Open").ToLowerInvariant());
        public static string PriorityName(Req r, int id) => r.T("server.priority." + id);
        public static string Day(DateTime? d) => d?.ToString("dd-MM-yyyy") ?? "";
        public static string Clock(DateTime? d) => d?.ToString("HH:mm") ?? "";
        static DateTime? Plain(DateTime? d) => d.HasValue ? DateTime.SpecifyKind(d.Value, DateTimeKind.Unspecified) : null;

        public static bool IsOpen(Ticket t) => t.Status != "Resolved";
        public static bool IsOld(Ticket t) => t.DateStart.HasValue && t.DateStart.Value.Date < DateTime.Today && IsOpen(t);

        /// <summary>True when someone else is this ticket's primary assignee: the app then refuses the
        /// status actions (resolve, postpone, wait for customer).</summary>
        public static bool NotMine(Req r, Ticket t) => t.AssigneeIds.Count > 0 && !t.AssigneeIds.Contains(r.Me);

        static CultureInfo Culture(Req r)
        {
            try { return CultureInfo.GetCultureInfo(r.S.Languages.FirstOrDefault(l => l.Id == r.LanguageId)?.LanguageCulture ?? "nl-NL"); }
            catch (CultureNotFoundException) { return CultureInfo.InvariantCulture; }
        }

        /// <summary>One TicketModel row.</summary>
        static object Row(Req r, Ticket t)
        {
            var company = r.S.Company(t.CompanyId);
            var priority = r.S.Priority(t.PriorityId);
            return new
            {
                Scheduled = t.DateStart.HasValue, ToBeScheduled = !t.DateStart.HasValue,
                SearchCompanyName = company?.Name ?? "", ExtraRemark = t.ExtraRemark ?? "",
                ContactName = r.S.Contact(t.ContactId)?.Name ?? "", ReporterName = r.S.EmployeeName(t.ReporterId),
                AssigneeName = t.AssigneeIds.Count > 0 ? r.S.EmployeeName(t.AssigneeIds[0]) : "",
                t.AddressId, AddressName = r.S.Address(t.AddressId)?.Name ?? "",
                TypeName = t.TypeName ?? "", t.PriorityId, PriorityName = PriorityName(r, t.PriorityId),
                WorkFlowStatus = StatusName(r, t.Status), t.Subject,
                DescriptionInternal = WebUtility.HtmlEncode(t.DescriptionInternal ?? ""), DescriptionExternal = WebUtility.HtmlEncode(t.DescriptionExternal ?? ""),
                t.UniqueNumber, LastActionDate = Plain(t.LastActionDate),
                DateStart = Plain(t.DateStart), DateStop = Plain(t.DateStop),
                DateStartString = Day(t.DateStart), DateStopString = Day(t.DateStop),
                StartTime = Clock(t.DateStart), EndTime = Clock(t.DateStop),
                t.ManageWorkLog, Colour = priority?.Colour ?? "#575D6E",
                IsOldTicket = IsOld(t), IsResolve = !IsOpen(t), ShowInRed = IsOld(t),
                CreatedOnUtc = Plain(t.CreatedOn.ToUniversalTime()), t.Id, WebResponseMessage = (string)null, WebResponseStatus = true,
            };
        }

        /// <summary>Ticket/TicketList/?Scheduled=True&amp;PageSize=&amp;DateStartString=&amp;DateStopString= (the
        /// signed-in employee's planned tickets whose planned days meet the range, by day) or
        /// ?ToBeScheduled=true&amp;PageSize= (open unplanned tickets, by priority). At most PageSize tickets;
        /// Total = the number of tickets in the answer, so it equals PageSize when the page is full.</summary>
        public static object TicketList(Req r)
        {
            var pageSize = r.Q.ContainsKey("PageSize") ? Math.Max(r.Int("PageSize"), 0) : 20;
            var groups = new List<object>();
            int total;
            if (r.Bool("ToBeScheduled"))
            {
                var page = r.S.Tickets
                    .Where(t => !t.DateStart.HasValue && IsOpen(t) && t.Status != "WaitingForCustomer")
                    .OrderBy(t => r.S.Priority(t.PriorityId)?.Order ?? 99).ThenBy(t => t.CreatedOn).ThenBy(t => t.Id)
                    .Take(pageSize).ToList();
                total = page.Count;
                foreach (var g in page.GroupBy(t => t.PriorityId))
                    groups.Add(new
                    {
                        TicketModelList = g.Select(t => Row(r, t)).ToList(), DateStart = (DateTime?)null, DateStartString = "",
                        PriorityId = g.Key, PriorityName = PriorityName(r, g.Key), ToBeScheduled = true, Scheduled = false,
                        Id = groups.Count + 1, Success = true, Message = "",
                    });
            }
            else
            {
                var from = Parse.Date(r.Str("DateStartString"));
                var to = Parse.Date(r.Str("DateStopString"));
                if (!string.IsNullOrWhiteSpace(r.Str("DateStartString")) && from == null || !string.IsNullOrWhiteSpace(r.Str("DateStopString")) && to == null)
                    return new StatusAnswer(400, r.Fail("server.date.invalid"));
                var culture = Culture(r);
                var page = r.S.Tickets
                    .Where(t => t.DateStart.HasValue && IsOpen(t) && t.AssigneeIds.Contains(r.Me))
                    .Where(t => from == null || t.DateStop.Value.Date >= from.Value.Date)
                    .Where(t => to == null || t.DateStart.Value.Date <= to.Value.Date)
                    .OrderBy(t => t.DateStart).ThenBy(t => t.Id)
                    .Take(pageSize).ToList();
                total = page.Count;
                foreach (var g in page.GroupBy(t => t.DateStart.Value.Date))
                    groups.Add(new
                    {
                        TicketModelList = g.Select(t => Row(r, t)).ToList(), DateStart = (DateTime?)g.Key,
                        DateStartString = g.Key.ToString("dddd dd-MM-yyyy", culture),
                        PriorityId = 0, PriorityName = "", ToBeScheduled = false, Scheduled = true,
                        Id = groups.Count + 1, Success = true, Message = "",
                    });
            }
            return new { ExtraData = (object)null, Data = groups, Errors = (object)null, Total = total };
        }

        static object Item(string value, string text, bool selected = false) =>
            new { Value = value, Text = text, Selected = selected, Disabled = false, Label = text, Group = (object)null };

        /// <summary>Ticket/EditTicket/?Id=: the TicketDetailModel of one ticket.</summary>
        public static object EditTicket(Req r)
        {
            var t = r.S.Ticket(r.Int("Id"));
            if (t == null) return new StatusAnswer(404, r.Fail("server.ticket.notfound"));
            var company = r.S.Company(t.CompanyId);
            var contact = r.S.Contact(t.ContactId);
            var assignee = t.AssigneeIds.Count > 0 ? t.AssigneeIds[0] : 0;
            var scheduled = t.DateStart.HasValue && IsOpen(t);
            return new
            {
                TicketList = false, ToBeScheduled = !t.DateStart.HasValue, Scheduled = scheduled, UnScheduled = !t.DateStart.HasValue,
                PreviousDay = false, NextDay = false, Storingsdienst = !t.DateStart.HasValue,
                ResponseTime = 0, ResolveTime = 0, CommentWatcher = true, WidgetDisplayOrder = 0,
                t.InternalCompanyId, InternalCompanyName = r.S.InternalCompany(t.InternalCompanyId)?.Name ?? "",
                t.CompanyId, SearchCompanyName = company?.Name ?? "", CompanyPhoneNumber = company?.Phone ?? "",
                t.ContactId, ContactName = contact?.Name ?? "", ContactFirstName = contact?.FirstName, ContactLastName = contact?.LastName,
                ContactEmail = contact?.Email, ContactPhone = contact?.Phone ?? "", ContactCellPhone = contact?.CellPhone ?? "",
                t.ReporterId, ReporterName = r.S.EmployeeName(t.ReporterId),
                AssigneeId = assignee, AssigneeName = r.S.EmployeeName(assignee),
                RecursiveTicketId = 0, IsRecursiveTicket = false, PreferedOutdoorAssigneeId = 0, t.ManageWorkLog,
                t.AddressId, AddressName = r.S.Address(t.AddressId)?.Name ?? "",
                ServiceId = 0, TypeId = 0, TypeName = t.TypeName ?? "",
                t.PriorityId, PriorityName = PriorityName(r, t.PriorityId), CostItemId = 0,
                WorkFlow = Array.IndexOf(Statuses, t.Status) + 1, WorkFlowStatus = StatusName(r, t.Status), CurrentWorkFlowStatus = StatusName(r, t.Status),
                EmployeeId = r.Me, IsSetToWaitingForCustomer = t.Status == "WaitingForCustomer", ProjectId = 0, CurrentEmployeeId = r.Me,
                t.Subject, DescriptionInternal = WebUtility.HtmlEncode(t.DescriptionInternal ?? ""), DescriptionExternal = WebUtility.HtmlEncode(t.DescriptionExternal ?? ""),
                Solution = t.Solution ?? "", RequestGuarantee = false, StopToSendEmail = false,
                t.UniqueNumber, UniqueId = t.Id, IsInProgressRemote = false, QACount = 0, MailToWaitForCustomer = false,
                CreatedOnUtc = Plain(t.CreatedOn.ToUniversalTime()), LastActionDate = Plain(t.LastActionDate),
                DateStart = Plain(t.DateStart), StartDate = Day(t.DateStart), DateStop = Plain(t.DateStop),
                DateStartString = Day(t.DateStart), DateStopString = Day(t.DateStop), EndDate = Day(t.DateStop),
                StartTime = Clock(t.DateStart), EndTime = Clock(t.DateStop),
                IsOldTicket = IsOld(t), IsResolve = !IsOpen(t), NumberOfAvailableProductAttributes = 0, t.Id,
                CustomOrderMapped = r.S.Orders.Any(o => o.TicketId == t.Id),
                PrimaryAssignee = NotMine(r, t),
                PrimaryAssignees = t.AssigneeIds.Select(id => Item(id.ToString(), r.S.EmployeeName(id))).ToList(),
            };
        }

        /// <summary>api/Company/GetAllCompanies&amp;regex[ID]=T&amp;regex[NAME]=T&amp;regex[COMPANY]=T: companies whose id
        /// is, or whose name holds, one of the terms (without case): {TotalCount, Data:[{value, label}]}.</summary>
        public static object GetAllCompanies(Req r)
        {
            var terms = r.Q.Where(kv => kv.Key.StartsWith("regex", StringComparison.OrdinalIgnoreCase) && kv.Value.Trim() != "")
                           .Select(kv => kv.Value.Trim()).ToList();
            var found = r.S.Companies
                .Where(c => terms.Count == 0 || terms.Any(term => c.Id.ToString() == term
                    || c.Name.Contains(term, StringComparison.OrdinalIgnoreCase)))
                .OrderBy(c => c.Name).ToList();
            return new { TotalCount = found.Count, Data = found.Select(c => new { value = c.Id, label = c.Name }).ToList() };
        }

        /// <summary>Ticket/GetTicketInfoByCompany/?companyId=: the company's contacts and addresses, and every
        /// internal company (the default one Selected).</summary>
        public static object GetTicketInfoByCompany(Req r)
        {
            var id = r.Int("companyId");
            return new
            {
                ContactList = r.S.Contacts.Where(c => c.CompanyId == id).Select(c => Item(c.Id.ToString(), c.Name)).ToList(),
                InternalCompanyList = r.S.InternalCompanies.Select(c => Item(c.Id.ToString(), c.Name, c.Default)).ToList(),
                DelieveryAddressList = r.S.Addresses.Where(a => a.CompanyId == id).Select(a => Item(a.Id.ToString(), a.Name)).ToList(),
            };
        }

        /// <summary>Ticket/CreateTicket?CompanyId=&amp;ContactId=&amp;InternalCompanyId=&amp;AddressId=&amp;Subject=&amp;DescriptionInternal=&amp;DescriptionExternal=:
        /// a new unplanned ticket with the default priority. Failures answer a text key (the app looks it up);
        /// success answers the new id in "other".</summary>
        public static object CreateTicket(Req r)
        {
            var company = r.S.Company(r.Int("CompanyId"));
            var contact = r.S.Contact(r.Int("ContactId"));
            var address = r.S.Address(r.Int("AddressId"));
            if (company == null || contact == null || contact.CompanyId != company.Id || address == null || address.CompanyId != company.Id
                || r.S.InternalCompany(r.Int("InternalCompanyId")) == null)
                return r.Answer(false, "admin.ticketapp.required.internalcompanyid");
            var subject = (r.Str("Subject") ?? "").Trim();
            if (subject == "") return r.Answer(false, "admin.ticketapp.required.subject");
            var id = r.S.NextId(r.S.Tickets, t => t.Id);
            var ticket = new Ticket
            {
                Id = id, UniqueNumber = "TK" + id, CompanyId = company.Id, ContactId = contact.Id, AddressId = address.Id,
                InternalCompanyId = r.Int("InternalCompanyId"), ReporterId = r.Me,
                PriorityId = r.S.Priorities.FirstOrDefault(p => p.Default)?.Id ?? r.S.Priorities.First().Id,
                TypeName = r.T("server.type.new"), Subject = subject,
                DescriptionInternal = Parse.Html(r.Str("DescriptionInternal")), DescriptionExternal = Parse.Html(r.Str("DescriptionExternal")),
                ExtraRemark = "", Status = "Open", ManageWorkLog = true, CreatedOn = DateTime.Now, LastActionDate = DateTime.Now,
            };
            r.S.Tickets.Add(ticket);
            return r.Answer(true, r.T("server.ticket.created").Replace("{0}", ticket.UniqueNumber), id.ToString());
        }
    }
}
