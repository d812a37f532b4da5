using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

// Eto Forms references
using Eto.Forms;
using Eto.Drawing;

// Rhino references
using Rhino;
using Rhino.Display;
using Rhino.UI;
using Rhino.DocObjects;
using Rhino.Geometry;

// Soltavex references
using Ape.Data;
using ApeCommon.Adapters;
using ApeCommon.Data;
using ApeCommon.Data.Tables;
using Soltavex.Ape.UIStatic.ViewModels;
using Soltavex.Ape.UIStatic.Views;
using Soltavex.Ape.UI;
using Soltavex.Ape.Data;
using Soltavex.Ape.Core.Elements.UIAdapters;
using Soltavex.Ape.Display;
using Soltavex.Ape.CommonUtils;

namespace Soltavex.Ape
{
  [Guid("ED424CC0-287B-4EA1-955C-942AEA7D1372")]
  public class ApePanel : Panel, IPanel
  {
    public ApeCommon.Adapters.IUIAdapter ElemAdapter { get; set; }

    public InstanceObject selectedBlock { get; set; }

    public bool WarningScriptsNeverAllow { get; set; } = ApePlugInConfigSettings.ScriptingPolicy == ApeScriptingPolicy.NeverAllow;

    List<DisplayObject> SelectedBlockPlaneDisplayObjects = new List<DisplayObject>();
    public List<ApeDocObject> SelectedBlocks { get; set; } = new List<ApeDocObject>();

    internal List<IEtoBridge> etoBridges { get; set; }
    internal IEnumerable<IGrouping<string, IEtoBridge>> bridgeGroups { get; set; }

    readonly uint m_document_sn;
    public List<string> brickColors { get; set; }

    public string Title { get; } = PromptMessages.panelTitle_tab;

    public Label blockTitle { get; set; }

    public bool isSliderDragging { get; set; }

    public bool adapterChangedWhenSliderDragging { get; set; }

    public bool isMouseInside { get; set; }
    public bool isEditMode { get; set; }

    public bool IsScaleWrong { get; set; }

    public bool WarningInput { get; set; }

    public string WarningInputMessage { get; set; }

    public bool solverPaused { get; set; }

    Control masterLayout { get; set; }

    internal Control noSelectionLayoutMaster { get; set; }

    public Button noSelectionLicenseButton { get; set; }

    ApePanelMiddleBase bricks { get; set; }


    bool SelectionEventDeregistered { get; set; }

    bool licenseChanged { get; set; }

    public DropDown MultiSelectionDropDown { get; set; }

    public ApeDocObject ApeDocObject { get; set; }

    public ApePanel(uint documentSerialNumber)
    {
      // Rhino docks the panel at no less than this width, so the header buttons and the brick rows
      // keep room to lay out.
      MinimumSize = new Size(304, 100);
      Title = PromptMessages.panelTitle_tab;
      m_document_sn = documentSerialNumber;
      new Label { Text = $"Document serial number: {documentSerialNumber}" };


      // This splitter is built but never shown, because Content is set to mainPanel below. Only
      // CreateEtoLayout uses a splitter for the footer.
      Splitter overallLayout = new Splitter
      {
        Orientation = Orientation.Vertical,
        FixedPanel = SplitterFixedPanel.Panel2,
        SplitterWidth = 0
      };

      TableLayout mainPanel = new TableLayout { Style = "HeaderTableLayout" };


      // The flags in this call are for the no-selection header, with no pause state and no
      // multi-selection. The label and licence button it hands back are kept so that ClearAll and
      // licence changes can update them later.
      mainPanel.Rows.Add(new TableRow(new TableCell(ApePanelMiddleBase.CreateHeaderEto(this, true, false, false, out Label label, out Button licenseButton), true)));
      noSelectionLicenseButton = licenseButton;

      blockTitle = label;
      blockTitle.Text = PromptMessages.etoPanelTitle_NoSelection;
      mainPanel.Rows.Add(new ApePanelNoSelection(blockTitle));

      overallLayout.Panel1 = mainPanel;
      overallLayout.Panel2 = null;

      noSelectionLayoutMaster = mainPanel;

      Content = noSelectionLayoutMaster;

      isSliderDragging = false;
      isEditMode = false;

      MouseLeave += (o, e) => { isMouseInside = false; };
      MouseEnter += (o, e) => { isMouseInside = true; };

      // Every handler added here has to be removed in Dispose. The sources are static, so a missed
      // removal keeps a disposed panel alive and still receiving events.
      ApeDocWatcher.ObjectSelection += RegisterSelection;
      ApeDocWatcher.DeselectAll += RegisterDeselection;
      ApeDefinitionTable.Modified += ApeDefinitionTable_OnModify;
      RhinoApp.Idle += OnRhinoIdle;
      RhinoDoc.BeginOpenDocument += RhinoDoc_BeginOpenDocument;
      ApeDocObject.OnScaleChange += ApeDocObject_OnScaleChange;
      ApeDynamicEditMonitor.OnActiveBlocksChange += ApeDynamicEditMonitor_OnActiveBlocksChange;

      // Update display when license is changed
      SoltavexApePlugIn.LicenseChange += SoltavexApePlugIn_LicenseChange;

      // A panel opened while objects are already selected shows a single selection straight away
      // instead of waiting for the next selection event.
      CheckPreviouslySelectedBlocks();
    }

