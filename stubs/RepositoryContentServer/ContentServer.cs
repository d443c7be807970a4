// Stand-in for the hosted raw-content server (raw.githubusercontent.com): serves the files of a local
// folder, laid out as owner/repo/branch/..., over HTTP on 127.0.0.1, with a 404 for anything missing.
using System.Net;
using System.Net.Sockets;

namespace RepositoryContentServer
{
    public sealed class ContentServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string rootFolder;

        /// <summary>
        /// The address that the folder's root is served at, such as "http://127.0.0.1:8080/".
        /// </summary>
        public Uri RootUri { get; }

        ContentServer(string folder, int port)
        {
            rootFolder = Path.TrimEndingDirectorySeparator(Path.GetFullPath(folder));
            RootUri = new Uri($"http://127.0.0.1:{port}/");
            listener.Prefixes.Add(RootUri.AbsoluteUri);
        }

        /// <summary>
        /// Starts serving the folder on the port; port 0 picks a free one.
        /// </summary>
        public static ContentServer Start(string folder, int port = 0)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            ContentServer server = new ContentServer(folder, port);
            server.listener.Start();
            _ = server.ServeAsync();
            return server;
        }

        async Task ServeAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }

                string path = Path.GetFullPath(Path.Combine(rootFolder, Uri.UnescapeDataString(context.Request.Url!.AbsolutePath).TrimStart('/')));
                using (HttpListenerResponse response = context.Response)
                {
                    if (!path.StartsWith(rootFolder + Path.DirectorySeparatorChar) || !File.Exists(path))
                    {
                        response.StatusCode = (int)HttpStatusCode.NotFound;
                        continue;
                    }

                    byte[] content = File.ReadAllBytes(path);
                    response.ContentLength64 = content.Length;
                    await response.OutputStream.WriteAsync(content);
                }
            }
        }

        public void Stop()
        {
            listener.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// dotnet run --project stubs/RepositoryContentServer -- &lt;folder&gt; &lt;port&gt;; serves until Enter
        /// is pressed or the input ends.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[1], out int port))
            {
                Console.Error.WriteLine("usage: RepositoryContentServer <folder> <port>");
                return 2;
            }

            using ContentServer server = Start(args[0], port);
            Console.WriteLine($"Serving {server.rootFolder} at {server.RootUri}");
            Console.ReadLine();
            return 0;
        }
    }
}
