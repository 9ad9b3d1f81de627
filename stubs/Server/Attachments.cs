// Stand-in for the ticket server: ticket attachments (list, delete, multipart upload, download).
namespace TicketServerStub
{
    public static class Attachments
    {
        /// <summary>One Attachments JSON item: AttachmentFileLink ends in the file's extension, Daolnwod is
        /// the download address; both absolute on this server.</summary>
        public static object Json(Req r, Attachment a) => new
        {
            a.Id,
            AttachmentName = a.Name,
            AttachmentFileLink = $"{r.Base}Content/Attachments/{a.Id}/{Uri.EscapeDataString(a.Name)}",
            IsDownloadable = true,
            IsCurrentLogin = r.Session != null && a.EmployeeId == r.Me,
            Daolnwod = $"{r.Base}ixteVio_api/common/DownloadAttachment/?Id={a.Id}",
        };

        /// <summary>Ticket/AttachmentList?entityId=&amp;showIgnoreAttachment=: the ticket's own attachments; those that
        /// belong to a comment only with showIgnoreAttachment=True. {ExtraData, Data, Errors, Total, Success, Message}.</summary>
        public static object AttachmentList(Req r)
        {
            var id = r.Int("entityId");
            if (r.S.Ticket(id) == null) return new StatusAnswer(404, r.Fail("server.ticket.notfound"));
            var all = r.Bool("showIgnoreAttachment");
            var list = r.S.Attachments.Where(a => a.TicketId == id && !a.Pending && (all || a.CommentId == 0))
                                      .OrderBy(a => a.Id).Select(a => Json(r, a)).ToList();
            return new { ExtraData = (object)null, Data = list, Errors = (object)null, Total = list.Count, Success = true, Message = "" };
        }

        /// <summary>common/AppDeleteAttachment/?Id=: removes an attachment its uploader owns.</summary>
        public static object Delete(Req r)
        {
            var a = r.S.Attachments.FirstOrDefault(x => x.Id == r.Int("Id"));
            if (a == null) return r.Fail("server.attachment.notfound");
            if (a.EmployeeId != r.Me) return r.Fail("server.notallowed");
            r.S.Attachments.Remove(a);
            return r.Ok("server.attachment.deleted");
        }

        /// <summary>POST multipart common/UploadAttachment/?EntityId=&amp;EntityName=Ticket|Comment, one part per file:
        /// stores the bytes (for "Comment": pending until a comment names them) and answers the new ids,
        /// "|"-joined, in "other".</summary>
        public static object Upload(Req r)
        {
            if (r.Files == null || r.Files.Count == 0) return r.Fail("server.attachment.nofiles");
            var entity = (r.Str("EntityName") ?? "").Trim();
            var forComment = entity.Equals("Comment", StringComparison.OrdinalIgnoreCase);
            var ticketId = r.Int("EntityId");
            if (!forComment && !(entity.Equals("Ticket", StringComparison.OrdinalIgnoreCase) && r.S.Ticket(ticketId) != null))
                return r.Fail("server.attachment.entity");
            var ids = new List<int>();
            foreach (var file in r.Files)
            {
                using var ms = new MemoryStream();
                file.CopyTo(ms);
                var a = new Attachment
                {
                    Id = r.S.NextId(r.S.Attachments, x => x.Id), TicketId = forComment ? 0 : ticketId, EmployeeId = r.Me,
                    Name = Path.GetFileName(string.IsNullOrEmpty(file.FileName) ? file.Name : file.FileName),
                    Bytes = ms.ToArray(), Pending = forComment,
                };
                r.S.Attachments.Add(a);
                ids.Add(a.Id);
            }
            return r.Ok("server.attachment.uploaded", string.Join("|", ids));
        }

        /// <summary>common/DownloadAttachment/?Id=: the stored bytes as a download (open without a session).</summary>
        public static object Download(Req r)
        {
            var a = r.S.Attachments.FirstOrDefault(x => x.Id == r.Int("Id"));
            return a == null ? new StatusAnswer(404, r.Fail("server.attachment.notfound")) : new FileAnswer(a.Bytes, a.Name, false);
        }
    }
}
