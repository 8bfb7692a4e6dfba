using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;
using XSocketClient;
using static GameRun;

/// <summary>
/// The game server stand-in on the game's address (Config/Server) for the tests of this class.
/// </summary>
public sealed class ServerFixture : IDisposable
{
    private readonly Process server;

    public ServerFixture()
    {
        string dll = typeof(GameServer.Program).Assembly.Location;
        server = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" 29000")
        {
            RedirectStandardOutput = true,
        });
        // Ready once it listens; later lines are read off so that its output never blocks it.
        using (ManualResetEventSlim listening = new ManualResetEventSlim())
        {
            server.OutputDataReceived += (sender, e) => listening.Set();
            server.BeginOutputReadLine();
            listening.Wait(30000);
        }
    }

    public void Dispose()
    {
        server.Kill();
        server.WaitForExit();
        server.Dispose();
    }
}

public class ServerTests : IClassFixture<ServerFixture>
{
    // From the title through the opening story to Main over the small map.
    static readonly string[] ToMain = { "wait 5", "tap startGame", "wait 30" };

    // Level 1 the first time: the guide has a rune bought with coins, then the start asks for the sign-in.
    static readonly string[] FirstFight = Concat(ToMain, new[] { "tap Level1/levelPrefab(Clone)/button", "wait 1",
        "tap itemPrefab(Clone)", "tap BuyRune/coin", "tap startFight", "wait 2" });

    static string DeviceAccount(GameRun game)
    {
        return File.ReadAllText(Path.Combine(game.Folder, "DeviceId.txt")).Trim().Substring(0, 5);
    }

    // The game logs in at start and sends its scores: the fight score a skill upgrade raises, and a
    // won level's level and stars. The ranking shows each tab's ranks from the server, the panel's
    // account among them, and goes back to Main.
    [Fact]
    public void ScoresReachTheServerAndTheRankingShowsEachTabsRanksThenGoesBackToMain()
    {
        new GameRun { Arguments = "NetTest" }.Play("tap Connect", "tap Reg", "wait 2", "tap Login", "wait 2", "tap Score", "wait 2");
        GameRun game = new GameRun();
        string shown = game.Play(Concat(BossTests.ToLevel1Boss, BossTests.Fight(120), new[] { "wait 2",
            "tap PassLevel/forward", "wait 1", "tap Main/skill", "tap upgrade0", "tap BuyTip/coin", "wait 2",
            "tap Main/ranking", "wait 2", "show", "tap byLevel", "wait 2", "show", "tap byStar", "wait 2", "show",
            "tap closeUI", "show" }));
        string saved = game.Saved;
        Assert.Contains("i\tCurrentProgressMap2\t0", saved);
        string account = DeviceAccount(game);
        string[] tabs = shown.Split("[UIRanking]");
        Assert.Equal(4, tabs.Length);
        Assert.Contains("itemOwn2 \"100\"", tabs[1]);
        Assert.Contains("playerName \"" + account + "\", playerValue \"100\"", tabs[1]);
        Assert.Contains("byLevel [But_yeqian_active]", tabs[2]);
        Assert.Contains("playerName \"" + account + "\", playerValue \"1\"", tabs[2]);
        Assert.Contains("itemOwn2 \"1\"", tabs[2]);
        // The star tab shows the stars saved for the level, and the panel's account on top.
        int stars = Regex.Matches(Regex.Match(saved, "StarC\t(.*)").Groups[1].Value, "True").Count;
        Assert.True(stars > 0, saved);
        Assert.Contains("byStar [But_yeqian_active]", tabs[3]);
        Assert.Contains("itemOwn1 \"" + account + "\"", tabs[3]);
        Assert.Contains("playerName \"" + account + "\", playerValue \"" + stars + "\"", tabs[3]);
        Assert.Contains("itemOwn2 \"" + stars + "\"", tabs[3]);
        Assert.Contains("0: playerRank \"1\", playerName \"hhhhh\", playerValue \"11123\"", tabs[3]);
        string back = shown.Substring(shown.LastIndexOf("[UIGuide]"));
        Assert.True(back.Contains("[Main]") && back.Contains("[SmallMap]") && !back.Contains("[UIRanking]"), shown);
        Assert.DoesNotContain("Exception", game.Errors);
    }

