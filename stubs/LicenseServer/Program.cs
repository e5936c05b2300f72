// Stand-in for the licence server: answers the licence API on 127.0.0.1 and refuses every key.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public static class LicenseServer
{
    private static readonly string[] ApiPaths = { "/activate", "/check-activation", "/check-license", "/deactivate" };

    public static HttpListener Start(int port)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(() => Serve(listener));
        return listener;
    }

    public static void Main(string[] args)
    {
        var port = args.Length > 0 ? int.Parse(args[0]) : 8787;
        Start(port);
        Console.WriteLine("License server stand-in listening on http://127.0.0.1:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
    }

    private static void Serve(HttpListener listener)
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }

            try
            {
                Answer(context);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("License server stand-in: " + e.Message);
            }
        }
    }

    private static void Answer(HttpListenerContext context)
    {
        var request = context.Request;
        var path = request.Url.AbsolutePath;
        string body;
        if (request.HttpMethod == "POST" && Array.Exists(ApiPaths, p => path.EndsWith(p, StringComparison.Ordinal)))
        {
            string form;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                form = reader.ReadToEnd();
            }

            var key = HttpUtility.ParseQueryString(form)["key"];
            body = string.IsNullOrEmpty(key)
                ? "{\"code\":\"license_empty\",\"message\":\"The license key is empty.\"}"
                : "{\"code\":\"license_not_found\",\"message\":\"No license was found with this key.\"}";
            context.Response.ContentType = "application/json";
        }
        else if (request.HttpMethod == "GET")
        {
            body = "License server stand-in";
            context.Response.ContentType = "text/plain";
        }
        else
        {
            body = string.Empty;
            context.Response.StatusCode = 404;
        }

        var bytes = Encoding.UTF8.GetBytes(body);
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }
}
