// Stand-in for Grasshopper.CentralSettings (McNeel's Grasshopper.dll): the editor settings the project reads,
// kept in memory (canvas full names, the author details of the preferences).
using System;

namespace Grasshopper
{
    public static partial class CentralSettings
    {
        private static bool canvasFullNames = true;

        public static event Action CanvasFullNamesChanged;

        public static bool CanvasFullNames
        {
            get => canvasFullNames;
            set
            {
                if (canvasFullNames == value)
                    return;
                canvasFullNames = value;
                CanvasFullNamesChanged?.Invoke();
            }
        }

        public static string AuthorName { get; set; } = string.Empty;
        public static string AuthorCompany { get; set; } = string.Empty;
        public static string AuthorCopyright { get; set; } = string.Empty;
        public static string AuthorAddress { get; set; } = string.Empty;
        public static string AuthorWebsite { get; set; } = string.Empty;
        public static string AuthorEMail { get; set; } = string.Empty;
        public static string AuthorPhone { get; set; } = string.Empty;
    }
}
