// Stand-in for the ticket server: ticket comments (with their attachments) and watchers.
namespace TicketServerStub
{
    public static class Comments
    {
        static object Json(Req r, Comment c)
        {
            var files = r.S.Attachments.Where(a => a.CommentId == c.Id).OrderBy(a => a.Id).ToList();
            return new
            {
                c.Id, Comment = c.Text, CommenterName = r.S.EmployeeName(c.EmployeeId),
                InsertDate = c.CreatedOn.ToString("dd-MM-yyyy HH:mm"), InsertTime = c.CreatedOn.ToString("HH:mm"),
                Edited = c.EditedOn?.ToString("dd-MM-yyyy HH:mm") ?? "",
                IsCurrentLogin = c.EmployeeId == r.Me, AvatarId = c.EmployeeId, AvatarUrl = r.AvatarUrl(c.EmployeeId),
                c.MakePublic,
                AttachmentModelList = files.Select(a => Attachments.Json(r, a)).ToList(),
                CommentAttachmentIds = string.Join("|", files.Select(a => a.Id)),
            };
        }

        /// <summary>Adds a comment by the signed-in employee (also used by resolve, postpone, wait).</summary>
        public static Comment Add(Req r, Ticket t, string html, bool makePublic)
        {
            var c = new Comment { Id = r.S.NextId(r.S.Comments, x => x.Id), TicketId = t.Id, EmployeeId = r.Me, Text = html, MakePublic = makePublic, CreatedOn = DateTime.Now };
            r.S.Comments.Add(c);
            t.LastActionDate = c.CreatedOn;
            return c;
        }

        /// <summary>Points the named attachments (of this ticket, or pending ones) at the comment; when
        /// replace is set, the comment's other attachments go back to being plain ticket attachments.</summary>
        static void Link(Req r, Comment c, List<int> ids, bool replace)
        {
            foreach (var a in r.S.Attachments)
            {
                if (ids.Contains(a.Id) && (a.TicketId == c.TicketId || a.Pending))
                {
                    a.CommentId = c.Id; a.TicketId = c.TicketId; a.Pending = false;
                }
                else if (replace && a.CommentId == c.Id) a.CommentId = 0;
            }
        }

        /// <summary>Ticket/CommentList/?entityId=: newest first. {ExtraData, Data, Errors, Total, Success, Message}.</summary>
        public static object CommentList(Req r)
        {
            var t = r.S.Ticket(r.Int("entityId"));
            if (t == null) return new StatusAnswer(404, r.Fail("server.ticket.notfound"));
            var list = r.S.Comments.Where(c => c.TicketId == t.Id).OrderByDescending(c => c.CreatedOn).ThenByDescending(c => c.Id)
                                   .Select(c => Json(r, c)).ToList();
            return new { ExtraData = (object)null, Data = list, Errors = (object)null, Total = list.Count, Success = true, Message = "" };
        }

        /// <summary>Ticket/InsertTicketComment/?entityId=&amp;comment=&amp;makePublic=[&amp;CommentAttachmentIds=1|2].</summary>
        public static object Insert(Req r)
        {
            var t = r.S.Ticket(r.Int("entityId"));
            if (t == null) return r.Fail("server.ticket.notfound");
            var ids = Parse.Ids(r.Str("CommentAttachmentIds"));
            if (string.IsNullOrWhiteSpace(r.Str("comment")) && ids.Count == 0) return r.Fail("server.comment.empty");
            var c = Add(r, t, Parse.Html(r.Str("comment")), r.Bool("makePublic"));
            Link(r, c, ids, false);
            return r.Ok("server.comment.added", c.Id.ToString());
        }

        /// <summary>Ticket/EditCommentPopup/?Comment=&amp;MakePublic=&amp;Id=&amp;CommentAttachmentIds=: own comments only;
        /// the ids given are the comment's attachments from now on (unknown ids are skipped).</summary>
        public static object Edit(Req r)
        {
            var c = r.S.Comments.FirstOrDefault(x => x.Id == r.Int("Id"));
            if (c == null) return r.Fail("server.comment.notfound");
            if (c.EmployeeId != r.Me) return r.Fail("server.notallowed");
            if (string.IsNullOrWhiteSpace(r.Str("Comment"))) return r.Fail("server.comment.empty");
            c.Text = Parse.Html(r.Str("Comment"));
            c.MakePublic = r.Bool("MakePublic");
            c.EditedOn = DateTime.Now;
            if (r.Q.ContainsKey("CommentAttachmentIds")) Link(r, c, Parse.Ids(r.Str("CommentAttachmentIds")), true);
            return r.Ok("server.comment.edited");
        }

