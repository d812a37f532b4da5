/*
 * Pairs an install identifier with the time that install was last used.
 */
using System;

namespace Soltavex.Ape.CommonUtils
{
    public class UsageInfo
    {
        public string InstallId { get; set; }
        public DateTime LastUsed { get; set; }
    }
}
