// Stand-in for the ticket server: reading the app's query values (culture dates, hours, texts).
using System.Globalization;

namespace TicketServerStub
{
    public static class Parse
    {
        /// <summary>"9:05", "09:05:00" or the app's unpadded "9:5:0".</summary>
        public static TimeSpan Time(string s)
        {
            var p = (s ?? "").Trim().Split(':');
            int Part(int i) => i < p.Length && int.TryParse(p[i], out var v) ? v : 0;
            return new TimeSpan(Part(0), Part(1), Part(2));
        }

        /// <summary>A day-first date with "/", "-" or "." between the parts (as the device culture writes
        /// "dd/MM/yyyy"), or year-first ISO; an optional " H:m:s" time follows a space.</summary>
        public static DateTime? Date(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return null;
            var halves = s.Trim().Split(new[] { ' ', 'T' }, 2, StringSplitOptions.RemoveEmptyEntries);
            var d = halves[0].Split('/', '-', '.');
            if (d.Length != 3 || !d.All(x => int.TryParse(x, out _))) return null;
            int a = int.Parse(d[0]), b = int.Parse(d[1]), c = int.Parse(d[2]);
            try
            {
                var date = d[0].Length == 4 ? new DateTime(a, b, c) : new DateTime(c, b, a);
                return halves.Length > 1 ? date + Time(halves[1]) : date;
            }
            catch (ArgumentOutOfRangeException) { return null; }
        }

        /// <summary>Hours as typed: "1.5", "1,5" or "1:30"; null unless above 0 and at most 24.</summary>
        public static decimal? Hours(string s)
        {
            s = (s ?? "").Trim();
            decimal h;
            if (s.Contains(':'))
            {
                var t = Time(s);
                h = (decimal)t.TotalHours;
            }
            else if (!decimal.TryParse(s.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out h)) return null;
            return h > 0 && h <= 24 ? h : null;
        }

        public static string HoursText(decimal h) => h.ToString("0.##", CultureInfo.InvariantCulture);

        /// <summary>Typed text to stored HTML: encoded, with line breaks (and the app's own "&lt;br&gt;") as &lt;br&gt;.</summary>
        public static string Html(string text) =>
            (text ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;")
                        .Replace("&lt;br&gt;", "<br>").Replace("\r\n", "<br>").Replace("\n", "<br>");

        public static List<int> Ids(string s) =>
            (s ?? "").Split('|', ',').Select(x => int.TryParse(x.Trim(), out var i) ? i : 0).Where(i => i > 0).ToList();
    }
}
