/*
 * Collects analysis findings for a Grasshopper definition, decides whether they allow a build, and
 * keeps a per-document record of script component code. GHAnalysisReport gathers GHAnalysisFinding
 * objects, and CheckForBuild sets OKForBuild from their types; GetErrorMessage reuses that check
 * to pick a message level. GHScriptUserValidation.Validate records the code of each readable
 * script object of an element as a GHScriptItem keyed by document id. Verify later accepts an
 * unloaded element only if every script object matches a recorded item, then calls the element's
 * trust and load steps and raises ScriptVerified. GHScriptValidationArchive writes a
 * GHScriptUserValidation to a JSON file, with the inner object stored as an encrypted string.
 */
using ApeCommon.Elements;
using Grasshopper.Kernel;
using Soltavex.Ape.CommonUtils;
using Soltavex.Ape.Core.Elements.Hopper.CustomParams;
using Soltavex.Ape.Core.Elements.Hopper.Inputs.Params;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Hopper.Analysis
{
    /// <summary>
    /// Holds findings in the order they were appended; OKForBuild means something only after
    /// CheckForBuild has run, since appending a finding does not update it.
    /// </summary>
    public class GHAnalysisReport
    {

        public List<GHAnalysisFinding> AnalysisFindings = new List<GHAnalysisFinding>();
        public bool OKForBuild { get; set; }

        public void Append(GHAnalysisFinding errObj)
        {
            AnalysisFindings.Add(errObj);
        }

        /// <summary>
        /// Sets OKForBuild to false and returns at the first finding with a blocking type.
        /// ComponentWithWarnings, ContainsCSharpComponent, ContainsPythonComponent,
        /// DropdownNotConnectedToSources and StateAwareObjectError fall through the switch and
        /// never block. An empty list gives true. Example: the findings [ContainsPythonComponent,
        /// NoOutputs] give false at the second one.
        /// </summary>
        public void CheckForBuild()
        {
            foreach (var finding in AnalysisFindings)
            {
                switch (finding.errorType)
                {
                    case AnalysisFindingType.NoInputs:
                    case AnalysisFindingType.NoOutputs:
                    case AnalysisFindingType.InputNotConnectedToSources:
                    case AnalysisFindingType.ComponentWithErrors:
                    case AnalysisFindingType.InputComponentsWithWarning:
                    case AnalysisFindingType.MultipleAuthors:
                    case AnalysisFindingType.MultipleOutputs:
                    case AnalysisFindingType.MoreThanOneSoloObject:
                    case AnalysisFindingType.SoloObjectError:
                        OKForBuild = false;
                        return;
                }
            }
            OKForBuild = true;
        }
    }

    public class GHAnalysisFinding
    {
        public AnalysisFindingType errorType;
        public Guid instanceID;
        public string ErrorMessage;
        public GHAnalysisFinding(AnalysisFindingType errType, string errorMessage, string compIDString = null)
        {
            errorType = errType;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// The message, at Error level for a finding that blocks a build (see
        /// GHAnalysisReport.CheckForBuild) and at Warning level otherwise; written from its caller.
        /// A component finding holds the component's instance id (see GHFileAnalysis), so its
        /// message names the component found by that id in the open documents.
        /// </summary>
        public string GetErrorMessage(out GH_RuntimeMessageLevel level)
        {
            // Runs this finding alone through CheckForBuild, so the level follows the same
            // blocking rule as a whole report.
            var report = new GHAnalysisReport();
            report.Append(this);
            report.CheckForBuild();
            level = report.OKForBuild ? GH_RuntimeMessageLevel.Warning : GH_RuntimeMessageLevel.Error;
            // Only ComponentWithWarnings, ComponentWithErrors and InputComponentsWithWarning
            // findings whose message parses as a Guid are rewritten; every other message is
            // returned unchanged.
            if (errorType is not (AnalysisFindingType.ComponentWithWarnings or AnalysisFindingType.ComponentWithErrors or AnalysisFindingType.InputComponentsWithWarning) || !Guid.TryParse(ErrorMessage, out var id))
                return ErrorMessage;
            // Searches every open document and takes the first object found. If none is found, or
            // the object is not a GH_ActiveObject, component is null and the name below falls back
            // to the id text.
            var component = global::Grasshopper.Instances.DocumentServer.Select(d => d.FindObject(id, true)).FirstOrDefault(o => o != null) as GH_ActiveObject;
            var kind = errorType == AnalysisFindingType.InputComponentsWithWarning ? "Adaptive Parts Environment Input Component" : "Component";
            // The wording follows the component's current level rather than the finding type. For
            // example, a ComponentWithWarnings finding on a component now at Error level reads
            // "Component 'X' has errors", while level stays Warning.
            var messages = component?.RuntimeMessageLevel == GH_RuntimeMessageLevel.Error ? "errors" : "warnings";
            return $"{kind} '{component?.Name ?? ErrorMessage}' has {messages}";
        }
    }

    internal class ErrorMessages
    {
        public const string NoInputError = "Definition should contain at least one Adaptive Parts Environment Input Component";
        public const string MultipleOutputError = "Definition should contain only one Adaptive Parts Environment Output Component";
        public const string InputNotConnectedError = "Adaptive Parts Environment Input Component must be connected to at least one Input Parameter";
        public const string InputComponentsHaveWarnings = "One or more Adaptive Parts Environment Input Components have warnings!";
    }

    /// <summary>
    /// Describes a plugin that a definition needs. ComponentNames starts empty and has a private
    /// setter, so it is filled by adding to the list itself.
    /// </summary>
    public class GHMissingPluginItem
    {
        public string PluginName { get; private set; }
        public string AssemblyName { get; private set; }
        public string VersionName { get; private set; }
        public List<string> ComponentNames { get; private set; }
        public Guid PluginId { get; private set; }

        public GHMissingPluginItem(Guid pluginID, string pluginName, string assemblyName, string versionName)
        {
            PluginId = pluginID;
            PluginName = pluginName;
            AssemblyName = assemblyName;
            VersionName = versionName;
            ComponentNames = new List<string>();
        }
    }

    /// <summary>
    /// Records, per document id, the script component code seen by Validate, and is serializable so
    /// that GHScriptValidationArchive can store it.
    /// </summary>
    [Serializable]
    public class GHScriptUserValidation : ISerializable, IElementVerifier
    {
        /// <summary>
        /// Read and written only by AddId, the two obsolete helpers and serialization; Verify does
        /// not consult it.
        /// </summary>
        private List<Guid> trustedDocumentIds;
        /// <summary>
        /// Script items keyed by document id. ScriptItems exposes the same lists, so callers can
        /// change their contents.
        /// </summary>
        private Dictionary<Guid, List<GHScriptItem>> scriptItems;
        /// <summary>
        /// AsReadOnly returns a wrapper over the list rather than a copy, so later additions show
        /// through it.
        /// </summary>
        public IList<Guid> TrustedDocumentIds => trustedDocumentIds.AsReadOnly();
        public IReadOnlyDictionary<Guid, List<GHScriptItem>> ScriptItems => scriptItems;

        public GHScriptUserValidation()
        {
            trustedDocumentIds = new List<Guid>();
            scriptItems = new Dictionary<Guid, List<GHScriptItem>>();
        }

        /// <summary>
        /// Rebuilds the fields from whichever names the data holds. A field whose name is absent
        /// stays null, and only scriptItems is replaced by an empty dictionary when its stored
        /// value is null.
        /// </summary>
        public GHScriptUserValidation(SerializationInfo info, StreamingContext context)
        {
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var current = enumerator.Current;
                switch (current.Name)
                {
                    case "trustedDocumentIds":
                        trustedDocumentIds = (List<Guid>) info.GetValue("trustedDocumentIds", typeof(List<Guid>));
                        break;
                    case "scriptItems":
                        scriptItems = (Dictionary<Guid, List<GHScriptItem>>) info.GetValue("scriptItems", typeof(Dictionary<Guid, List<GHScriptItem>>));
                        if (scriptItems == null) scriptItems = new Dictionary<Guid, List<GHScriptItem>>();
                        break;
                }
            }
        }

        private void AddId(Guid id)
        {
            if (!trustedDocumentIds.Contains(id))
                trustedDocumentIds.Add(id);
        }

        /// <summary>
        /// Appends the item to the document's list, creating the list on first use. The early
        /// return skips only the case where this same object is already stored under its instance
        /// id; a different object with an equal instance id is still appended.
        /// </summary>
        public void AddItem(Guid docId, GHScriptItem gHScriptItem)
        {
            if (scriptItems.ContainsKey(docId))
            {
                var found = GetFromInstanceID(scriptItems[docId], gHScriptItem.ComponentInstanceID);
                if (found != null)
                    if (ReferenceEquals(found, gHScriptItem)) //then it already exists and does not need to be added.
                        return;

                scriptItems[docId].Add(gHScriptItem);
            }
            else
            {
                scriptItems.Add(docId, new List<GHScriptItem>() { gHScriptItem });
            }
        }

        /// <summary>
        /// Records every script object of the element under the element's document id. Objects
        /// whose code could not be read are skipped here and will later make Verify fail.
        /// </summary>
        public void Validate(GHElement element)
        {
            foreach (var enumerateObject in element.GetScriptObjects())
            {
                    var gHScriptitem = new GHScriptItem(enumerateObject);
                    if(!gHScriptitem.ReadFailed)
                        AddItem(element.Document.DocumentID, gHScriptitem);
            }
        }

        private GHScriptItem GetFromInstanceID(List<GHScriptItem> items, Guid id) => items.Where(x => x.ComponentInstanceID == id).FirstOrDefault();
        [Obsolete]
        private bool RemoveId(Guid id) => trustedDocumentIds.Remove(id);
        [Obsolete]
        private bool HasId(Guid id) => trustedDocumentIds.Contains(id);
        /// <summary>
        /// Matches by code only, through GHScriptItem.Equals, so the instance id plays no part: an
        /// item from another component with identical ScriptCode and AdditionalCode counts as
        /// present. When nothing matches, found is null and Equals(null) gives false. An unknown
        /// document id also gives false.
        /// </summary>
        public bool HasItem(Guid docId, GHScriptItem scriptItem)
        {
            if (scriptItems.ContainsKey(docId))
            {
                var found = scriptItems[docId].Where(x => x.Equals(scriptItem)).FirstOrDefault();
                return scriptItem.Equals(found);
            }
            return false;
        }

        public delegate void OnScriptVerifiedHandler(object sender, GHScriptVerifiedEventArgs e);
        /// <summary>
        /// Static, so handlers receive verifications from every GHScriptUserValidation instance;
        /// sender is the instance that did the verifying.
        /// </summary>
        public static event OnScriptVerifiedHandler ScriptVerified;

        /// <summary>
        /// Accepts only GHElement; any other type returns false. An element already Loaded returns
        /// true at once. Otherwise the first script object that cannot be read, or has no matching
        /// recorded item for its document, ends with false before any side effect, while an element
        /// with no script objects passes. On success TrustScriptComponents runs, LoadComponents
        /// runs only when GrasshopperLoaded is set, and then ScriptVerified is raised.
        /// </summary>
        public bool Verify(ElementBase elementBase)
        {
            if(elementBase is GHElement element)
            { 
                var items = element.GetScriptObjects();

                //If we have already loaded the definition, then it means that it is has previously been checked.
                //Therefore, the next line assumes it is entirely safe.
                if (element.Loaded)
                    return true;
                else
                {
                    foreach (var rawItem in items)
                    {
                        var gHScriptitem = new GHScriptItem(rawItem);
                        if (gHScriptitem.ReadFailed)
                            return false;

                        if (!HasItem(element.Document.DocumentID, gHScriptitem))
                            return false;
                    }

                    element.TrustScriptComponents();
                    if (element.GrasshopperLoaded)
                    {
                        element.LoadComponents();
                    }

                    var eventArgs = new GHScriptVerifiedEventArgs() { VerifiedElement = element };
                    if (ScriptVerified != null) ScriptVerified(this, eventArgs);

                    return true;
                }
            }

            return false;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("trustedDocumentIds", trustedDocumentIds);
            info.AddValue("scriptItems", scriptItems);
        }
    }

    /// <summary>
    /// Wraps a GHScriptUserValidation together with the version of the executing assembly, so it
    /// can be saved to and read from a file.
    /// </summary>
    [Serializable]
    public class GHScriptValidationArchive : ISerializable
    {
        public string AssemblyVersion { get; private set; }
        public GHScriptUserValidation GHScriptUserValidation { get; private set; }

        public GHScriptValidationArchive(GHScriptUserValidation gHScriptUserValidation)
        {
            GHScriptUserValidation = gHScriptUserValidation;
            // Captured when the archive is built. After Read it holds the version stored in the
            // file, and nothing here compares the two.
            AssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        #region Read/Write from Serialization

        /// <summary>
        /// Reverses GetObjectData: it decrypts the stored string with the key from GetKey, parses
        /// it back into a GHScriptUserValidation, and throws when parsing yields null. Read catches
        /// that exception and returns null.
        /// </summary>
        private GHScriptValidationArchive(SerializationInfo info, StreamingContext context)
        {
            AssemblyVersion = info.GetString("AssemblyVersion");

            var encryptedInner = info.GetString("GHScriptUserValidation");
            var innerString = Encryption.DecryptString(GetKey(), encryptedInner);
            GHScriptUserValidation = General.StringToObject<GHScriptUserValidation>(innerString);
            if (GHScriptUserValidation == null)
                throw new Exception();
        }

        /// <summary>
        /// The same key is used both to encrypt and to decrypt, so a file can be read back only
        /// with the key it was written with.
        /// </summary>
        internal static string GetKey()
        {
            return "ENCRYPTION_KEY_PLACEHOLDER_32CHR";
        }

        /// <summary>
        /// Turns the inner object into a string and encrypts it before storing. The file therefore
        /// shows AssemblyVersion in plain text but holds the script items only as an encrypted
        /// string.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("AssemblyVersion", AssemblyVersion);

            var innerString = General.ObjectToString(GHScriptUserValidation);
            var encryptedInner = Encryption.EncryptString(GetKey(), innerString);
            info.AddValue("GHScriptUserValidation", encryptedInner);
        }
        #endregion
        /// <summary>
        /// Deserializes through Newtonsoft.Json, which builds this ISerializable type through its
        /// SerializationInfo constructor. Any failure, such as a missing file, malformed JSON or a
        /// failed decrypt, is logged and returns null instead of throwing.
        /// </summary>
        public static GHScriptValidationArchive Read(string path)
        {
            try
            {
                var serializer = new Newtonsoft.Json.JsonSerializer();
                using (var fileStream = System.IO.File.OpenRead(path))
                {
                    using (var sr = new System.IO.StreamReader(fileStream))
                    {
                        using (Newtonsoft.Json.JsonTextReader reader = new Newtonsoft.Json.JsonTextReader(sr))
                        {
                            return serializer.Deserialize<GHScriptValidationArchive>(reader);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GHScriptValidation Read: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The StreamWriter creates the file or overwrites an existing one. Returns true after
        /// serializing, or false with a log entry on any exception.
        /// </summary>
        public bool Write(string path)
        {
            try
            {
                var serializer = new Newtonsoft.Json.JsonSerializer();
                serializer.Formatting = Newtonsoft.Json.Formatting.Indented;

                using (var fileStream = new System.IO.StreamWriter(path))
                {
                    using (Newtonsoft.Json.JsonWriter writer = new Newtonsoft.Json.JsonTextWriter(fileStream))
                    {
                        serializer.Serialize(writer, this);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GHScriptValidation Write fail: " + ex.Message);
                return false;
            }
        }
    }

    /// <summary>
    /// Snapshot of one script component: its instance id and its code. ReadFailed marks a component
    /// whose code could not be read; items built by deserialization leave it false.
    /// </summary>
    [Serializable]
    public class GHScriptItem : ISerializable
    {
        private Guid componentInstanceID;
        public Guid ComponentInstanceID => componentInstanceID;
        private string scriptCode;
        private string ScriptCode => scriptCode;
        private string additionalCode;
        private string AdditionalCode => additionalCode;

        internal bool ReadFailed { get; set; }

        public GHScriptItem(IGH_ActiveObject activeObject)
        {
            Initialize(activeObject);
        }

        private void Initialize(IGH_ActiveObject activeObject)
        {
            // C# and VB components are read through ScriptSource, with separate script and
            // additional code, while the Python component is read through a single Code member.
            var componentGuids = new List<string>
            {
                GHElement.cSharpComponentID,
                GHElement.vbComponentID
            };

            try
            {
                if (componentGuids.Contains(activeObject.ComponentGuid.ToString()))
                {
                    // dynamic defers member lookup to run time. A missing member throws, the catch
                    // below logs it, and ReadFailed ends up set.
                    dynamic scriptObject = activeObject;
                    scriptCode = scriptObject.ScriptSource.ScriptCode;
                    additionalCode = scriptObject.ScriptSource.AdditionalCode;
                    componentInstanceID = scriptObject.InstanceGuid;
                    return;
                }
                if (activeObject.ComponentGuid.ToString() == GHElement.pythonComponentID)
                {
                    dynamic scriptObject = activeObject;
                    scriptCode = scriptObject.Code;
                    // Python items carry empty additional code, so Equals compares only their
                    // script code.
                    additionalCode = "";
                    componentInstanceID = scriptObject.InstanceGuid;
                    return;
                }
            }
            catch(Exception ex)
            {
                Log.Error(ex, "ScriptComponent read fail: " + ex.Message);
            }

            // Reached for any component whose type id matches none of the three, and after a
            // caught exception.
            ReadFailed = true;
            return;
        }


        /// <summary>
        /// Names that are not present leave their field at its default value. ReadFailed is not
        /// part of the stored data.
        /// </summary>
        protected GHScriptItem(SerializationInfo info, StreamingContext context)
        {
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var current = enumerator.Current;
                switch (current.Name)
                {
                    case "ComponentInstanceID":
                        componentInstanceID = (Guid)current.Value;
                        break;
                    case "ScriptCode":
                        scriptCode = (string)current.Value;
                        break;
                    case "AdditionalCode":
                        additionalCode = (string)current.Value;
                        break;
                }
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ComponentInstanceID", componentInstanceID);
            info.AddValue("ScriptCode", scriptCode);
            info.AddValue("AdditionalCode", additionalCode);
        }

        /// <summary>
        /// Equality ignores the instance id and compares only ScriptCode and AdditionalCode, which
        /// is what lets HasItem match a component by its code.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;


            if (obj is GHScriptItem item)
                return (item.ScriptCode == scriptCode
                    && item.AdditionalCode == additionalCode);

            return false;
        }

        /// <summary>
        /// A constant hash stays consistent with Equals, since equal items always share it; hashed
        /// collections then put every item in one bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }

    public class GHScriptVerifiedEventArgs : EventArgs
    {
        public GHElement VerifiedElement { get; set; }
    }
}
