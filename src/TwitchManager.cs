using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

/// <summary>
/// Lets the viewers of the player's Twitch stream vote on the chance cards. With a channel set it
/// reads that channel's chat (anonymously, read only); while a vote runs, a viewer's message "1",
/// "2", ... votes for that card, and a viewer's last vote is the one that counts.
/// </summary>
public class TwitchManager : MonoBehaviour, IGlobalSingleton
{
    /// <summary>
    /// One option of a vote: a card and the viewers' votes for it.
    /// </summary>
    public class VoteOption
    {
        private readonly Card m_card;
        private int m_count;

        public VoteOption(Card a_card)
        {
            m_card = a_card;
        }

        public Card Card
        {
            get { return m_card; }
        }

        public int Count
        {
            get { return m_count; }
            set { m_count = value; }
        }
    }

    /// <summary>
    /// A vote between cards, numbered from 1 in order.
    /// </summary>
    public class Vote
    {
        private readonly List<VoteOption> m_options = new List<VoteOption>();
        private readonly Dictionary<string, VoteOption> m_votesByViewer = new Dictionary<string, VoteOption>();

        /// <summary>
        /// Raised when a viewer votes or changes their vote.
        /// </summary>
        public event Action<Vote> OnVotesChanged;

        public Vote(IEnumerable<Card> a_cards)
        {
            foreach (Card card in a_cards)
            {
                m_options.Add(new VoteOption(card));
            }
        }

        public int TotalCount
        {
            get { return m_votesByViewer.Count; }
        }

        /// <summary>
        /// The option of a_card, or null when the card is not one.
        /// </summary>
        public VoteOption Get(Card a_card)
        {
            return m_options.Find(a_option => a_option.Card == a_card);
        }

        /// <summary>
        /// a_viewer votes for option a_number (from 1); a number that names no option is ignored.
        /// </summary>
        public void Cast(string a_viewer, int a_number)
        {
            if (a_number < 1 || a_number > m_options.Count)
            {
                return;
            }

            VoteOption previous;
            if (m_votesByViewer.TryGetValue(a_viewer, out previous))
            {
                previous.Count--;
            }

            VoteOption option = m_options[a_number - 1];
            option.Count++;
            m_votesByViewer[a_viewer] = option;

            if (OnVotesChanged != null)
            {
                OnVotesChanged(this);
            }
        }
    }

    /// <summary>
    /// The stream's channel; empty for none, and then the game reads no chat.
    /// </summary>
    [SerializeField]
    private string m_channel;

    /// <summary>
    /// The chat server that the channel's chat is read from.
    /// </summary>
    [SerializeField]
    private string m_chatHost = "irc.chat.twitch.tv";

    [SerializeField]
    private int m_chatPort = 6667;

    [SerializeField]
    private bool m_canVoteOnChance = true;

    /// <summary>
    /// The look of the chance cards while the viewers can vote on them.
    /// </summary>
    [SerializeField]
    private CardAppearance m_chanceCardAppearance;

    private static TwitchManager m_instance;

    private readonly ConcurrentQueue<KeyValuePair<string, string>> m_messages = new ConcurrentQueue<KeyValuePair<string, string>>();
    private Thread m_reader;
    private volatile bool m_isConnected;
    private volatile bool m_stopping;
    private Vote m_chanceVote;

    public event Action<Vote> OnChanceVoteStarted;
    public event Action<Vote> OnChanceVoteStopped;

    public static TwitchManager Instance
    {
        get { return m_instance; }
    }

    public bool HasInstance
    {
        get { return m_instance != null; }
    }

    /// <summary>
    /// True while the channel's chat is being read.
    /// </summary>
    public bool IsConnected
    {
        get { return m_isConnected; }
    }

    public bool CanVoteOnChance
    {
        get { return m_canVoteOnChance; }
    }

    public CardAppearance ChanceCardAppearance
    {
        get { return m_chanceCardAppearance; }
    }

    /// <summary>
    /// The chance vote running now, or null.
    /// </summary>
    public Vote ChanceVote
    {
        get { return m_chanceVote; }
    }

    private void Awake()
    {
        m_instance = this;
    }

    private void Start()
    {
        if (!string.IsNullOrEmpty(m_channel))
        {
            m_reader = new Thread(ReadChat) { IsBackground = true };
            m_reader.Start(m_channel.ToLowerInvariant());
        }
    }

    private void OnDestroy()
    {
        m_stopping = true;
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    private void Update()
    {
        KeyValuePair<string, string> message;
        while (m_messages.TryDequeue(out message))
        {
            int number;
            if (m_chanceVote != null && int.TryParse(message.Value.Trim(), out number))
            {
                m_chanceVote.Cast(message.Key, number);
            }
        }
    }

    /// <summary>
    /// Starts a vote between a_cards, numbered from 1 in their order.
    /// </summary>
    public void StartChanceVote(List<Card> a_cards)
    {
        m_chanceVote = new Vote(a_cards);
        if (OnChanceVoteStarted != null)
        {
            OnChanceVoteStarted(m_chanceVote);
        }
    }

    /// <summary>
    /// Ends the chance vote, if one runs.
    /// </summary>
    public void StopChanceVote()
    {
        if (m_chanceVote == null)
        {
            return;
        }

        Vote vote = m_chanceVote;
        m_chanceVote = null;
        if (OnChanceVoteStopped != null)
        {
            OnChanceVoteStopped(vote);
        }
    }

    /// <summary>
    /// Runs on its own thread: joins the channel's chat as an anonymous reader and queues each
    /// viewer's message for Update.
    /// </summary>
    private void ReadChat(object a_channel)
    {
        string channel = (string)a_channel;
        try
        {
            using (TcpClient client = new TcpClient(m_chatHost, m_chatPort))
            using (NetworkStream stream = client.GetStream())
            using (StreamReader reader = new StreamReader(stream))
            using (StreamWriter writer = new StreamWriter(stream))
            {
                writer.NewLine = "\r\n";
                writer.WriteLine("NICK justinfan" + new System.Random().Next(10000, 99999));
                writer.WriteLine("JOIN #" + channel);
                writer.Flush();
                m_isConnected = true;

                string line;
                while (!m_stopping && (line = reader.ReadLine()) != null)
                {
                    if (line.StartsWith("PING", StringComparison.Ordinal))
                    {
                        writer.WriteLine("PONG" + line.Substring(4));
                        writer.Flush();
                        continue;
                    }

                    // ":viewer!viewer@viewer.tmi.twitch.tv PRIVMSG #channel :text"
                    int commandStart = line.IndexOf(" PRIVMSG ", StringComparison.Ordinal);
                    int textStart = line.IndexOf(" :", commandStart + 1, StringComparison.Ordinal);
                    int nameEnd = line.IndexOf('!');
                    if (line.StartsWith(":", StringComparison.Ordinal) && commandStart > 0 && textStart > 0 && nameEnd > 1)
                    {
                        m_messages.Enqueue(new KeyValuePair<string, string>(line.Substring(1, nameEnd - 1), line.Substring(textStart + 2)));
                    }
                }
            }
        }
        catch (Exception exception)
        {
            Debug.LogWarning("Twitch chat of " + channel + " closed: " + exception.Message);
        }
        m_isConnected = false;
    }
}
