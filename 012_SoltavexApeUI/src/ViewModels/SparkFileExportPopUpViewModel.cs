/*
 * View model for an export pop-up whose Message text is rebuilt from the other properties each
 * time it is read.
 */
using System;

namespace Soltavex.Ape.UI.ViewModels
{
    public class SparkFileExportPopUpViewModel : ViewModelBase
    {
        public string FilePath { get; set; }
        public DateTime ExportedAt { get; set; }
        public string Title { get; set; }
        public bool FileExists { get; set; }
        public string ExportLog { get; set; }

        public string Message { get => GetMessage(); }

        public SparkFileExportPopUpViewModel() { }

        /// <summary>
        /// When FileExists is true, returns an overwrite prompt that names FilePath; otherwise
        /// returns ExportedAt in brackets, formatted with the current culture, followed by the
        /// export log.
        /// </summary>
        private string GetMessage()
        {
            string msg = "";
            if (FileExists)
            {
                msg = "There already exists a file named\n " + FilePath + "\n Do you want to overwrite it?";
            }
            else
            {
                msg = $"[{ExportedAt}]\n{ExportLog}";
            }
            return msg;
        }
    }
}
