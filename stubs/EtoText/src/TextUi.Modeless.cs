// Stand-in for the time a modeless window (a form shown with Show) stays up beside the command line before it is used.
using System;

namespace EtoText
{
    public static partial class TextUi
    {
        /// <summary>
        /// Run once a form shown with Show is up, before its first line is read, and after each line it takes. The host
        /// gives it its idle: in Rhino the command that shows a modeless window returns and idle passes before the
        /// window is clicked, and again between a user's actions in it.
        /// </summary>
        public static Action ModelessShown { get; set; }
    }
}
