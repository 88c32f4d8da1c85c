// Stand-in for the content and promo servers (and the connection check's site): an HTTP proxy on
// 127.0.0.1 that answers GET http://<host>/<path> with <folder>/<host>/<path> (index.html for a path
// ending in /) and 404 otherwise. Point http_proxy at it; stopped, the game sees no connection.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public class ContentServer
{
    readonly TcpListener listener;
    readonly string folder;

    public ContentServer(string folder, int port)
    {
        this.folder = Path.GetFullPath(folder);
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(Serve);
    }

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    public void Stop() => listener.Stop();

    async Task Serve()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = await listener.AcceptTcpClientAsync();
            }
            catch (Exception)
            {
                return;
            }
            _ = Task.Run(() => Answer(client));
        }
    }

    void Answer(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }

            string file = null;
            if (request.Length == 3 && request[0] == "GET" && Uri.TryCreate(request[1], UriKind.Absolute, out Uri uri))
            {
                string path = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
                file = Path.Combine(folder, uri.Host, path == "" || path.EndsWith("/") ? path + "index.html" : path);
            }
            bool found = file != null && File.Exists(file);
            byte[] body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("Not Found");
            string head = (found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Length: " + body.Length +
                          "\r\nConnection: close\r\n\r\n";
            stream.Write(Encoding.ASCII.GetBytes(head));
            stream.Write(body);
        }
    }

    // ContentServer <folder> <port>
    static void Main(string[] args)
    {
        var server = new ContentServer(args[0], int.Parse(args[1]));
        Console.WriteLine("Content server stand-in on 127.0.0.1:" + server.Port + " serving " + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }
}