        /// <summary>Ticket/DeleteTicketComment/?Id=: own comments only; its attachments go with it.</summary>
        public static object Delete(Req r)
        {
            var c = r.S.Comments.FirstOrDefault(x => x.Id == r.Int("Id"));
            if (c == null) return r.Fail("server.comment.notfound");
            if (c.EmployeeId != r.Me) return r.Fail("server.notallowed");
            r.S.Comments.Remove(c);
            r.S.Attachments.RemoveAll(a => a.CommentId == c.Id);
            return r.Ok("server.comment.deleted");
        }

        static object Item(int id, string name) => new { Value = id.ToString(), Text = name, Selected = false, Disabled = false, Label = name };

        static object ItemList(Req r, int id, IEnumerable<object> items, string message = "") =>
            new { Item = items.ToList(), Id = id, MyProperty = 0, WebResponseMessage = message, WebResponseStatus = true, Success = true, Message = message };

        /// <summary>Ticket/GetTicketCommentGenericEmployeeWatcher/?ticketId=: {Item:[{Value: employee id, Text, Label}], ...}.</summary>
        public static object EmployeeWatchers(Req r)
        {
            var t = r.S.Ticket(r.Int("ticketId"));
            if (t == null) return new StatusAnswer(404, r.Fail("server.ticket.notfound"));
            return ItemList(r, t.Id, t.WatcherIds.Select(id => Item(id, r.S.EmployeeName(id))));
        }

        /// <summary>Ticket/GetTicketCommentGenericContactWatcher/?ticketId=: the contacts that watch the ticket.</summary>
        public static object ContactWatchers(Req r)
        {
            var t = r.S.Ticket(r.Int("ticketId"));
            if (t == null) return new StatusAnswer(404, r.Fail("server.ticket.notfound"));
            return ItemList(r, t.Id, t.ContactWatcherIds.Select(id => Item(id, r.S.Contact(id)?.Name ?? "")));
        }

        /// <summary>Ticket/InsertEmployeeWatcher/?employeeWatcherId=&amp;cwEntityId=.</summary>
        public static object InsertWatcher(Req r)
        {
            var t = r.S.Ticket(r.Int("cwEntityId"));
            if (t == null) return r.Fail("server.ticket.notfound");
            var e = r.S.Employee(r.Int("employeeWatcherId"));
            if (e == null) return r.Fail("server.employee.notfound");
            if (t.WatcherIds.Contains(e.Id)) return r.Fail("server.watcher.exists");
            t.WatcherIds.Add(e.Id);
            return r.Ok("server.watcher.added");
        }

        /// <summary>Ticket/DeleteEmployeeWatcher/?employeeWatcherId=&amp;entityId=.</summary>
        public static object DeleteWatcher(Req r)
        {
            var t = r.S.Ticket(r.Int("entityId"));
            if (t == null) return r.Fail("server.ticket.notfound");
            if (!t.WatcherIds.Remove(r.Int("employeeWatcherId"))) return r.Fail("server.watcher.notfound");
            return r.Ok("server.watcher.removed");
        }

        static List<Employee> Find(Req r, string keyword) =>
            r.S.Employees.Where(e => string.IsNullOrWhiteSpace(keyword) || e.FullName.Contains(keyword.Trim(), StringComparison.OrdinalIgnoreCase))
                         .OrderBy(e => e.FullName).ToList();

        /// <summary>Ticket/AutoCompleteEmployeeWatcher/?searchEmployeeName=: employees whose name holds the text;
        /// Message says so when none does.</summary>
        public static object AutoCompleteEmployee(Req r)
        {
            var found = Find(r, r.Str("searchEmployeeName"));
            return ItemList(r, 0, found.Select(e => Item(e.Id, e.FullName)), found.Count == 0 ? r.T("server.employees.none") : "");
        }

        /// <summary>api/dynamicform/getemplyees?userid=&amp;username=&amp;cid=&amp;keyword=: {data:[{label, value}]}.</summary>
        public static object SearchEmployees(Req r) =>
            new { data = Find(r, r.Str("keyword")).Select(e => new { label = e.FullName, value = e.Id }).ToList() };
    }
}