    private void ApeDefinitionTable_OnModify(object sender, ApeDefinitionModifyEventArgs e)
    {
      // Only a redefinition of the element behind the single selected block rebuilds the metadata
      // view model. Edits to other definitions are ignored.
      if (selectedBlock == null)
        return;
      var selBlock = ApeObjectTable.GetFromBlockId(selectedBlock.Id);
      if (selBlock == null)
        return;

      if (e.NewElementId != selBlock.Definition.ElementBase.Id)
        return;

      if (bricks == null)
        return;
      if (bricks.MetaDataBrick != null)
      {
        bricks.MetaDataBrick.VM = new ApeMetaDataPanelViewModel(selBlock);
      }
    }

    void RhinoDoc_BeginOpenDocument(object sender, DocumentOpenEventArgs e)
    {
      // A new document being opened, rather than merged, ends this panel, because it is tied to
      // one document serial number.
      if(!e.Merge)
      {
        this.Dispose();
      }
    }

    void CheckPreviouslySelectedBlocks()
    {
      // Only a single selection is restored here. A multiple selection stays on the no-selection
      // layout until the next selection event.
      if (ApeDocWatcher.SelectedDocObjects != null && ApeDocWatcher.SelectedDocObjects.Count == 1)
      {
        ElemAdapter = ApeDocWatcher.SelectedDocObjects[0].UIAdapter;
        selectedBlock = ApeDocWatcher.SelectedApeBlocks[0];

        IsScaleWrong = ApeDocWatcher.SelectedDocObjects[0].WronglyScaled;

        RefreshLayout();
      }
    }

    protected override void Dispose(bool disposing)
    {
      ApeDocWatcher.ObjectSelection -= RegisterSelection;
      ApeDocWatcher.DeselectAll -= RegisterDeselection;
      ApeDocWatcher.SelectMany -= RegisterMultipleSelection;
      ApeDynamicEditMonitor.OnActiveBlocksChange -= ApeDynamicEditMonitor_OnActiveBlocksChange;
      ApeDefinitionTable.Modified -= ApeDefinitionTable_OnModify;
      RhinoApp.Idle -= OnRhinoIdle;

      ApeDocObject.OnScaleChange -= ApeDocObject_OnScaleChange;

      // Besides the current adapter, the handler is removed from every loaded object's adapter, in
      // case it was added to one that is no longer current.
      if (ElemAdapter != null) ElemAdapter.AdapterChanged -= OnAdapterChanged;
      for (int i = 0; i < ApeObjectTable.Count; i++)
      {
        if (ApeObjectTable.Instance[i].Loaded)
          ApeObjectTable.Instance[i].UIAdapter.AdapterChanged -= OnAdapterChanged;
      }

      // Dispose can run twice, once from BeginOpenDocument and once from the host, so the base
      // call is guarded.
      if (!IsDisposed)
        base.Dispose(disposing);
    }

