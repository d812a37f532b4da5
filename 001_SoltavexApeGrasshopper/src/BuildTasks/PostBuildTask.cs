using System;
using System.IO;
using System.Linq;

using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace Soltavex.Ape.Grasshopper.BuildTasks
{
    /// <summary>
    /// Copies files from one location to another.
    /// </summary>
    public class PostBuildTask : Task
    {
        #region [  PROPERTIES  ]

        [Required()]
        public string BuildConfig
        {
            get;
            set;
        }

        [Required()]
        public string BuildFilePath
        {
            get;
            set;
        }

        [Required()]
        public string ReplacementFilePath
        {
            get;
            set;
        }

        #endregion

        #region [  METHODS  ]

        /// <summary>
        /// Debug builds are moved to the replacement path so Grasshopper does not load two copies
        /// of the library.
        /// </summary>
        public override bool Execute()
        {
            //If debug, copy gha file to yak folder and delete

            if (BuildConfig == "Debug")
            {
                try
                {
                    // The copy overwrites the target. The source is deleted only if the copy
                    // succeeds.
                    File.Copy(BuildFilePath, ReplacementFilePath, true);

                    //delete gha - preventing GH from detecting a duplicate library
                    File.Delete(BuildFilePath);
                }
                catch (Exception ex)
                {
                    // A failure is only logged as an error, and Execute still returns true.
                    Log.LogError(ex.Message, new object[] { });
                }
            }

            return true;
        }

        #endregion
    }
}
