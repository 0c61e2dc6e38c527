// A stand-in for the engine, which is another program of the maker's and not part of this
// repository. It speaks the tray's protocol and asks its two questions; it signs in nowhere.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;

namespace CydaVia.Stubs
{
    static class Engine
    {
        static readonly JavaScriptSerializer json = new JavaScriptSerializer();
        static readonly string[] Kinds = { "Normal", "PvP", "Roleplay", "Roleplay PvP" };
        static readonly StreamWriter output = new StreamWriter(Console.OpenStandardOutput(), new UTF8Encoding(false));

        static int Main(string[] args)
        {
            if (args.Length < 2 || args[0] != "start" || args[1] != "--tray")
            {
                Console.Error.WriteLine("usage: engine start --tray [options]");
                return 2;
            }
            output.AutoFlush = true;
            string given = string.Join(" ", args, 2, args.Length - 2);
            output.WriteLine("Engine stand-in" + (given.Length > 0 ? " (options: " + given + ")" : ""));
            Send("choose", new Dictionary<string, object> { { "id", 1 }, { "q", "What kind of realm do you play on?" }, { "options", Kinds } });

            var input = new StreamReader(Console.OpenStandardInput(), new UTF8Encoding(false));
            string line;
            while ((line = input.ReadLine()) != null)
            {
                Dictionary<string, object> msg = null;
                try { msg = json.DeserializeObject(line) as Dictionary<string, object>; }
                catch (Exception) { }
                object key = null, answer = null;
                if (msg != null) { msg.TryGetValue("key", out key); msg.TryGetValue("answer", out answer); }
                if ("c".Equals(key)) Send("say", "Connecting to an account is not part of the engine stand-in.");
                else if ("q".Equals(key))
                {
                    Send("say", "The engine stand-in stops.");
                    return 0;
                }
                else if (answer is Dictionary<string, object>) Answered((Dictionary<string, object>)answer);
                else Console.Error.WriteLine("The engine stand-in cannot read: " + line);
            }
            return 0;
        }

        static void Answered(Dictionary<string, object> answer)
        {
            object id, value;
            answer.TryGetValue("id", out id);
            answer.TryGetValue("value", out value);
            if (Equals(id, 1))
            {
                int n = value is int ? (int)value : 0;
                Send("say", n >= 1 && n <= Kinds.Length ? "Realms: " + Kinds[n - 1] + "." : "No kind of realm was chosen.");
                Send("folder", new Dictionary<string, object> { { "id", 2 }, { "q", "Where is World of Warcraft?" } });
            }
            else if (Equals(id, 2))
            {
                string path = value as string;
                if (string.IsNullOrEmpty(path)) Send("say", "No folder was chosen.");
                else if (Directory.Exists(path)) Send("say", "World of Warcraft: " + path);
                else Send("say", path + " is not a folder.");
            }
        }

        static void Send(string kind, object what)
        {
            output.WriteLine(json.Serialize(new Dictionary<string, object> { { kind, what } }));
        }
    }
}