    void CheckForInputError()
    {
      // When there are several warning binders, the message of the last one is the one that stays.
      for (int i = 0; i < ElemAdapter.ControlBinders.Count; i++)
      {
        IControlBinder control = ElemAdapter.ControlBinders[i];
        if (control is WarningMessageBinder)
        {
          WarningInput = true;

          WarningMessageBinder message = (WarningMessageBinder)control;

          WarningInputMessage = message.Value;
        }
      }
    }

    public void CreateEtoLayout()
    {
      // The old plane display objects are switched off before the list is replaced. Otherwise they
      // would stay visible with no reference left to hide them.
      if(SelectedBlockPlaneDisplayObjects.Count != 0)
        HideBlockPlane();

      SelectedBlockPlaneDisplayObjects = Soltavex.Ape.Display.ShowBlockPlane.CreateBlockPlaneDisplay(selectedBlock);

      var overallLayout = new Splitter { SplitterWidth = 0, Orientation = Orientation.Vertical, FixedPanel = SplitterFixedPanel.Panel2 };

      // The TableChild we will put the body into
      var mainPanel = new TableLayout { Style = "HeaderTableLayout" };
      var header = new Label();

      var header_layout = new TableLayout();
      // More than one selected object gets a multiple-object body with a dropdown. Otherwise a
      // single-object body is built around ApeDocObject. In both cases the paused flag is passed
      // on so that editing starts disabled.
      if (SelectedBlocks.Count > 1)
      {
        var dropdown = new DropDown { Style = Style = "HeaderDropdown" };
        MultiSelectionDropDown = dropdown;

        Label header_label;
        if (solverPaused)
        {
          bricks = new ApePanelMiddleMultiple(SelectedBlocks, this, true);
          header_layout = ApePanelMiddleBase.CreateHeaderEto(this, false, true, true, out header_label, out Button licenseButton);
        }
        else
        {
          bricks = new ApePanelMiddleMultiple(SelectedBlocks, this, false);
          header_layout = ApePanelMiddleBase.CreateHeaderEto(this, false, false, true, out header_label, out Button licenseButton);
        }

        header = header_label;
      }
      else
      {
        Label header_label;
        if (solverPaused)
        {
          header_layout = ApePanelMiddleBase.CreateHeaderEto(this, false, true, false, out header_label, out Button licenseButton);
          bricks = new ApePanelMiddle(ApeDocObject, this, true);
        }
        else
        {
          header_layout = ApePanelMiddleBase.CreateHeaderEto(this, false, false, false, out header_label, out Button licenseButton);
          bricks = new ApePanelMiddle(ApeDocObject, this, false);
        }
        header = header_label;

        string docObjectName = "";

        if (ElemAdapter is IRhinoUIAdapter rhinoAdapter)
        {
          docObjectName = rhinoAdapter.GetDisplayName();
        }
        else
        {
          docObjectName = selectedBlock.InstanceDefinition.Name;
        }

        blockTitle = header;

        // A null display name falls back to the unnamed title. An empty name is shown as it is.
        if (docObjectName != null)
          blockTitle.Text = docObjectName;
        else
          blockTitle.Text = PromptMessages.etoPanelTitle_UnnamedSelection;
      }

      mainPanel.Rows.Add(new TableRow(new TableCell(header_layout, true)));

      mainPanel.Rows.Add(bricks);
      overallLayout.Panel1 = mainPanel;

      mainPanel = new TableLayout { Style = "HeaderTableLayout" };

      // Insert the mainpanel into the top
      mainPanel.Rows.Add(null);
      // Bottom panel
      mainPanel.Rows.Add(ApePanelMiddleBase.CreateFooter(ElemAdapter, true, SelectedBlocks));
      overallLayout.Panel2 = mainPanel;

      masterLayout = overallLayout;
      Content = masterLayout;
    }

