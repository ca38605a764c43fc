// Stand-in for the web, which no machine here reaches: a small HTTP server on 127.0.0.1 that serves the
// files of one folder by the request's path, whatever host the request names, so that it answers both
// plain requests and requests sent to it as a proxy (http_proxy). `/` answers a page of its own.
// Usage: WebServer PORT FOLDER
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class WebServer
{
    public string folder;
    readonly TcpListener listener;

    public WebServer(int port, string folder)
    {
        this.folder = folder;
        listener = new TcpListener(IPAddress.Loopback, port);
    }

    public static void Main(string[] args)
    {
        new WebServer(int.Parse(args[0]), args[1]).start();
        Console.WriteLine("WebServer: serving " + args[1] + " on 127.0.0.1:" + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Starts listening, again after stop too.</summary>
    public void start()
    {
        listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => answer(client));
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }) { IsBackground = true }.Start();
    }

    public void stop()
    {
        listener.Stop();
    }

    void answer(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            try
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string[] request = (reader.ReadLine() ?? "").Split(' ');
                int length = 0;
                for (string header; !string.IsNullOrEmpty(header = reader.ReadLine());)
                    if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        length = int.Parse(header.Substring(15).Trim());
                reader.Read(new char[length], 0, length);

                string target = request.Length > 1 ? request[1] : "/";
                string path = Uri.UnescapeDataString(new Uri(new Uri("http://localhost"), target).AbsolutePath);
                string file = Path.GetFullPath(Path.Combine(folder, path.TrimStart('/')));
                byte[] body;
                string status = "200 OK";
                if (path == "/")
                    body = Encoding.UTF8.GetBytes("<html><body>WebServer stand-in</body></html>");
                else if (file.StartsWith(Path.GetFullPath(folder)) && File.Exists(file))
                    body = File.ReadAllBytes(file);
                else
                {
                    status = "404 Not Found";
                    body = Encoding.UTF8.GetBytes("not found");
                }
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(body, 0, body.Length);
            }
            catch (IOException) { }
        }
    }
}
