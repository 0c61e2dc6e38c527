/*
 * Fixed English texts the tray shows by itself, apart from what the engine says: log lines,
 * balloon tips, and the message thrown when no engine path is given and none can be unpacked.
 */
namespace CydaVia
{
    // What the tray says on its own.
    static class Words
    {
        public const string Title = "CopperCourier";
        public const string Running = "CopperCourier is already running. Look for its coin by the clock.";
        public const string Incomplete = "This copy of the program is incomplete. Download it again from downloads.example.";
        public const string StartsWith = "It will start with Windows from now on. Untick \"Start with Windows\" below if you'd rather start it yourself.";
        public const string Hidden = "Still running. Its coin is here by the clock: right-click it to quit.";
        /// <summary>
        /// A balloon only when the engine stops while the window is hidden; Stopped always goes to
        /// the log then.
        /// </summary>
        public const string StoppedShort = "CopperCourier has stopped. Click the coin to see why.";
        public const string Stopped = "CopperCourier has stopped. Choose \"Start again\" from the coin's menu when you are ready.";
    }
}
