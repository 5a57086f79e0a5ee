using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The Twitch chat vote on the chance cards, with the chat server on this machine: the manager
/// as its prefab holds it, pointed at the server, and the vote as ChanceCardTask starts it.
/// </summary>
public class TwitchManagerTests
{
    private static void RunUntil(Func<bool> a_done)
    {
        // A wall-clock limit makes a lost connection or missed message fail the test instead of
        // hanging it.
        DateTime end = DateTime.UtcNow.AddSeconds(5);
        while (!a_done())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            EngineLoop.RunFrame();
            // The short sleep lets socket data arrive between frames.
            Thread.Sleep(1);
        }
    }

    [Fact]
    public void AViewersMessageInTheChannelsChatCountsAsAVoteForThatCardTheLastOneOnly()
    {
        TestEngine.Fresh();
        // Port 0 lets the system choose a free port, which is read back below for the manager.
        TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        try
        {
            TwitchManager twitch = SceneLoader.Add<TwitchManager>(SceneLoader.Root("TwitchManager"));
            SceneLoader.Set(twitch, "m_channel", "Streamer");
            SceneLoader.Set(twitch, "m_chatHost", "127.0.0.1");
            SceneLoader.Set(twitch, "m_chatPort", ((IPEndPoint)server.LocalEndpoint).Port);
            SceneLoader.Load();
            EngineLoop.RunFrame();

            // This blocks until the manager connects, which it has done by the frame run above.
            using (TcpClient client = server.AcceptTcpClient())
            using (StreamReader reader = new StreamReader(client.GetStream()))
            using (StreamWriter writer = new StreamWriter(client.GetStream()) { NewLine = "\r\n", AutoFlush = true })
            {
                // The manager logs in anonymously and joins the channel in lower case.
                Assert.StartsWith("NICK justinfan", reader.ReadLine());
                Assert.Equal("JOIN #streamer", reader.ReadLine());
                RunUntil(() => twitch.IsConnected);

                List<Card> cards = new List<Card> { CardFixture.Prefab<ChanceCard>("left"), CardFixture.Prefab<ChanceCard>("right") };
                twitch.StartChanceVote(cards);
                TwitchManager.Vote vote = twitch.ChanceVote;

                // Alice votes for the first card and then the second, and only her last vote
                // counts. Bob's "hello" is no vote. The second card ends with alice and carol.
                writer.WriteLine(":alice!alice@alice.tmi.twitch.tv PRIVMSG #streamer :1");
                writer.WriteLine(":bob!bob@bob.tmi.twitch.tv PRIVMSG #streamer :hello");
                writer.WriteLine(":alice!alice@alice.tmi.twitch.tv PRIVMSG #streamer :2");
                writer.WriteLine(":carol!carol@carol.tmi.twitch.tv PRIVMSG #streamer :2");
                RunUntil(() => vote.Get(cards[1]).Count == 2);
                Assert.Equal(0, vote.Get(cards[0]).Count);
                Assert.Equal(2, vote.TotalCount);
            }
        }
        finally
        {
            // The listener is stopped even when an assertion fails.
            server.Stop();
        }
    }
}
