// Stand-in for the game's backend server: an HTTP listener on loopback that answers the nine forms
// APIService posts, by their "api" field, from nothing but what it has been sent. Every reply carries
// "code" ("1000" on success) and string values, in the keys and shapes APIManager reads.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

public class GameServer
{
    public readonly string url;
    /// <summary>
    /// The "type" of each Tracking form, in order.
    /// </summary>
    public readonly List<string> events = new List<string>();
    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, string> users = new Dictionary<string, string>();       // fb_token -> user id
    readonly Dictionary<string, string> sessions = new Dictionary<string, string>();    // token -> user id
    readonly Dictionary<string, string> data = new Dictionary<string, string>();        // user id -> synced data
    readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();

    public GameServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/api/";
        probe.Stop();
        listener.Prefixes.Add(url);
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    void Serve()
    {
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
            Console.WriteLine("Game server: " + form["api"] + " " + form["type"]);
            byte[] body;
            lock (this)
                body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(Answer(form)));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body);
            context.Response.Close();
        }
    }

    object Answer(NameValueCollection form)
    {
        string me = sessions.GetValueOrDefault(form["token"] ?? string.Empty);
        string id = form["leaderboard_id"];
        switch (form["api"])
        {
            case "LoginFB":
                string fb_token = form["fb_token"];
                if (string.IsNullOrEmpty(fb_token))
                    return new { code = "2999" };
                if (!users.TryGetValue(fb_token, out me))
                    users[fb_token] = me = (users.Count + 1).ToString();
                string token = Guid.NewGuid().ToString("N");
                sessions[token] = me;
                return Reply(new { token, UserData = Entry(Ranked(null), null, me) });
            case "Tracking":
                events.Add(form["type"]);
                return Reply(null);
            case "GetLeaderboard":
                int.TryParse(form["limit"], out int limit);
                var ranked = Ranked(id);
                return Reply(new
                {
                    UserData = Entry(ranked, id, me),
                    LeaderboardData = ranked.Take(limit > 0 ? limit : ranked.Count).Select(p => Entry(ranked, id, p.Key))
                });
            case "GetTopPlayer":
                return Reply(Top(id));
            case "GetListTopPlayer":
                var ids = JsonSerializer.Deserialize<string[]>(id);
                return Reply(new { ListTopPlayer = ids.Select(Top).Where(entry => entry != null) });
        }
        if (me == null)
            return new { code = "2001" };
        switch (form["api"])
        {
            case "SetScore":
                if (!boards.ContainsKey(id))
                    boards[id] = new Dictionary<string, long>();
                boards[id][me] = Math.Max(boards[id].GetValueOrDefault(me), long.Parse(form["score"]));
                return Reply(null);
            case "GetListFriend":
                var overall = Ranked(null);
                return Reply(new
                {
                    UserData = new[] { Entry(overall, null, me) },
                    ListFriend = users.Values.Where(u => u != me).Select(u => Entry(overall, null, u))
                });
            case "SyncData":
                data[me] = form["data"];
                return Reply(null);
            case "Logout":
                sessions.Remove(form["token"]);
                return Reply(null);
        }
        return new { code = "2000" };
    }

    static object Reply(object data)
    {
        return data == null ? (object)new { code = "1000" } : new { code = "1000", data };
    }

    /// <summary>
    /// A leaderboard's best scores, best first; without an id, each user's total over all boards.
    /// </summary>
    List<KeyValuePair<string, long>> Ranked(string id)
    {
        IEnumerable<KeyValuePair<string, long>> scores = id != null
            ? boards.GetValueOrDefault(id) ?? new Dictionary<string, long>()
            : users.Values.Select(u => new KeyValuePair<string, long>(u, boards.Values.Sum(b => b.GetValueOrDefault(u))));
        return scores.OrderByDescending(p => p.Value).ToList();
    }

    /// <summary>
    /// The best entry of a leaderboard, or null while it has none.
    /// </summary>
    object Top(string id)
    {
        var ranked = Ranked(id);
        return ranked.Count == 0 ? null : Entry(ranked, id, ranked[0].Key);
    }

    /// <summary>
    /// The user's rank and score; rank "0" and score "0" for one who has none.
    /// </summary>
    static object Entry(List<KeyValuePair<string, long>> ranked, string id, string user)
    {
        int index = ranked.FindIndex(p => p.Key == user);
        return new
        {
            leaderboard_id = id ?? string.Empty,
            user_rank = (index + 1).ToString(),
            user_score = index < 0 ? "0" : ranked[index].Value.ToString()
        };
    }
}
