// Stand-in for the game's rank server: the TCP protocol of src/ValterixRankClientManager.cs and
// src/ValterixRankResponse.cs, on a loopback port of this process. It keeps the registered players
// (nickname with password hash, Facebook id or cloud id), their points in the career leagues and in
// the random league, and the car each last told, and answers each request from them. A season
// lasts SeasonDays; the career leagues go by points, and a new season keeps each player in his
// league at its lowest points. The host and the tests point ValterixSettings.rankServer* at it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

public static class RankServer
{
    // The secret that both sides add to the handshake's challenge before hashing it.
    private const string HandshakeSecret = "HANDSHAKE_SECRET_PLACEHOLDER";
    public const int SeasonDays = 28;

    // The lowest career points of each league, Rookies first; the names are the ones the game reads.
    private static readonly int[] LeaguePoints = { 0, 100, 300, 700, 1500 };
    private static readonly string[] LeagueNames = { "Rookies", "Thugs", "Mercenaries", "Raiders", "Warriors" };
    private const int ListSize = 50;

    private class Player
    {
        public int Id;
        public string Nick;
        public string PassHash;
        public long FacebookId;
        public string CloudId;
        public int Car;
        public int[] Points = new int[2]; // by score type: Normal (career), Random
    }

    private static readonly object gate = new object();
    private static readonly List<Player> players = new List<Player>();
    private static TcpListener listener;
    private static int seasonId;
    private static DateTime seasonEnd;

    public static int Port { get; private set; }

    // Starts listening (again, after Stop) on the same loopback port.
    public static void Start()
    {
        lock (gate)
        {
            if (listener != null)
            {
                return;
            }
            if (Port == 0)
            {
                StandInServers.OnReset(Reset);
                NewSeason(1);
            }
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            TcpListener serving = listener;
            Thread thread = new Thread(() => Serve(serving));
            thread.IsBackground = true;
            thread.Start();
        }
    }

    // Stand-in only: the server goes down; connections are refused until Start.
    public static void Stop()
    {
        lock (gate)
        {
            if (listener != null)
            {
                listener.Stop();
                listener = null;
            }
        }
    }

    // Stand-in only: the season ends now and the next one begins.
    public static void EndSeason()
    {
        lock (gate)
        {
            foreach (Player p in players)
            {
                p.Points[0] = LeaguePoints[League(p.Points[0])];
                p.Points[1] = 0;
            }
            NewSeason(seasonId + 1);
        }
    }

    // Stand-in only: the car a player last told, or -1.
    public static int CarOf(int id)
    {
        lock (gate)
        {
            Player p = players.Find(x => x.Id == id);
            return p == null ? -1 : p.Car;
        }
    }

    // Stand-in only: the password hash a nickname is registered with, or null.
    public static string PassHashOf(string nick)
    {
        lock (gate)
        {
            Player p = FindNick(nick);
            return p == null ? null : p.PassHash;
        }
    }

    private static void Reset()
    {
        lock (gate)
        {
            players.Clear();
            NewSeason(1);
        }
        Start();
    }

    private static void NewSeason(int id)
    {
        seasonId = id;
        seasonEnd = DateTime.UtcNow.AddDays(SeasonDays);
    }