    public void RegisterSelection(object sender, ApeSelectionEventArgs e)
    {
      if (e.SelectedObjects.Count() > 0)
      {
        if (e.SelectedObjects.Count() == 1)
        {
          // ClearAll removes the handler from the old adapter before the new one is stored.
          // RefreshLayout then adds it to the new one, so only one adapter is ever subscribed.
          ClearAll();

          ApeDocObject selectedApeObject = e.SelectedObjects[0];

          ElemAdapter = selectedApeObject.UIAdapter;
          selectedBlock = selectedApeObject.GetBlock();

          IsScaleWrong = selectedApeObject.WronglyScaled;

          ApeDocObject = selectedApeObject;

          RefreshLayout();
        }
        else
        {
          if (ElemAdapter != null) ElemAdapter.AdapterChanged -= OnAdapterChanged;
          ClearAll();

          List<IUIAdapter> allAdapters = new List<IUIAdapter>();
          var apeDocObjects = e.SelectedObjects;
          foreach (ApeDocObject adoc in apeDocObjects)
          {
            IUIAdapter adapter = adoc.UIAdapter;
            // A new selection made while paused inherits the pause, so its parts do not update
            // behind a panel that shows editing as disabled.
            if (solverPaused)
            {
              adapter.PauseUpdate = true;
            }

            allAdapters.Add(adapter);
          }

          SelectedBlocks = apeDocObjects.ToList();

          CreateEtoLayout();
        }
      }
    }

    public void RefreshLayout()
    {
      if (ElemAdapter == null)
        return;

      // Each call adds the handler again. Callers must remove it first, through ClearAll, or the
      // adapter fires twice.
      ElemAdapter.AdapterChanged += OnAdapterChanged;

      WarningScriptsNeverAllow = ApePlugInConfigSettings.ScriptingPolicy == ApeScriptingPolicy.NeverAllow;

      CreateEtoLayout();
    }

    void RegisterDeselection(object sender, ApeObjectDeselectAllEventArgs e)
    {
      if (ElemAdapter != null)
        ElemAdapter.AdapterChanged -= OnAdapterChanged;

        // While a dynamic edit preview is being displayed, the layout is kept so the edit can
        // finish. The handler is still removed.
        if (DynamicConduitDisplayer.CurrentDisplayedElement == null)
          ClearAll();
    }

    void RegisterMultipleSelection(object sender, ApeObjectSelectManyEventArgs e)
    {
      if (ElemAdapter != null) ElemAdapter.AdapterChanged -= OnAdapterChanged;
      ClearAll();

      List<IUIAdapter> allAdapters = new List<IUIAdapter>();
      var apeDocObjects = e.SelectedObjects;
      foreach (ApeDocObject adoc in apeDocObjects)
      {
        IUIAdapter adapter = adoc.UIAdapter;
        if (solverPaused)
        {
          adapter.PauseUpdate = true;
        }

        allAdapters.Add(adapter);
      }

      SelectedBlocks = apeDocObjects.ToList();

      CreateEtoLayout();
    }

    public void ClearAll()
    {
      if (IsDisposed)
        return;

      if (ElemAdapter != null) ElemAdapter.AdapterChanged -= OnAdapterChanged;
      ElemAdapter = null;
      bricks = null;
      etoBridges = null;
      bridgeGroups = null;

      SelectedBlocks.Clear();

      selectedBlock = null;
      ApeDocObject = null;

      // The return value is not used.
      SoltavexApePlugIn.Doc.Objects.MostRecentObject();
      // Clear all the controls (maybe there's a better way?)
      Content = noSelectionLayoutMaster;

      // With dynamic edit active, the no-selection title shows the count of active blocks, for
      // example "3 " followed by the multiple-selection text.
      if (ApeDynED.GetInstance() != null)
      {

        if (ApeDynED.CountActiveBlocks() > 0)
        {
          blockTitle.Text = ApeDynED.CountActiveBlocks().ToString() + " " + PromptMessages.etoPanelTitle_MultipleSelection;
        }
        else
          blockTitle.Text = PromptMessages.etoPanelTitle_NoSelection;
      }

      HideBlockPlane();

      // A fresh list is needed so that the next CreateEtoLayout does not hide objects that were
      // already disposed of.
      SelectedBlockPlaneDisplayObjects = new List<DisplayObject>();
    }

