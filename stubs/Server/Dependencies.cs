// Stand-in for the ticket server: a ticket's dependencies (orders with their lines, mapped tickets).
namespace TicketServerStub
{
    public static class Dependencies
    {
        /// <summary>{Success, Message, ExtraData, Data, Errors, Total}; with nothing to list, Data is null and
        /// Message the "no results" text, which the app shows in place of the list.</summary>
        static object Page(Req r, List<object> rows) => new
        {
            Success = true, Message = rows.Count == 0 ? r.T("server.dependency.none") : "",
            ExtraData = (object)null, Data = rows.Count == 0 ? null : rows, Errors = (object)null, Total = rows.Count,
        };

        /// <summary>Ticket/TicketDependingOrderList/?ticketId=: the ticket's orders, each with OrderLineItems.</summary>
        public static object OrderList(Req r)
        {
            var t = r.S.Ticket(r.Int("ticketId"));
            if (t == null) return new StatusAnswer(404, r.Fail("server.ticket.notfound"));
            var rows = r.S.Orders.Where(o => o.TicketId == t.Id).OrderBy(o => o.Id).Select(o => (object)new
            {
                o.Id, TicketId = t.Id, CustomOrderId = o.Id, o.Subject, o.UniqueNumber,
                SearchCompanyName = r.S.Company(t.CompanyId)?.Name ?? "", InternalCompanyName = r.S.InternalCompany(t.InternalCompanyId)?.Name ?? "",
                ContactName = r.S.Contact(t.ContactId)?.Name ?? "", WorkFlowStatus = r.T("server.order." + o.Status.ToLowerInvariant()),
                AssigneeName = r.S.EmployeeName(o.EmployeeId), CreatedOnUtc = DateTime.Today.AddDays(-o.DaysAgo).ToString("yyyy-MM-dd"),
                TotalOrderAmount = (double)o.Lines.Sum(l => l.Quantity * l.Price), StatusName = r.T("server.order." + o.Status.ToLowerInvariant()),
                EmployeeName = r.S.EmployeeName(o.EmployeeId), CreatedDate = DateTime.Today.AddDays(-o.DaysAgo).ToString("dd-MM-yyyy"),
                OrderLineItems = o.Lines.Select(l => new { l.Id, l.Name, BuyingQuantity = l.Quantity }).ToList(),
            }).ToList();
            return Page(r, rows);
        }

        /// <summary>Ticket/TicketDependencyMappingList/?ticketId=: the tickets mapped as depending on this one.</summary>
        public static object MappingList(Req r)
        {
            var t = r.S.Ticket(r.Int("ticketId"));
            if (t == null) return new StatusAnswer(404, r.Fail("server.ticket.notfound"));
            var rows = t.DependentTicketIds.Select(r.S.Ticket).Where(d => d != null).Select(d => (object)new
            {
                Id = d.Id, TicketId = d.Id, CustomOrderId = 0, d.Subject, d.UniqueNumber,
                SearchCompanyName = r.S.Company(d.CompanyId)?.Name ?? "", InternalCompanyName = r.S.InternalCompany(d.InternalCompanyId)?.Name ?? "",
                ContactName = r.S.Contact(d.ContactId)?.Name ?? "", WorkFlowStatus = Tickets.StatusName(r, d.Status),
                AssigneeName = d.AssigneeIds.Count > 0 ? r.S.EmployeeName(d.AssigneeIds[0]) : "",
                CreatedOnUtc = d.CreatedOn.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ"), TotalOrderAmount = 0.0,
                StatusName = Tickets.StatusName(r, d.Status), EmployeeName = r.S.EmployeeName(d.ReporterId),
                CreatedDate = d.CreatedOn.ToString("dd-MM-yyyy"), OrderLineItems = new List<object>(),
            }).ToList();
            return Page(r, rows);
        }
    }
}