    [Fact]
    public void DailyAwardGrantsTodaysGiftOnceAndTheServerRefusesASecondClaim()
    {
        GameRun game = new GameRun();
        string shown = game.Play(Concat(FirstFight, new[] { "show", "tap awardReceive0", "show", "wait 2", "show" }));
        Assert.Contains("awardReceive0 (enabled)", shown);
        Assert.Contains("awardReceive1 (disabled)", shown);
        Assert.Contains("awardNum0 \"5555\"", shown);
        Assert.Contains("toTopText \"Coin5555\"", shown);
        Assert.Single(Regex.Matches(shown, @"\[DailyAward\]"));
        // 3800 coins after the rune, plus the gift.
        Assert.Contains("coinNum \"9355\"", shown);

        // The same device reinstalled: signed in today, so no award is offered.
        GameRun again = new GameRun();
        File.Copy(Path.Combine(game.Folder, "DeviceId.txt"), Path.Combine(again.Folder, "DeviceId.txt"));
        string second = again.Play(Concat(FirstFight, new[] { "show" }));
        Assert.Contains("[Plot]", second);
        Assert.DoesNotContain("[DailyAward]", second);
    }

    [Fact]
    public void NetTestPanelButtonsSendRequestsAndLogTheAnswers()
    {
        GameRun panel = new GameRun { Arguments = "NetTest" };
        string shown = panel.Play("tap Connect", "tap Reg", "wait 2", "tap Login", "wait 2", "tap Score", "wait 2",
            "tap Rank", "wait 2", "tap Getsignin", "wait 2", "tap signin", "wait 2", "tap signin", "wait 2",
            "tap share", "wait 2", "show", "tap Main", "wait 1", "show");
        Assert.Contains("(Connect) (Reg) (Login) (Score) (Rank) (Getsignin) (signin) (share) (Main)", shown);
        // The second sign-in of the day is refused with the same count.
        Assert.Contains("Login\\nGetSigninInfo0TrueSignin1Signin1CodeShare\\n\"", shown);
        Assert.Contains("Rank1AccounthhhhhScoreNum11123", panel.Errors);
        Assert.Contains("Err_MT_Signin_Today_Already", panel.Errors);
        // Main leaves the panel's scene.
        Assert.Single(Regex.Matches(shown, @"\[OnGUI\]"));
    }

    // The client's writes and reads agree: a true, a uint64 or a string that fills the rest of the
    // buffer, and a message header read back (player id, then room id; a register reply's dialog id).
    [Fact]
    public void MessagesReadBackWhatTheyWrite()
    {
        Assert.Equal(new byte[] { 1 }, BitConvert.ToBytes(true));
        CustomerArray<byte> buff = new CustomerArray<byte>();
        buff.Length = 8;
        int count = BitConvert.MemoryCopy(1234567890123UL, ref buff, 0);
        buff.Length = 8 + 2 + 5;
        count += BitConvert.MemoryCopy("hhhhh", ref buff, count);
        Assert.Equal(15, count);
        int offset = 0;
        Assert.Equal(1234567890123UL, BitConvert.GetUInt64(buff.Data, ref offset));
        Assert.Equal("hhhhh", BitConvert.GetString(buff.Data, ref offset));

        NetworkVOBase.PlayerID = 7;
        CustomerArray<byte> reply = new Register { RoomID = 3 }.Serialization();
        count = reply.Length;
        reply.Length += 256;
        count += BitConvert.MemoryCopy((short)0, ref reply, count);
        count += BitConvert.MemoryCopy(10000001UL, ref reply, count);
        NetworkVOBase.PlayerID = 0;
        Register register = NetworkVOBase.GetVO<Register>(reply.Data, 0);
        Assert.Equal(3, register.RoomID);
        Assert.Equal(7, NetworkVOBase.PlayerID);
        Assert.Equal(7, TCPWraper.DialogId);
        Assert.Equal(10000001UL, TCPWraper.Uid);
    }