    void OnRhinoIdle(object sender, EventArgs e)
    {
      // The selection handler is removed for a single idle tick only and restored on the next one.
      // This swallows the selection event that clearing the dynamic preview causes.
      if (SelectionEventDeregistered)
      {
        ApeDocWatcher.ObjectSelection += RegisterSelection;
        SelectionEventDeregistered = false;
      }

      // The preview is only cleared once the slider is released, so dragging stays smooth. Adapter
      // changes held back during the drag are replayed here.
      if (!isSliderDragging && DynamicConduitDisplayer.CurrentDisplayedElement != null)
      {
        try
        {
          // When the definition has exactly one reference, the redraw that follows reselects that
          // instance. Its selection event is skipped so the layout is not rebuilt twice.
          if (selectedBlock.InstanceDefinition.GetReferences(1).Length == 1)
          {
            ApeDocWatcher.ObjectSelection -= RegisterSelection;
            SelectionEventDeregistered = true;
          }
        }
        finally
        {
          DynamicConduitDisplayer.ClearAndUpdate();
        }

        if (adapterChangedWhenSliderDragging)
        {
          CheckForInputError();
          if (WarningInput)
            HandleAdapterChange();
          adapterChangedWhenSliderDragging = false;
        }

        SoltavexApePlugIn.Doc.Views.Redraw();
      }

      // Licence changes are only flagged by the event and dealt with here on the UI idle loop. Any
      // failure is dropped so the flag is always reset.
      if (licenseChanged)
      {
        try
        {
          HandleAdapterChange();

          if (noSelectionLicenseButton != null)
          {
            noSelectionLicenseButton.Text = ApePanelMiddleBase.GetButtonNameFromLicenseMode(SoltavexApePlugIn.ApeLicense.Mode);
          }
        }
        catch { }
        finally
        {
          licenseChanged = false;
        }
      }
    }

    void OnAdapterChanged(object sender, EventArgs e)
    {
      // During a drag a rebuild would replace the slider being dragged, so the change is only
      // recorded.
      if (isSliderDragging)
      {
        adapterChangedWhenSliderDragging = true;
        return;
      }

      HandleAdapterChange();
    }

    private void SoltavexApePlugIn_LicenseChange(object sender, OnLicenseChangeEventArgs e)
    {
      licenseChanged = true;
    }

    private void ApeDocObject_OnScaleChange(object sender, ApeDocObjectScaleChangeEventArgs e)
    {
      IsScaleWrong = e.WrongScale;

      HandleAdapterChange();
    }

    void HandleAdapterChange()
    {
      // Clear the UI
      IUIAdapter elemAdapter = ElemAdapter;
      InstanceObject instance = selectedBlock;

      ClearAll();

      if (elemAdapter is IRhinoUIAdapter rhinoUIAdapter)
      {
        // When the referenced object has been deleted, the panel is left cleared instead of being
        // rebuilt for it.
        if (rhinoUIAdapter.ReferencedObject == null)
          return;
      }

      ElemAdapter = elemAdapter;
      selectedBlock = instance;

      if (instance != null)
        ApeDocObject = ApeObjectTable.GetFromBlockId(instance.Id);

      // Create new UI
      RefreshLayout();
    }

    private void ApeDynamicEditMonitor_OnActiveBlocksChange(object sender, EventArgs e)
    {
      if(ApeDynED.GetInstance() != null)
      {
        if (ApeDynED.CountActiveBlocks() > 0)
        {
          blockTitle.Text = ApeDynED.CountActiveBlocks().ToString() + " " + PromptMessages.etoPanelTitle_MultipleSelection;
        }
        else
          blockTitle.Text = PromptMessages.etoPanelTitle_NoSelection;
      }
    }

    public RelayCommand ToggleExpandStateCommand
    {
      get
      {
        return new RelayCommand(ToggleExpandState);
      }
    }

    void ToggleExpandState()
    {
      if (bricks == null) return;

      try
      {
        bricks.ChangeExpandedStateForAll();
      }
      catch
      {

      }
    }

    public RelayCommand OpenOptionsPageCommand
    {
      get
      {
        return new RelayCommand(OpenOptionsPage);
      }
    }

