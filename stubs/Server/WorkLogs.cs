// Stand-in for the ticket server: work logs and the status actions (resolve, postpone, wait for customer).
namespace TicketServerStub
{
    public static class WorkLogs
    {
        static object Json(Req r, WorkLog w) => new
        {
            w.Id, EmployeeName = r.S.EmployeeName(w.EmployeeId), IsCurrentEmployee = w.EmployeeId == r.Me,
            Description = w.Description ?? "", TotalHours = w.Hours, CreatedOn = DateTime.SpecifyKind(w.CreatedOn, DateTimeKind.Unspecified),
            InputTime = Parse.HoursText(w.Hours), DisplayDate = w.Date.ToString("dd-MM-yyyy"), WorklogDate = w.Date.ToString("yyyy-MM-dd"),
            InputTimeUnit = Parse.HoursText(w.Hours), CanManageOtherEmployee = false, CanEditWorkLog = w.EmployeeId == r.Me,
            WebResponseMessage = (string)null, WebResponseStatus = true, CustomProperties = new { },
        };

        static WorkLog Add(Req r, Ticket t, DateTime date, decimal hours, string description)
        {
            var w = new WorkLog { Id = r.S.NextId(r.S.WorkLogs, x => x.Id), TicketId = t.Id, EmployeeId = r.Me, Date = date.Date, Hours = hours, Description = description ?? "", CreatedOn = DateTime.Now };
            r.S.WorkLogs.Add(w);
            t.LastActionDate = w.CreatedOn;
            return w;
        }

        /// <summary>Ticket/WorkLogGridList/?id=: newest day first. {ExtraData, Data, Errors, Total}.</summary>
        public static object List(Req r)
        {
            var t = r.S.Ticket(r.Int("id"));
            if (t == null) return new StatusAnswer(404, r.Fail("server.ticket.notfound"));
            var list = r.S.WorkLogs.Where(w => w.TicketId == t.Id).OrderByDescending(w => w.Date).ThenByDescending(w => w.Id).Select(w => Json(r, w)).ToList();
            return new { ExtraData = (object)null, Data = list, Errors = (object)null, Total = list.Count };
        }

        /// <summary>Ticket/WorkLogCreate/?EntityId=&amp;Description=&amp;Date=dd-MM-yyyy&amp;InputTime=1.5.</summary>
        public static object Create(Req r)
        {
            var t = r.S.Ticket(r.Int("EntityId"));
            if (t == null) return r.Fail("server.ticket.notfound");
            var date = Parse.Date(r.Str("Date"));
            if (date == null) return r.Fail("server.date.invalid");
            var hours = Parse.Hours(r.Str("InputTime"));
            if (hours == null) return r.Fail("server.hours.invalid");
            var w = Add(r, t, date.Value, hours.Value, r.Str("Description"));
            return r.Ok("server.worklog.added", w.Id.ToString());
        }

        /// <summary>Ticket/WorkLogEditSave/?id=&amp;date=&amp;inputtime=&amp;description=: own work logs only.</summary>
        public static object Edit(Req r)
        {
            var w = r.S.WorkLogs.FirstOrDefault(x => x.Id == r.Int("id"));
            if (w == null) return r.Fail("server.worklog.notfound");
            if (w.EmployeeId != r.Me) return r.Fail("server.notallowed");
            var date = Parse.Date(r.Str("date"));
            if (date == null) return r.Fail("server.date.invalid");
            var hours = Parse.Hours(r.Str("inputtime"));
            if (hours == null) return r.Fail("server.hours.invalid");
            w.Date = date.Value.Date; w.Hours = hours.Value; w.Description = r.Str("description") ?? "";
            return r.Ok("server.worklog.edited");
        }

        /// <summary>Ticket/WorkLogDelete/?id=: own work logs only.</summary>
        public static object Delete(Req r)
        {
            var w = r.S.WorkLogs.FirstOrDefault(x => x.Id == r.Int("id"));
            if (w == null) return r.Fail("server.worklog.notfound");
            if (w.EmployeeId != r.Me) return r.Fail("server.notallowed");
            r.S.WorkLogs.Remove(w);
            return r.Ok("server.worklog.deleted");
        }

        /// <summary>The ticket for a status action, or the failure answer (unknown, resolved, someone else's).</summary>
        static Ticket Target(Req r, out object failure)
        {
            var t = r.S.Ticket(r.Int("ticketId"));
            failure = t == null ? r.Fail("server.ticket.notfound")
                    : !Tickets.IsOpen(t) ? r.Fail("server.ticket.closed")
                    : Tickets.NotMine(r, t) ? r.Fail("server.notallowed") : null;
            return failure == null ? t : null;
        }

