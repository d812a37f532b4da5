// Stand-in for the time a modeless window (a form shown with Show, or a Rhino panel) stays up beside the command line,
// and for the command line beside a window.
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;

namespace EtoText
{
    public static partial class TextUi
    {
        /// <summary>
        /// Run once a form shown with Show is up, before its first line is read, and after each line it takes. The host
        /// gives it its idle: in Rhino idle passes before such a window is clicked and between a user's actions in it.
        /// </summary>
        public static Action ModelessIdle { get; set; }

        /// <summary>
        /// The command line beside a modeless window: a line the window does not take is given to it, and runs there
        /// when it names a command (true).
        /// </summary>
        public static Func<string, bool> CommandLine { get; set; }

        static readonly List<Window> s_shown = new List<Window>();

        /// <summary>
        /// A line typed for the window last shown, while the command line waits beside it (the window's code asks on
        /// the command line, as a semi-modal dialog does): applied as the window's own lines are, and the window
        /// printed again. False when no window is shown.
        /// </summary>
        public static bool TypeInShownWindow(string line)
        {
            var window = s_shown.LastOrDefault(Shown);
            if (window == null)
                return false;
            Guard(() => Apply(window, line.Trim()));
            if (Shown(window) && line.Trim() != "?")
                Print(window);
            return true;
        }
    }
}
