// Stand-in for the game's score server: the HTTP requests Highscores sends, scores kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

namespace ScoreServer
{
    public class Server
    {
        readonly HttpListener listener = new HttpListener();
        // user id -> best score sent for that user
        readonly Dictionary<string, int> scores = new Dictionary<string, int>();

        public int Port { get; private set; }

        public static Server Start(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var server = new Server { Port = port };
            server.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.listener.Start();
            new Thread(server.Loop) { IsBackground = true }.Start();
            return server;
        }

        public void Stop()
        {
            listener.Close();
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(ctx); }
                catch (Exception e) { Console.WriteLine("ScoreServer: " + e.Message); }
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            var form = HttpUtility.ParseQueryString(req.HasEntityBody ? new StreamReader(req.InputStream).ReadToEnd() : string.Empty);
            string path = req.Url.AbsolutePath;
            Console.WriteLine("ScoreServer: " + req.HttpMethod + " " + path + " " + form);
            object answer;
            lock (scores)
            {
                if (req.HttpMethod == "POST" && path == "/saveScore/")
                {
                    string user = form["userid"];
                    int score = int.Parse(form["score"]);
                    if (!scores.TryGetValue(user, out int best) || score > best)
                        scores[user] = score;
                    answer = new { success = true };
                }
                else if (req.HttpMethod == "POST" && path == "/scores/delete")
                {
                    answer = new { success = scores.Remove(form["userid"] ?? string.Empty) };
                }
                else if (req.HttpMethod == "GET" && path == "/scores/")
                {
                    answer = ScoresResult(scores.Keys, 0, scores.Count);
                }
                else if (req.HttpMethod == "POST" && path.StartsWith("/friends_scores/"))
                {
                    // /friends_scores/<offset>/<count>/
                    var page = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
                    var ids = (form["friend_ids"] ?? string.Empty).Split(',');
                    answer = ScoresResult(ids, int.Parse(page[1]), int.Parse(page[2]));
                }
                else
                {
                    ctx.Response.StatusCode = 404;
                    answer = new { error = 404, error_message = "not found" };
                }
            }
            byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
            ctx.Response.ContentType = "application/json";
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        // The page of best scores that offset and count ask for, listed lowest first.
        object ScoresResult(IEnumerable<string> users, int offset, int count)
        {
            var list = users.Distinct().Where(scores.ContainsKey)
                .Select(u => new { user_id = u, score = scores[u] })
                .OrderByDescending(s => s.score).Skip(offset).Take(count).Reverse().ToArray();
            return new { error = -1, error_message = string.Empty, scores = list };
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = Server.Start(args.Length > 0 ? int.Parse(args[0]) : 5055);
            Console.WriteLine("ScoreServer listening on http://127.0.0.1:" + server.Port + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
