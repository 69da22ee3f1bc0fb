// STAND-IN for the licence server, which is not part of this project and can't be had here.
// It serves the address given as its argument (default http://127.0.0.1:8731/), prints the command
// and the fields of each request as VWLicense sends them, and always refuses: it answers "Invalid".
using System;
using System.Net;
using System.Text;

namespace LicenseServer
{
    class Program
    {
        static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://127.0.0.1:8731/");
            listener.Start();
            Console.WriteLine("Licence server stand-in listening on " + string.Join(" ", listener.Prefixes));
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                // application!command!name_equal_value!name_equal_value...
                string[] parts = Uri.UnescapeDataString(context.Request.RawUrl.TrimStart('/')).Split('!');
                StringBuilder line = new StringBuilder(parts.Length > 1 ? parts[1] : parts[0]);
                for (int i = 2; i < parts.Length; i++)
                {
                    string[] field = parts[i].Split(new string[] { "_equal_" }, 2, StringSplitOptions.None);
                    line.Append(" " + field[0] + "=" + (field.Length > 1 ? field[1] : ""));
                }
                Console.WriteLine(line);
                byte[] answer = Encoding.UTF8.GetBytes("Invalid");
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }
    }
}
