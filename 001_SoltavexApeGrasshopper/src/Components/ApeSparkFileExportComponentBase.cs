/*
 * Abstract base for spark components that export to a file. It adds a Path input after the
 * inherited ones, accepts the path only when its extension equals the trigger's FileExtension, and
 * then stores it on the trigger. An "Export now" menu item runs the export through
 * ISparkComponent.Execute and reports the outcome in a modal pop-up. FilePath and Filter expose
 * the target file and the dialog filter, building the trigger on demand.
 */
using Soltavex.Ape.Core.Elements.Trigger;
using System;
using System.Windows.Forms;
using Grasshopper.Kernel;
using System.IO;
using Grasshopper.GUI;
using Soltavex.Ape.UI;
using Soltavex.Ape.UI.ViewModels;

namespace Soltavex.Ape.Grasshopper.Components;

public abstract class ApeSparkFileExportComponentBase<T> : ApeSparkComponentBase<T>, ISparkFileExportComponent where T : ApeSparkFileExportBase, new()
{
    protected abstract string PopUpTitle { get; }
    protected abstract string FileFilter { get; }
    #region overrides

    /// <summary>
    /// Path is the last input and is read at index PARAM_OFFSET − 1, which is 2. This value must
    /// stay in step with the number of inputs the base registers.
    /// </summary>
    protected override int PARAM_OFFSET => 3;

    protected ApeSparkFileExportComponentBase(string name, string nickname, string description, string category) : base(name, nickname, description, category)
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
        base.RegisterInputParams(pManager);
        pManager.AddTextParameter("Path", "P", "The file path to export to", GH_ParamAccess.item);

    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
        base.SolveInstance(DA);
        string filePath = string.Empty;
        if(!DA.GetData(PARAM_OFFSET - 1, ref filePath))
        {
            return;
        }
        // Path.GetExtension keeps the leading dot, and != compares case-sensitively, so "out.JSON"
        // fails against ".json". On a mismatch the trigger keeps its previous FileName.
        if (Path.GetExtension(filePath) != _trigger.FileExtension)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Wrong file extension! Expected '{_trigger.FileExtension}', but got {Path.GetExtension(filePath)}");
            return;
        }

        _trigger.FileName = filePath;
    }

    public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
    {
        Menu_AppendSeparator(menu);
        Menu_AppendItem(menu, "Export now", Menu_Sparked);

        base.AppendAdditionalMenuItems(menu);
    }

    /// <summary>
    /// If the file does not exist yet, it exports first and then shows the log. If the file exists,
    /// it shows the pop-up without exporting; only an Override choice exports and opens a second
    /// pop-up with the new log.
    /// </summary>
    protected void Menu_Sparked(object? sender, EventArgs e)
    {
        bool fileExists = System.IO.File.Exists(_trigger.FileName);
        string execLog = "";
        if(!fileExists)
        {
            execLog = ((ISparkComponent)this).Execute();
        }

        SparkFileExportPopUpViewModel vm = new SparkFileExportPopUpViewModel()
        {
            FileExists = fileExists,
            ExportLog = execLog,
            ExportedAt = DateTime.Now,
            FilePath = _trigger.FileName,
            Title = PopUpTitle,
        };

        EtoSparkFileExportPopUp popUp = new EtoSparkFileExportPopUp(vm);

        EtoSparkFileExportPopUpResult result = popUp.ShowModal();
        if(result == EtoSparkFileExportPopUpResult.Override)
        {
            execLog = ((ISparkComponent)this).Execute();
            vm.ExportLog = execLog;
            vm.FileExists = false;
            popUp = new EtoSparkFileExportPopUp(vm);
            popUp.ShowModal();
        }
        
    }

    public string FilePath
    {
        get
        {
            // Builds the trigger on first access through CollectData and ComputeData. If the
            // trigger is still null afterwards, an empty string is returned.
            if(_trigger == null) {
                CollectData();
                ComputeData();
            }

            if (_trigger != null)
            {
                return _trigger.FileName;
            }
            
            return string.Empty;
        }
        // The setter runs the same lazy initialisation as the getter before assigning.
        set
        {
            if (_trigger == null)
            {
                CollectData();
                ComputeData();
            }

            if (_trigger != null)
            {
                _trigger.FileName = value;
            }
        }
    }

    public string Filter => FileFilter;

    protected override string WriteExecutionLog()
    {
        string executionLog = string.Empty;

        // Without a trigger, the log reports a failure instead of a file name.
        if (_trigger == null)
        {
            executionLog = "Failed to initialize component!";
            return executionLog;
        }
        executionLog += $"Exporting {_trigger.FileName}";

        return executionLog;
    }

    #endregion
}
