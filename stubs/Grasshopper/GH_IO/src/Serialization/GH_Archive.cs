// Stand-in for GH_IO.Serialization.GH_Archive (McNeel's GH_IO.dll): a tree of chunks under a root
// node, written and read as XML text (files, strings, and the "binary" form, which is that text in
// UTF-8 bytes).
using System;
using System.IO;
using System.Text;
using System.Xml.Linq;

namespace GH_IO.Serialization
{
    public partial class GH_Archive
    {
        private GH_Chunk root = new GH_Chunk("Root");

        /// <summary>File the archive was last read from or written to.</summary>
        public string Path { get; private set; }

        public GH_Chunk GetRootNode => root;

        public GH_Archive()
        {
        }

        public void Clear()
        {
            root = new GH_Chunk("Root");
        }

        /// <summary>Adds a top-level chunk; an existing one of the same name is replaced.</summary>
        public GH_IWriter CreateTopLevelNode(string name)
        {
            root.RemoveChunk(name);
            return root.CreateChunk(name);
        }

        public bool AppendObject(GH_ISerializable obj, string name)
        {
            if (obj == null)
                return false;
            return obj.Write(CreateTopLevelNode(name));
        }

        public bool ExtractObject(GH_ISerializable obj, string name)
        {
            if (obj == null)
                return false;
            var chunk = root.FindChunk(name);
            if (chunk == null)
                return false;
            return obj.Read(chunk);
        }

        public string Serialize_Xml()
        {
            var document = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root.ToXml("Archive"));
            using (var writer = new Utf8StringWriter())
            {
                document.Save(writer);
                return writer.ToString();
            }
        }

        public bool Deserialize_Xml(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
                return false;
            try
            {
                var document = XDocument.Parse(xml);
                if (document.Root == null || document.Root.Name != "Archive")
                    return false;
                root = GH_Chunk.FromXml(document.Root);
                return true;
            }
            catch (System.Xml.XmlException)
            {
                return false;
            }
        }

        /// <summary>
        /// Grasshopper's own GH_Archive writes a separate binary format here rather than XML text,
        /// so bytes made by this stub and by Grasshopper cannot be read by each other.
        /// </summary>
        public byte[] Serialize_Binary() => Encoding.UTF8.GetBytes(Serialize_Xml());

        public bool Deserialize_Binary(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return false;
            return Deserialize_Xml(Encoding.UTF8.GetString(bytes));
        }

        public bool WriteToFile(string path, bool overwrite, bool createBackup)
        {
            if (File.Exists(path))
            {
                if (!overwrite)
                    return false;
                if (createBackup)
                    File.Copy(path, path + ".bak", true);
            }
            File.WriteAllText(path, Serialize_Xml(), Encoding.UTF8);
            Path = path;
            return true;
        }

        public bool ReadFromFile(string path)
        {
            if (!File.Exists(path))
                return false;
            if (!Deserialize_Xml(File.ReadAllText(path, Encoding.UTF8)))
                return false;
            Path = path;
            return true;
        }

        private sealed partial class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding => Encoding.UTF8;
        }
    }
}