    private static void Serve(TcpListener serving)
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = serving.AcceptTcpClient();
            }
            catch (Exception)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(_ => Talk(client));
        }
    }

    private static void Talk(TcpClient client)
    {
        try
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                stream.ReadTimeout = 10000;
                if (!Handshake(stream))
                {
                    return;
                }
                MemoryStream answer = new MemoryStream();
                lock (gate)
                {
                    Answer(Read(stream), stream, answer);
                }
                stream.Write(answer.ToArray(), 0, (int)answer.Length);
            }
        }
        catch (Exception)
        {
            // The client closed the connection: the availability test connects and closes at once.
        }
    }

    private static bool Handshake(NetworkStream stream)
    {
        if (Read(stream) != 1)
        {
            return false;
        }
        string challenge = Guid.NewGuid().ToString("N").Substring(0, 8);
        stream.Write(Encoding.ASCII.GetBytes(challenge), 0, 8);
        byte[] reply = new byte[32];
        for (int i = 0; i < 32; i++)
        {
            reply[i] = Read(stream);
        }
        bool accepted = Encoding.ASCII.GetString(reply) == Md5Hex(challenge + HandshakeSecret);
        stream.WriteByte((byte)(accepted ? 1 : 0));
        return accepted;
    }

    // The requests are read from the stream; the answer is written to answer.
    private static void Answer(byte request, NetworkStream s, MemoryStream answer)
    {
        switch (request)
        {
            case 0: // GetMyIDFace
            {
                long pid = ReadLong(s);
                Player p = players.Find(x => x.FacebookId == pid);
                WriteInt(answer, p == null ? -1 : p.Id);
                WriteString(answer, p == null ? "" : p.Nick);
                break;
            }
            case 1: // SetMyIDFace
            {
                long pid = ReadLong(s);
                string nick = ReadString(s);
                int car = Read(s);
                Player p = players.Find(x => x.FacebookId == pid);
                int id = p != null ? p.Id : nick.Length < 2 || nick.Length > 11 ? -1 : FindNick(nick) != null ? -2 : Add(nick, car).Id;
                if (p == null && id > 0)
                {
                    FindNick(nick).FacebookId = pid;
                }
                WriteInt(answer, id);
                break;
            }
            case 2: // GetMyIDUserPass
            {
                string nick = ReadString(s);
                string hash = ReadString(s);
                Player p = FindNick(nick);
                WriteInt(answer, p != null && p.PassHash == hash ? p.Id : -5);
                break;
            }
            case 3: // SetMyIDUserPass
            {
                string nick = ReadString(s);
                string hash = ReadString(s);
                int car = Read(s);
                int id = !IsAlphaNumeric(nick) ? -2 : FindNick(nick) != null ? -3 : Add(nick, car).Id;
                if (id > 0)
                {
                    FindNick(nick).PassHash = hash;
                }
                WriteInt(answer, id);
                break;
            }
            case 4: // GetRankList
            {
                int id = ReadInt(s);
                int delta = ReadInt(s);
                int type = Read(s);
                RankList(answer, players.Find(x => x.Id == id), delta, type);
                break;
            }
            case 5: // UpdateBoughtCar: the career list follows
            {
                int id = ReadInt(s);
                int car = Read(s);
                Player p = players.Find(x => x.Id == id);
                if (p != null)
                {
                    p.Car = car;
                }
                RankList(answer, p, 0, 0);
                break;
            }
            case 6: // GetMyIDCloud
            {
                string cloud = ReadString(s);
                Player p = players.Find(x => x.CloudId == cloud);
                WriteInt(answer, p == null ? -1 : p.Id);
                WriteString(answer, p == null ? "" : p.Nick);
                break;
            }
            case 7: // SetMyIDCloud
            {
                string cloud = ReadString(s);
                string nick = ReadString(s);
                int car = Read(s);
                Player p = players.Find(x => x.CloudId == cloud);
                int id = p != null ? p.Id : nick.Length < 2 ? -1 : FindNick(nick) != null ? -2 : Add(nick, car).Id;
                if (p == null && id > 0)
                {
                    FindNick(nick).CloudId = cloud;
                }
                WriteInt(answer, id);
                break;
            }
        }
    }

    // The season, the player's league and his place in it, and the league's best players with him.
    // Random races all count in one league, the top one.
    private static void RankList(MemoryStream answer, Player me, int delta, int type)
    {
        if (me == null || type > 1)
        {
            WriteInt(answer, -1);
            WriteString(answer, "");
            WriteInt(answer, -1);
            WriteInt(answer, -1);
            WriteInt(answer, 0);
            answer.WriteByte(0);
            return;
        }
        me.Points[type] = Math.Max(0, me.Points[type] + delta);
        int league = type == 0 ? League(me.Points[0]) : LeaguePoints.Length - 1;
        List<Player> table = players.FindAll(x => type == 1 || League(x.Points[0]) == league);
        table.Sort((a, b) => a.Points[type] != b.Points[type] ? b.Points[type] - a.Points[type] : a.Id - b.Id);
        int mine = table.IndexOf(me);

        WriteInt(answer, seasonId);
        WriteString(answer, LeagueNames[league]);
        WriteInt(answer, type == 0 && league < LeaguePoints.Length - 1 ? LeaguePoints[league + 1] - me.Points[0] : 0);
        WriteInt(answer, Math.Max(0, (int)Math.Ceiling((seasonEnd - DateTime.UtcNow).TotalDays)));
        WriteInt(answer, table.Count);
        List<int> shown = new List<int>();
        for (int i = 0; i < table.Count && i < ListSize; i++)
        {
            shown.Add(i);
        }
        if (mine >= ListSize)
        {
            shown.Add(mine);
        }
        answer.WriteByte((byte)shown.Count);
        foreach (int i in shown)
        {
            WriteInt(answer, table[i].Id);
            WriteInt(answer, i + 1);
            WriteString(answer, table[i].Nick);
            WriteInt(answer, table[i].Points[type]);
        }
    }

    private static int League(int points)
    {
        int league = 0;
        while (league + 1 < LeaguePoints.Length && points >= LeaguePoints[league + 1])
        {
            league++;
        }
        return league;
    }

    private static Player Add(string nick, int car)
    {
        Player p = new Player();
        p.Id = players.Count + 1;
        p.Nick = nick;
        p.Car = car;
        players.Add(p);
        return p;
    }

    private static Player FindNick(string nick)
    {
        return players.Find(x => string.Equals(x.Nick, nick, StringComparison.OrdinalIgnoreCase));
    }

    private static bool IsAlphaNumeric(string nick)
    {
        foreach (char c in nick)
        {
            if (!(c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z' || c >= '0' && c <= '9'))
            {
                return false;
            }
        }
        return nick.Length > 0;
    }

    private static string Md5Hex(string data)
    {
        StringBuilder hex = new StringBuilder();
        foreach (byte b in MD5.HashData(Encoding.UTF8.GetBytes(data)))
        {
            hex.Append(b.ToString("x2"));
        }
        return hex.ToString();
    }

    // The client's encoding: numbers big-endian, strings a length byte and one byte a character.
    private static byte Read(Stream s)
    {
        int b = s.ReadByte();
        if (b < 0)
        {
            throw new EndOfStreamException();
        }
        return (byte)b;
    }

    private static int ReadInt(Stream s)
    {
        return (Read(s) << 24) | (Read(s) << 16) | (Read(s) << 8) | Read(s);
    }

    private static long ReadLong(Stream s)
    {
        return ((long)(uint)ReadInt(s) << 32) | (uint)ReadInt(s);
    }

    private static string ReadString(Stream s)
    {
        int size = Read(s);
        StringBuilder text = new StringBuilder();
        for (int i = 0; i < size; i++)
        {
            text.Append((char)Read(s));
        }
        return text.ToString();
    }

    private static void WriteInt(Stream s, int value)
    {
        s.WriteByte((byte)(value >> 24));
        s.WriteByte((byte)(value >> 16));
        s.WriteByte((byte)(value >> 8));
        s.WriteByte((byte)value);
    }

    private static void WriteString(Stream s, string text)
    {
        s.WriteByte((byte)text.Length);
        foreach (char c in text)
        {
            s.WriteByte((byte)c);
        }
    }
}