        /// <summary>Optional work log of a status action: none when the hours are empty.</summary>
        static bool WorkLogPart(Req r, Ticket t, string dateName, string hoursName, string descName, out object failure)
        {
            failure = null;
            if (string.IsNullOrWhiteSpace(r.Str(hoursName))) return false;
            var date = Parse.Date(r.Str(dateName));
            var hours = Parse.Hours(r.Str(hoursName));
            if (date == null) failure = r.Fail("server.date.invalid");
            else if (hours == null) failure = r.Fail("server.hours.invalid");
            else Add(r, t, date.Value, hours.Value, r.Str(descName));
            return failure == null;
        }

        /// <summary>Ticket/TicketResolved/?ticketId=&amp;solution=&amp;workLogDate=&amp;workLogHour=&amp;workLogDesc=&amp;publicComment=&amp;extraComment=:
        /// needs a solution and either hours or an earlier work log; the solution (and extra comment) become comments.</summary>
        public static object Resolve(Req r)
        {
            var t = Target(r, out var failure);
            if (t == null) return failure;
            var solution = (r.Str("solution") ?? "").Trim();
            if (solution == "") return r.Fail("server.solution.required");
            if (string.IsNullOrWhiteSpace(r.Str("workLogHour")) && !r.S.WorkLogs.Any(w => w.TicketId == t.Id)) return r.Fail("server.worklog.required");
            if (!string.IsNullOrWhiteSpace(r.Str("workLogHour")))
            {
                var date = Parse.Date(r.Str("workLogDate"));
                var hours = Parse.Hours(r.Str("workLogHour"));
                if (date == null) return r.Fail("server.date.invalid");
                if (hours == null) return r.Fail("server.hours.invalid");
                Add(r, t, date.Value, hours.Value, r.Str("workLogDesc"));
            }
            t.Solution = Parse.Html(solution);
            t.Status = "Resolved";
            Comments.Add(r, t, t.Solution, r.Bool("publicComment"));
            if (!string.IsNullOrWhiteSpace(r.Str("extraComment"))) Comments.Add(r, t, Parse.Html(r.Str("extraComment")), r.Bool("publicComment"));
            return r.Answer(true, r.T("server.ticket.resolved").Replace("{0}", t.UniqueNumber));
        }

        /// <summary>Ticket/PostponedWorklogComment/?ticketId=&amp;date=&amp;inputTime=&amp;postponedDateTime=dd-MM-yyyy H:m:s&amp;comment=&amp;makePublic=&amp;workLogDesc=:
        /// moves the planned start (keeping the length), with an optional work log and comment.</summary>
        public static object Postpone(Req r)
        {
            var t = Target(r, out var failure);
            if (t == null) return failure;
            var when = Parse.Date(r.Str("postponedDateTime"));
            if (when == null) return r.Fail("server.date.invalid");
            var length = t.DateStart.HasValue && t.DateStop.HasValue ? t.DateStop.Value - t.DateStart.Value : TimeSpan.FromHours(1);
            if (!WorkLogPart(r, t, "date", "inputTime", "workLogDesc", out failure) && failure != null) return failure;
            if (!t.AssigneeIds.Contains(r.Me)) t.AssigneeIds.Add(r.Me);
            t.DateStart = when.Value;
            t.DateStop = when.Value + length;
            t.Status = "Postponed";
            if (!string.IsNullOrWhiteSpace(r.Str("comment"))) Comments.Add(r, t, Parse.Html(r.Str("comment")), r.Bool("makePublic"));
            return r.Answer(true, r.T("server.ticket.postponed").Replace("{0}", t.UniqueNumber).Replace("{1}", when.Value.ToString("dd-MM-yyyy HH:mm")));
        }

        /// <summary>Ticket/TicketWaitingForCustomer/?ticketId=&amp;comment=&amp;publicComment=: parks the ticket (it leaves
        /// the to-be-scheduled list), with an optional comment.</summary>
        public static object WaitForCustomer(Req r)
        {
            var t = Target(r, out var failure);
            if (t == null) return failure;
            t.Status = "WaitingForCustomer";
            if (!string.IsNullOrWhiteSpace(r.Str("comment"))) Comments.Add(r, t, Parse.Html(r.Str("comment")), r.Bool("publicComment"));
            t.LastActionDate = DateTime.Now;
            return r.Answer(true, r.T("server.ticket.waiting").Replace("{0}", t.UniqueNumber));
        }
    }
}
