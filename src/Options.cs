using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CydaVia
{
    /// <summary>
    /// The command line. What the tray does not know itself goes to the engine, in order.
    /// </summary>
    sealed class Options
    {
        public bool SelfTest, Quiet, NoFocus;
        public string Keys = "";
        public string Out, Engine, Pictures;
        public readonly List<string> EngineArgs = new List<string>();
        public readonly List<string> Pass = new List<string>();

        public static Options Parse(string[] args)
        {
            var o = new Options();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--quiet-start": o.Quiet = true; break;
                    case "--no-focus": o.NoFocus = true; break;
                    case "--self-test": o.SelfTest = true; break;
                    case "--keys": o.Keys = Value(args, ref i); break;
                    case "--out": o.Out = Value(args, ref i); break;
                    case "--engine": o.Engine = Value(args, ref i); break;
                    case "--engine-arg": o.EngineArgs.Add(Value(args, ref i)); break;
                    case "--pictures": o.Pictures = Value(args, ref i); break;
                    default: o.Pass.Add(args[i]); break;
                }
            }
            return o;
        }

        // An option's value is the next argument; one missing at the end counts as empty.
        static string Value(string[] args, ref int i)
        {
            return i + 1 < args.Length ? args[++i] : "";
        }

        public string HomeDir()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CydaVia");
        }

        // Named objects take no backslashes, so the home folder is named by its sum: copies with
        // different homes never meet.
        public string Instance()
        {
            using (var sha = SHA256.Create())
            {
                byte[] sum = sha.ComputeHash(Encoding.UTF8.GetBytes(HomeDir().ToLowerInvariant()));
                return "CydaVia-" + BitConverter.ToString(sum, 0, 8).Replace("-", "");
            }
        }
    }
}
