/*
 * Holds a Grasshopper definition archive together with the file it came from and that file's write
 * time, so callers can check whether the file has changed since it was loaded. GetStatus compares
 * the file on disk with LastEdit, and UpdateArchive or ChangePath reload the archive and reset the
 * status to UpToDate. The archive is stored in its binary form when the object is serialized.
 * RefersToSameDefinition tells whether two instances point at the same file.
 */
using GH_IO.Serialization;
using Grasshopper.Kernel;
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Hopper
{
    [Serializable]
    public class GHSourceDefinition : ISerializable
    {
        public GH_Archive OriginalArchive { get; private set; }
        public string FilePath { get; private set; }
        public DateTime LastEdit { get; private set; }
        public ArchiveStatus ArchiveStatus { get; private set; }
        /// <summary>
        /// Recomputed from the archive on every read, so it follows the archive after any reload.
        /// </summary>
        public Guid DocumentID => GetDocumentID();

        public GHSourceDefinition(string filePath)
        {
            OriginalArchive = new GH_Archive();
            FilePath = filePath;
            OriginalArchive.ReadFromFile(filePath);
            LastEdit = File.GetLastWriteTime(filePath);
            GetStatus();
        }

        /// <summary>
        /// FilePath has not been set at this point, so LastEdit always becomes default(DateTime)
        /// and GetStatus then marks the archive Invalid.
        /// </summary>
        public GHSourceDefinition(GH_Archive gH_Archive)
        {
            OriginalArchive = gH_Archive;
            this.LastEdit = FilePath == null ? default(DateTime) : File.GetLastWriteTime(FilePath);
            this.GetStatus();
        }

        /// <summary>
        /// Each value is read only if its entry is present, so a missing entry leaves that property
        /// at its default. ArchiveStatus is restored as it was saved and is not checked against the
        /// disk again.
        /// </summary>
        private GHSourceDefinition(SerializationInfo info, StreamingContext context)
        {
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                SerializationEntry entry = enumerator.Current;
                switch (entry.Name)
                {
                    case "OriginalArchive":
                        byte[] bytes = (byte[])info.GetValue("OriginalArchive", typeof(byte[]));
                        OriginalArchive = new GH_Archive();
                        OriginalArchive.Deserialize_Binary(bytes);
                        break;
                    case "FilePath":
                        FilePath = info.GetString("FilePath");
                        break;
                    case "LastEdit":
                        LastEdit = info.GetDateTime("LastEdit");
                        break;
                    case "ArchiveStatus":
                        ArchiveStatus = (ArchiveStatus)info.GetValue("ArchiveStatus", typeof(ArchiveStatus));
                        break;
                }
            }
        }

        /// <summary>
        /// Walks the root chunk down through Definition and DocumentHeader to the DocumentID item.
        /// A missing chunk, a missing item or data that is not a Guid gives Guid.Empty.
        /// </summary>
        private Guid GetDocumentID() 
        {
            if (OriginalArchive is not null)
            {
                var node = OriginalArchive.GetRootNode.FindChunk("Definition");
                if (node is not null)
                {
                    var headerNode = node.FindChunk("DocumentHeader");
                    if (headerNode is not null)
                    {
                        var id = headerNode.FindItem("DocumentID");
                        if (id is not null)
                        {
                            if(id.InternalData is Guid docID)
                                return docID;
                        }
                    }
                }
            }


            return Guid.Empty;
        
        }

        /// <summary>
        /// The checks run in order and the first match wins: an empty path gives Invalid, then a
        /// missing file gives FileNotFound, then the write time is compared.
        /// </summary>
        public void GetStatus()
        {
            if (string.IsNullOrEmpty(FilePath))
            {
                ArchiveStatus = ArchiveStatus.Invalid;
                return;
            }

            if (!File.Exists(FilePath))
            {
                ArchiveStatus = ArchiveStatus.FileNotFound;
                return;
            }

            // Example: the file was loaded when its write time was 10:00 and it is saved again at
            // 10:05, so the newer time gives SourceFileNewer until UpdateArchive records 10:05.
            if (File.GetLastWriteTime(FilePath) > LastEdit)
            {
                ArchiveStatus = ArchiveStatus.SourceFileNewer;
                return;
            }
            ArchiveStatus = ArchiveStatus.UpToDate;
        }

        internal void UpdateArchive()
        {
            OriginalArchive = new GH_Archive();
            OriginalArchive.ReadFromFile(FilePath);
            LastEdit = File.GetLastWriteTime(FilePath);
            ArchiveStatus = ArchiveStatus.UpToDate;
        }

        /// <summary>
        /// The new file is read before FilePath is replaced, so LastEdit and the archive both
        /// describe the new path once the method returns.
        /// </summary>
        internal void ChangePath(string path)
        {
            OriginalArchive = new GH_Archive();
            OriginalArchive.ReadFromFile(path);
            LastEdit = File.GetLastWriteTime(path);
            ArchiveStatus = ArchiveStatus.UpToDate;
            FilePath = path;
        }

        internal void OverwriteGH_Archive(GH_Document gH_Document)
        {
        }

        /// <summary>
        /// Without a path on both sides, two instances count as the same only if they are one
        /// object.
        /// </summary>
        public bool RefersToSameDefinition(GHSourceDefinition gHSourceDefinition)
        {
            if (string.IsNullOrEmpty(this.FilePath) || string.IsNullOrEmpty(gHSourceDefinition.FilePath))
                return ReferenceEquals(this, gHSourceDefinition);
            // Full paths are compared ignoring case. For example, "defs\A.gh" and "DEFS\a.gh"
            // match when both resolve against the same working directory.
            return Path.GetFullPath(this.FilePath).Equals(Path.GetFullPath(gHSourceDefinition.FilePath), StringComparison.InvariantCultureIgnoreCase);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The archive is stored as a byte array, and the deserialization constructor reads it
            // back with Deserialize_Binary.
            info.AddValue("OriginalArchive", OriginalArchive.Serialize_Binary());
            info.AddValue("FilePath", FilePath);
            info.AddValue("LastEdit", LastEdit);
            info.AddValue("ArchiveStatus", ArchiveStatus);
        }
    }
}
