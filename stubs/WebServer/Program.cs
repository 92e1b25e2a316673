// Stand-in for the game's remote servers (the NIST time server, the ad server, the picture and bundle hosts);
// it is not any of those servers. Usage: dotnet run --project stubs/WebServer -- PORT FOLDER
// Listens on http://127.0.0.1:PORT/ only.
//   /actualtime.cgi (any query string) -> <timestamp time="MICROSECONDS_SINCE_1970" delay="0"/> (UTC, as SplashScreen.GetTime reads it)
//   any other path                     -> the file of that path under FOLDER, or 404.
using System;
using System.IO;
using System.Net;
using System.Text;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 2 || !int.TryParse(args[0], out int port))
        {
            Console.Error.WriteLine("usage: WebServer PORT FOLDER");
            return 2;
        }
        string root = Path.GetFullPath(args[1]);
        string prefix = "http://127.0.0.1:" + port + "/";
        var listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        Console.WriteLine("listening on " + prefix);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try
            {
                Answer(context, root);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
            }
            finally
            {
                context.Response.Close();
            }
        }
    }

    private static void Answer(HttpListenerContext context, string root)
    {
        string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
        HttpListenerResponse response = context.Response;
        if (path == "/actualtime.cgi")
        {
            long micros = (DateTime.UtcNow - DateTime.UnixEpoch).Ticks / 10;
            Send(response, 200, "text/xml", Encoding.ASCII.GetBytes("<timestamp time=\"" + micros + "\" delay=\"0\"/>"));
            return;
        }
        string file = Path.GetFullPath(Path.Combine(root, path.TrimStart('/')));
        bool inside = file.StartsWith(root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal);
        if (!inside || !File.Exists(file))
        {
            Send(response, 404, "text/plain", Encoding.ASCII.GetBytes("not found"));
            return;
        }
        Send(response, 200, ContentType(file), File.ReadAllBytes(file));
    }

    private static string ContentType(string file)
    {
        switch (Path.GetExtension(file).ToLowerInvariant())
        {
            case ".json": return "application/json";
            case ".png": return "image/png";
            case ".txt": return "text/plain";
            default: return "application/octet-stream";
        }
    }

    private static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
    {
        response.StatusCode = status;
        response.ContentType = contentType;
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
    }
}
