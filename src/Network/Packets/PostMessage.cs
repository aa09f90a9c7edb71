
/*
 * Sends POSTMESSAGE addressed by player id, thread id or both, followed by the URL-escaped text.
 * The two static helpers build the argument parts before the base constructor runs.
 */
namespace Network.Packets
{
    public class PostMessage : Packet
    {
        MessageThread m_MessageThread = null;

        public PostMessage(ulong? _PlayerID, ulong? _ThreadID, string _Text)
            : base(string.Format("POSTMESSAGE {0} {1}", CreateKey(_PlayerID, _ThreadID), CreateText(_Text)), true)
        {
        }

        /// <summary>
        /// Each id adds a part only if it has a value, and the parts are joined without a
        /// separator: player 5 alone gives "-p5", and player 5 with thread 7 gives "-p5-t7".
        /// </summary>
        static string CreateKey(ulong? _PlayerID, ulong? _ThreadID)
        {
            string result = string.Empty;

            if (_PlayerID.HasValue)
                result += (string.Format("-p{0}", _PlayerID.Value));

            if (_ThreadID.HasValue)
                result += (string.Format("-t{0}", _ThreadID.Value));

            return result;
        }

        /// <summary>
        /// Empty or null text adds nothing. Otherwise it returns "-s" plus the escaped text, e.g.
        /// "hello" becomes "-shello".
        /// </summary>
        static string CreateText(string _Text)
        {
            if (string.IsNullOrEmpty(_Text))
            return string.Empty;

            return string.Format("-s{0}", UnityEngine.WWW.EscapeURL(_Text));
        }
    }
}
