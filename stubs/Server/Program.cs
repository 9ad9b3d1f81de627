// Stand-in for the ticket server: starts the in-memory server (see TicketServer.cs).
TicketServerStub.TicketServer.Build(args).Run();
