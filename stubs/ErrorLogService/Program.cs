// Stand-in for the error-log web service that ActApplication's ErrorLogService client posts to:
// it serves the SOAP LogError on this machine, keeps each log it receives in a file of its own
// and answers LogErrorResponse.
// Usage: ErrorLogService.exe [http://localhost:8731/ErrorLogService/ [folder for the logs]]
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace ErrorLogService
{
    internal static class Program
    {
        private const string Namespace = "http://errorlog.example";
        private const string Envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>{0}</soap:Body></soap:Envelope>";

        private static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://localhost:8731/ErrorLogService/";
            string folder = Path.GetFullPath(args.Length > 1 ? args[1] : "ErrorLogs");
            Directory.CreateDirectory(folder);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("ErrorLogService serves " + prefix + " and keeps the logs in " + folder);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string answer;
                try
                {
                    XmlDocument request = new XmlDocument();
                    request.Load(context.Request.InputStream);
                    XmlNamespaceManager names = new XmlNamespaceManager(request.NameTable);
                    names.AddNamespace("e", Namespace);
                    XmlNode log = request.SelectSingleNode("//e:LogError/e:log", names);
                    if (log == null)
                    {
                        throw new XmlException("The request holds no LogError with a log.");
                    }
                    string file = Path.Combine(folder, DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fffffff") + ".log");
                    File.WriteAllText(file, log.InnerText);
                    Console.WriteLine("Kept " + file);
                    answer = string.Format(Envelope, "<LogErrorResponse xmlns=\"" + Namespace + "\" />");
                }
                catch (Exception e)
                {
                    context.Response.StatusCode = 500;
                    answer = string.Format(Envelope, "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>" + System.Security.SecurityElement.Escape(e.Message) + "</faultstring></soap:Fault>");
                }
                byte[] body = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