    // A GetRank reply as a server sends it: outer header, inner header (player id 7, room 0), return
    // code, uid, type, entries of 48 bytes.
    static byte[] RankReply(short type, int entries)
    {
        List<byte> frame = new List<byte>();
        void Put(long value, int size)
        {
            for (int i = size - 1; i >= 0; i--)
            {
                frame.Add((byte)(value >> (8 * i)));
            }
        }
        Put(0, 4); Put(1, 2); Put(2, 4); Put(7, 4); Put(10000001, 8); Put(5, 1); Put(0, 1);
        Put(GlobalConstantNet.CodeGetRank, 2); Put(1, 2); Put(111, 4); Put(1, 1); Put(0, 1); Put(7, 4); Put(0, 4);
        Put(0, 2); Put(10000001, 8); Put(type, 2); Put(entries, 2);
        for (int i = 0; i < entries; i++)
        {
            string account = "player" + i.ToString("D26");
            Put(i + 1, 2); Put(10000001 + i, 8); Put(1000 - i, 4); Put(account.Length, 2);
            frame.AddRange(account.Select(c => (byte)c));
        }
        byte[] bytes = frame.ToArray();
        BinaryPrimitives.WriteInt32BigEndian(bytes, bytes.Length);
        return bytes;
    }

    // The client against a plain socket: an unreachable server is a failed connect; two requests go
    // out as two frames; two replies in one write (more than the 2048-byte receive buffer) both
    // arrive; it connects again after a disconnect; and a server closing the connection disconnects it.
    [Fact]
    public void ClientConnectsSendsReceivesAndSeesTheServerClose()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        TCPWraper tcp = new TCPWraper();
        List<bool> statuses = new List<bool>();
        List<Charts> charts = new List<Charts>();
        tcp.RegisterConnectStatus(status => { lock (statuses) { statuses.Add(status); } });
        bool LastStatus()
        {
            lock (statuses)
            {
                return statuses.Last();
            }
        }
        tcp.RegisterResponse((ret, code, vo) => charts.Add(vo as Charts));
        Assert.False(tcp.Connect("127.0.0.1", port));

        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        try
        {
            Assert.True(tcp.Connect("127.0.0.1", port));
            using (TcpClient server = listener.AcceptTcpClient())
            {
                NetworkStream stream = server.GetStream();
                stream.ReadTimeout = 5000;
                Assert.True(tcp.SendRequest(1, new Score { ScoreType = 1, Num = 5 }));
                Assert.True(tcp.SendRequest(1, new Score { ScoreType = 2, Num = 6 }));
                for (int i = 0; i < 2; i++)
                {
                    byte[] frame = new byte[24 + 18 + 8 + 2 + 4];
                    stream.ReadExactly(frame);
                    Assert.Equal(frame.Length, BinaryPrimitives.ReadInt32BigEndian(frame));
                    Assert.Equal(GlobalConstantNet.CodeUpdateScore, BinaryPrimitives.ReadInt16BigEndian(frame.AsSpan(24)));
                    Assert.Equal(5 + i, BinaryPrimitives.ReadInt32BigEndian(frame.AsSpan(frame.Length - 4)));
                }
                stream.Write(RankReply(1, 30).Concat(RankReply(2, 20)).ToArray());
                for (int i = 0; i < 100 && charts.Count < 2; i++)
                {
                    Thread.Sleep(50);
                    tcp.Update();
                }
                Assert.Equal(2, charts.Count);
                Assert.Equal(new short[] { 1, 2 }, charts.Select(c => c.ScoreType));
                Assert.Equal(new[] { 30, 20 }, charts.Select(c => c.Rank.Count));
                Assert.Equal("player" + 19.ToString("D26"), charts[1].Rank[19].Account);
                Assert.Equal(981, charts[1].Rank[19].ScoreNum);
            }

            Assert.True(tcp.Disconnect());
            Assert.True(tcp.Connect("127.0.0.1", port));
            Assert.True(tcp.Connected);
            using (TcpClient server = listener.AcceptTcpClient())
            {
                server.Close();
            }
            // Disconnect closes the socket before it reports the status.
            for (int i = 0; i < 100 && (tcp.Connected || LastStatus()); i++)
            {
                Thread.Sleep(50);
            }
            Assert.False(tcp.Connected);
            Assert.False(LastStatus());
        }
        finally
        {
            tcp.Disconnect();
            listener.Stop();
        }
    }
}
