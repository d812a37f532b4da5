/*
 * Turns seven author fields into Definition-level metadata objects for the Ape environment, and
 * flags a Grasshopper definition that holds more than one such component. SolveInstance takes the
 * values from one of three sources: the stored fields once MakeDataPersistent has been called, the
 * same fields filled from Grasshopper preferences while the menu toggle is on, or otherwise the
 * component's optional inputs, which also overwrite the fields. Write and Read save the fields and
 * both flags with the document, so a baked or preference-based component keeps its values on
 * reload. After the outputs are set, a file analysis reports any duplicate as a runtime error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;
using Soltavex.Ape.Core.Elements.MetaData.Implementation;
using Soltavex.Ape.Core.Elements.Hopper;
using Grasshopper.Kernel.Types;
using ApeCommon.MetaData;
using Soltavex.Ape.Core.Elements.Hopper.CustomParams;
using System.Drawing;
using Grasshopper;
using Soltavex.Ape.Core.Elements.Hopper.Helpers;
using Soltavex.Ape.Core.Elements.Hopper.Analysis;
using GH_IO.Serialization;
using Soltavex.Ape.Grasshopper.Properties;

namespace Soltavex.Ape.Grasshopper.Components
{
    /// <summary>
    /// An element having data to display in Ape Environment UI and also some other integration data
    /// This element must be solo on GH definition
    /// </summary>

    public class ApeAuthorComponent: SoloComponent
    {

        #region dynamic data

        /// <summary>
        /// Once true, SolveInstance ignores the inputs and emits the stored fields. Only
        /// MakeDataPersistent sets it, and the preferences menu toggle clears it.
        /// </summary>
        private bool _isbaked = false;

        private bool _isdefault;

        /// <summary>
        /// The setter also updates the label under the component: "GH Values" when true and "User
        /// Defined" when false. Every assignment, including the one in Read, keeps the label in
        /// step with the mode.
        /// </summary>
        public bool IsDefault
        {
            get { return _isdefault; }

            set
            {
                _isdefault = value; if (_isdefault) { Message = "GH Values"; }
                else if (!_isdefault) { Message = "User Defined"; }
            }

        }

        /// <summary>
        /// Freezes the current field values, so later solutions output them unchanged until the
        /// preferences toggle is used.
        /// </summary>
        public void MakeDataPersistent()
        {
            _isbaked = true;
        }

        #endregion
       
        /// <summary>
        /// These seven fields hold the last values used for output. They are written by the input
        /// path, the preferences toggle and Read, and saved by Write.
        /// </summary>
        private string _authorname = string.Empty;

        private string _company = string.Empty;

        private string _copyright = string.Empty;

        private string _address = string.Empty;

        private string _website = string.Empty;

        private string _email = string.Empty;

        private string _phone = string.Empty;

        /// <summary>
        /// Initializes a new instance of the ApeAuthorComponent class.
        /// </summary>
        public ApeAuthorComponent()
          : base("Ape Author", "Author",
              "",
              "Adaptive Parts", "Meta Data")
        {
            // Goes through the property, so a new component starts in input mode with the "User
            // Defined" label.
            IsDefault = false;
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // SolveInstance reads inputs 0 to 6 by index in this same order, so inserting or
            // reordering one here shifts every later read.
            pManager.AddTextParameter("Publisher", "P", "Author name", GH_ParamAccess.tree);
            pManager.AddTextParameter("Company", "C", "Company name", GH_ParamAccess.tree);
            pManager.AddTextParameter("Copyright", "Cr", "Copyright", GH_ParamAccess.tree);
            pManager.AddTextParameter("Address", "A", "Author address", GH_ParamAccess.tree);
            pManager.AddTextParameter("Website", "W", "Author website", GH_ParamAccess.tree);
            pManager.AddTextParameter("E-Mail", "E", "Help/Documentation link", GH_ParamAccess.tree);
            pManager.AddTextParameter("Phone", "Ph", "Author Phone", GH_ParamAccess.tree);

            // All seven inputs are optional, so the component still solves with nothing connected;
            // SolveInstance then substitutes an empty string.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
            pManager[5].Optional = true;
            pManager[6].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Emits one metadata object per author field, seven in all, as a list.
            pManager.AddParameter(new ApeMetaDataObjectParam(Category, SubCategory), "MetaData", "M", "The generated MetaData", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA"> The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            #region get input data

            // Keys become the metadata names. The "E-Mail" input is stored under "Email".
            Dictionary<string, string> metaMap = new Dictionary<string, string>();
            List<ApeMetaDataObject> designMetaData = new List<ApeMetaDataObject>();

            // Baked mode and preference mode both read the stored fields; they differ only in how
            // those fields got their values.
            if (_isbaked)
            {
                metaMap.Add("Publisher", _authorname);
                metaMap.Add("Company", _company);
                metaMap.Add("Copyright", _copyright);
                metaMap.Add("Address", _address);
                metaMap.Add("Website", _website);
                metaMap.Add("Email", _email);
                metaMap.Add("Phone", _phone);
            }
            else if(IsDefault)
            {
                metaMap.Add("Publisher", _authorname);
                metaMap.Add("Company", _company);
                metaMap.Add("Copyright", _copyright);
                metaMap.Add("Address", _address);
                metaMap.Add("Website", _website);
                metaMap.Add("Email", _email);
                metaMap.Add("Phone", _phone);
            }
            else
            {
                // When no single value can be taken from an input, the field is set to empty and a
                // GH_String is built from it, so the following Add can read .Value in either case.
                // Otherwise the input value is both stored and emitted. For example, with
                // Publisher unconnected, the map gets "Publisher" → "" and _authorname becomes "".
                if (!Utilities.TryGetSingleValueFromInput(DA, 0, out GH_String authorname))
                {
                    _authorname = "";
                   GH_Convert.ToGHString(_authorname, GH_Conversion.Both, ref authorname);
                }
                else
                {
                    _authorname = authorname.Value;
                }
                metaMap.Add("Publisher", authorname.Value);
                if (!Utilities.TryGetSingleValueFromInput(DA, 1, out GH_String company))
                {
                    _company = "";
                   GH_Convert.ToGHString(_company, GH_Conversion.Both, ref company);
                }
                else
                {
                    _company = company.Value;
                }
                metaMap.Add("Company", company.Value);
                if (!Utilities.TryGetSingleValueFromInput(DA, 2, out GH_String copyright))
                {
                    _copyright = "";
                   GH_Convert.ToGHString(_copyright, GH_Conversion.Both, ref copyright);
                }
                else
                {
                    _copyright = copyright.Value;
                }
                metaMap.Add("Copyright", copyright.Value);
                if(!Utilities.TryGetSingleValueFromInput(DA, 3, out GH_String address))
                {
                    _address = "";
                   GH_Convert.ToGHString(_address, GH_Conversion.Both, ref address);
                }
                else
                {
                    _address = address.Value;
                }
                metaMap.Add("Address", address.Value);
                if(!Utilities.TryGetSingleValueFromInput(DA, 4, out GH_String website))
                {
                    _website = "";
                   GH_Convert.ToGHString(_website, GH_Conversion.Both, ref website);
                }
                else
                {
                    _website = website.Value;
                }
                metaMap.Add("Website", website.Value);
                if(!Utilities.TryGetSingleValueFromInput(DA, 5, out GH_String email))
                {
                    _email = "";
                   GH_Convert.ToGHString(_email, GH_Conversion.Both, ref email);
                }
                else
                {
                    _email = email.Value;
                }
                metaMap.Add("Email", email.Value);
                if (!Utilities.TryGetSingleValueFromInput(DA, 6, out GH_String phone))
                {
                    _phone = "";
                   GH_Convert.ToGHString(_phone, GH_Conversion.Both, ref phone);
                }
                else
                {
                    _phone = phone.Value;
                }
                metaMap.Add("Phone", phone.Value);

            }

            #endregion

            // Each pair becomes a string metadata value wrapped at Definition level. Whichever of
            // the three sources is used, the list holds seven entries.
            foreach (var item in metaMap.Select(metaValue => new { Key = metaValue.Key, Value = metaValue.Value }))
            {
                IApeMetaData metaValue = new ApeGHCalculatedStringMetaData(item.Key, item.Value);
                ApeMetaDataObject metaObject = new ApeMetaDataObject()
                {
                    Level = MetaDataLevel.Definition,
                    MetaData = metaValue
                };

                designMetaData.Add(metaObject);
            }

            #region outs

            // Output is set before the analysis runs, so a duplicate-author error does not
            // withhold the metadata.
            DA.SetDataList(0, designMetaData);

            var errors = new List<GH_String>();

            // The analysis needs a document; a component not yet placed in one skips it.
            if (OnPingDocument() is not null)
            {
                GHAnalysisReport result = Check();

                if (!result.OKForBuild)
                {
                    // Each MoreThanOneSoloObject finding adds its own copy of the error. Other
                    // finding types are ignored here.
                    foreach (var finding in result.AnalysisFindings)
                    {
                        if (finding.errorType == AnalysisFindingType.MoreThanOneSoloObject)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ErrorMessages.MultipleAuthorError);
                            errors.Add(new GH_String(ErrorMessages.MultipleAuthorError));
                        }

                    }
                }

            }

           
            #endregion
        }

        /// <summary>
        /// Runs a full analysis of the owning document with fixed settings and returns its report.
        /// It is called only after OnPingDocument has been checked for null, and GHFileAnalysis
        /// receives that document.
        /// </summary>
        private GHAnalysisReport Check()
        {
            var settings = new AnalysisSettings(true, true, true, true, true, false, false, false);
            var fileAnalysis = new GHFileAnalysis(OnPingDocument(), settings);

            fileAnalysis.RunAnalysis(false);

            return fileAnalysis.Result;
        }

        #region needs

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Resources.publisher_12; 

        /// <summary>
        /// Keys here must match those in Read. IsDefault is stored under the property name and the
        /// rest under their field names.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            writer.SetBoolean("IsDefault", IsDefault);
            writer.SetBoolean("_isbaked", _isbaked);
            writer.SetString("_authorname", _authorname);
            writer.SetString("_company", _company);
            writer.SetString("_copyright", _copyright);
            writer.SetString("_address", _address);
            writer.SetString("_website", _website);
            writer.SetString("_email", _email);
            writer.SetString("_phone", _phone);

            return base.Write(writer);
        }

        /// <summary>
        /// Each value is applied only if its key exists, so a file lacking a key keeps the
        /// constructor default for it. IsDefault is set through the property so the label follows
        /// the saved mode.
        /// </summary>
        public override bool Read(GH_IReader reader)
        {
            bool getIsDefault = false;
            if (reader.TryGetBoolean("IsDefault", ref getIsDefault))
            {
                IsDefault = getIsDefault;
            }

            bool getisbaked = false;
            if (reader.TryGetBoolean("_isbaked", ref getisbaked))
            {
                _isbaked = getisbaked;
            }

            string getauthorname = "";
            if (reader.TryGetString("_authorname", ref getauthorname))
            {
                _authorname = getauthorname;
            }

            string getcompany = "";
            if (reader.TryGetString("_company", ref getcompany))
            {
                _company = getcompany;
            }

            string getcopyright = "";
            if (reader.TryGetString("_copyright", ref getcopyright))
            {
                _copyright = getcopyright;
            }

            string getaddress = "";
            if (reader.TryGetString("_address", ref getaddress))
            {
                _address = getaddress;
            }

            string getwebsite = "";
            if (reader.TryGetString("_website", ref getwebsite))
            {
                _website = getwebsite;
            }

            string getemail= "";
            if (reader.TryGetString("_email", ref getemail))
            {
                _email= getemail;
            }

            string getphone= "";
            if (reader.TryGetString("_phone", ref getphone))
            {
                _phone= getphone;
            }

            return base.Read(reader);
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Identifies the component type in saved documents. GetId returns the same value for
            // use without an instance, so the two must stay equal.
            get { return new Guid("138F0C8C-BA1B-4AF3-9666-DAA5365064F4"); }
        }

        public static Guid GetId()
        {
            return new Guid("138F0C8C-BA1B-4AF3-9666-DAA5365064F4");
        }
        
        public class ErrorMessages
        {
            /// <summary>
            /// Used both for the runtime message and for the collected error text in SolveInstance.
            /// </summary>
            public const string MultipleAuthorError = "Definition should contain only one Adaptive Parts Environment Author Component";
        }


        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            // The checkmark mirrors IsDefault, and clicking the item calls
            // Menu_AuthorDataTypeChanged.
            Menu_AppendItem(menu, "GH Preferences", Menu_AuthorDataTypeChanged, true, IsDefault).ToolTipText = "When checked, values are taken from GH Preferences";
            base.AppendAdditionalComponentMenuItems(menu);
        }

        /// <summary>
        /// Records an undo step, loads all seven fields from Grasshopper's central author settings
        /// in either direction, and clears baking before flipping IsDefault. When the toggle turns
        /// on, those preference values are output; when it turns off, the next solution reads the
        /// inputs and overwrites them. ExpireSolution(true) recomputes at once.
        /// </summary>
        private void Menu_AuthorDataTypeChanged(object sender, EventArgs e)
        {
            RecordUndoEvent("AuthorDataType");
            _authorname = CentralSettings.AuthorName.ToString();
            _company = CentralSettings.AuthorCompany.ToString();
            _copyright= CentralSettings.AuthorCopyright.ToString();
            _address = CentralSettings.AuthorAddress.ToString();
            _website= CentralSettings.AuthorWebsite.ToString();
            _email= CentralSettings.AuthorEMail.ToString();
            _phone = CentralSettings.AuthorPhone.ToString();
            _isbaked = false;

            IsDefault = !IsDefault;

            ExpireSolution(true);
        }
        #endregion
    }
}