    void OpenOptionsPage()
    {
      RhinoApp.RunScript("_OptionsPage AdaptiveParts Enter", false);
    }

    public RelayCommand ExportPartFileCommand
    {
      get
      {
        return new RelayCommand(ExportPartFile);
      }
    }

    void ExportPartFile()
    {
      RhinoApp.RunScript("_apeExportPart", false);
    }

    public RelayCommand ToggleSolverStatusCommand
    {
      get
      {
        return new RelayCommand(ToggleSolverStatus);
      }
    }

    void ToggleSolverStatus()
    {
      solverPaused = !solverPaused;

      // The flag is flipped before this call, so bricks gets the new state. It throws when nothing
      // is selected, because bricks is null.
      bricks.ToggleEditingEnabled(solverPaused);

      if (solverPaused)
      {
        if (SelectedBlocks.Count > 0)
        {
          foreach (ApeDocObject apeDoc in SelectedBlocks)
          {
            apeDoc.UIAdapter.PauseUpdate = true;
          }
        }
        else
        {
          // With a single selection SelectedBlocks is empty, so the pause is set on ElemAdapter
          // instead.
          ElemAdapter.PauseUpdate = true;
        }

        bricks.BackgroundColor = UIStyles.EDITING_DISABLED_COLOR;
      }
      else
      {
        if (SelectedBlocks.Count > 0)
        {
          foreach (ApeDocObject apeDoc in SelectedBlocks)
          {
            apeDoc.UIAdapter.PauseUpdate = false;
            // Changes made while paused are only applied now, with one Modify call and a redraw
            // for each adapter that has a pending update.
            if (apeDoc.UIAdapter.PendingUpdate)
            {
              ApeDefinitionTable.Modify(apeDoc.UIAdapter, false, true);
              RhinoDoc.ActiveDoc.Views.Redraw();
            }

          }
        }
        else
        {
          ElemAdapter.PauseUpdate = false;
          if (ElemAdapter.PendingUpdate)
          {
            ApeDefinitionTable.Modify(ElemAdapter, false, true);
            RhinoDoc.ActiveDoc.Views.Redraw();
          }
        }
      }
    }

    public RelayCommand ToggleDynamicEditCommand
    {
      get
      {
        return new RelayCommand(ExecuteDynamicEditToggle);
      }
    }

    void ExecuteDynamicEditToggle()
    {
      ApeDynamicEditGet.EditBlockETOTrigger();
    }

    public RelayCommand HighlightObjectCommand
    {
      get
      {
        return new RelayCommand(HighlightObject);
      }
    }

    void HighlightObject()
    {
      if (bricks == null) return;

      EnableHighlighting();
    }

    void EnableHighlighting()
    {
      // The state of the first selected block decides the action for all selected blocks. Any
      // other highlight value does nothing.
      if (selectedBlock.IsHighlighted(false) == 0)
      {
        foreach (var item in ApeDocWatcher.SelectedDocObjects)
        {
          item.GetBlock().Highlight(true);
        }
        RhinoDoc.ActiveDoc.Views.Redraw();
      }
      else if (selectedBlock.IsHighlighted(false) == 1)
      {
        foreach (var item in ApeDocWatcher.SelectedDocObjects)
        {
          item.GetBlock().Highlight(false);
        }
        RhinoDoc.ActiveDoc.Views.Redraw();
      }
    }

    internal void ShowBlockPlane()
    {
      foreach (var displayObject in SelectedBlockPlaneDisplayObjects)
        displayObject.Enabled = true;

      // The redraw goes to the panel's own document, looked up by its serial number, not to the
      // active one.
      RhinoDoc.FromRuntimeSerialNumber(m_document_sn).Views.Redraw();
    }

    internal void HideBlockPlane()
    {
      foreach (var displayObject in SelectedBlockPlaneDisplayObjects)
        displayObject.Enabled = false;

      RhinoDoc.FromRuntimeSerialNumber(m_document_sn).Views.Redraw();
    }

    public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
    {
    }

    public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
    {
    }

    public void PanelClosing(uint documentSerialNumber, bool onCloseDocument)
    {
    }
  }
}
