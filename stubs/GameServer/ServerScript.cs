// Plain stand-in for the game's server: the script that says what it answers and pushes.
//
// One rule a line; blank lines and lines starting with '#' are skipped:
//   on VERB <xml>            reply to each request VERB with <xml>
//   after VERB [SECONDS] <xml>  push <xml> after answering VERB (at once, or SECONDS later)
//   at SECONDS <xml>         push <xml> SECONDS after a client connects
// In every <xml>: {ID} is the request's -x id, {TIME} the server time in unix milliseconds, and
// {-k} the value of the request's -k argument (empty when absent).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace GameServer
{
    public class ServerScript
    {
        public class Push
        {
            public double Delay;
            public string Xml;
        }

        readonly Dictionary<string, string> m_Replies = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, List<Push>> m_After = new Dictionary<string, List<Push>>(StringComparer.OrdinalIgnoreCase);
        readonly List<Push> m_OnConnect = new List<Push>();

        public IList<Push> OnConnect { get { return m_OnConnect; } }

        public static ServerScript Load(string _File)
        {
            return Parse(File.ReadAllText(_File));
        }

        public static ServerScript Parse(string _Text)
        {
            ServerScript script = new ServerScript();
            int lineNo = 0;
            foreach (string raw in _Text.Split('\n'))
            {
                ++lineNo;
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;

                string[] head = line.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (head.Length < 3) throw new FormatException(string.Format("script line {0}: expected '<rule> <word> <xml>'", lineNo));
                switch (head[0].ToLowerInvariant())
                {
                    case "on":
                        script.m_Replies[head[1]] = head[2];
                        break;
                    case "at":
                        script.m_OnConnect.Add(new Push { Delay = ParseSeconds(head[1], lineNo), Xml = head[2] });
                        break;
                    case "after":
                        {
                            Push push = new Push { Xml = head[2] };
                            string[] rest = head[2].Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                            double delay;
                            if (rest.Length == 2 && !rest[0].StartsWith("<") && double.TryParse(rest[0], NumberStyles.Float, CultureInfo.InvariantCulture, out delay))
                            {
                                push.Delay = delay;
                                push.Xml = rest[1];
                            }
                            List<Push> list;
                            if (!script.m_After.TryGetValue(head[1], out list)) script.m_After[head[1]] = list = new List<Push>();
                            list.Add(push);
                            break;
                        }
                    default:
                        throw new FormatException(string.Format("script line {0}: unknown rule '{1}'", lineNo, head[0]));
                }
            }
            return script;
        }

        static double ParseSeconds(string _Value, int _LineNo)
        {
            double seconds;
            if (!double.TryParse(_Value, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                throw new FormatException(string.Format("script line {0}: '{1}' is not a number of seconds", _LineNo, _Value));
            return seconds;
        }

        /// <summary>
        /// The reply template for a verb, or null when the script gives none (the request is left
        /// unanswered).
        /// </summary>
        public string ReplyFor(string _Verb)
        {
            string xml;
            return m_Replies.TryGetValue(_Verb, out xml) ? xml : null;
        }

        public IList<Push> PushesAfter(string _Verb)
        {
            List<Push> list;
            return m_After.TryGetValue(_Verb, out list) ? list : (IList<Push>)new Push[0];
        }
    }
}
