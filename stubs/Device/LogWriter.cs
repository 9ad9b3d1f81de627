// Stand-in for the phone (the Xamarin.Forms platform) and its console: everything the phone and the app
// print goes on to the console and, line by line, into Phone.Log; HttpWatch counts requests in flight.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace HeadlessDevice
{
    internal sealed class LogWriter : TextWriter
    {
        private readonly Phone phone;
        private readonly TextWriter output;
        private readonly StringBuilder line = new StringBuilder();

        public LogWriter(Phone phone, TextWriter output)
        {
            this.phone = phone;
            this.output = output;
        }

        public override Encoding Encoding => output.Encoding;

        /// <summary>
        /// Every write ends here. A line reaches Phone.Log only when its newline arrives, with a
        /// trailing carriage return dropped.
        /// </summary>
        public override void Write(char value)
        {
            lock (line)
            {
                output.Write(value);
                if (value == '\n')
                {
                    phone.Logged(line.ToString().TrimEnd('\r'));
                    line.Clear();
                }
                else
                    line.Append(value);
            }
        }

        public override void Write(string value)
        {
            foreach (char c in value ?? "")
                Write(c);
        }

        public override void Write(char[] buffer, int index, int count)
        {
            for (int i = 0; i < count; i++)
                Write(buffer[index + i]);
        }

        public override void Flush() => output.Flush();
    }

    // Counts the app's HTTP requests that have not yet been answered (HttpClient's diagnostic events).
    internal sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        private static HttpWatch instance;
        private int inFlight;

        public static Func<int> Start()
        {
            if (instance == null)
            {
                instance = new HttpWatch();
                DiagnosticListener.AllListeners.Subscribe(instance);
            }
            return () => Volatile.Read(ref instance.inFlight);
        }

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this, (name, request, context) => true);
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref inFlight);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                Interlocked.Decrement(ref inFlight);
        }

        public void OnCompleted() { }

        public void OnError(Exception error) { }
    }
}
