/*
 * Shows the active Rhino document's block definitions in a sortable, filterable grid and selects
 * their instances in the document. allBlocks holds the full list rebuilt by RefreshList. The
 * grid's DataStore may be a filtered, sorted or drag-reordered collection produced by
 * FindBlocksByName, AscendingOrder, DescendingOrder or the drop handler. The search box text
 * drives filtering in almost every handler, and several checks treat the literal placeholder "Type
 * to filter blocks..." like an empty box. Rhino document events either refresh directly or set
 * flags that the idle handler acts on. Most handlers wrap their work in a catch-all that closes
 * the window.
 */
using Eto.Drawing;
using Eto.Forms;
using Soltavex.CommonUtils;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Point = Eto.Drawing.Point;
using Size = Eto.Drawing.Size;

namespace Soltavex.Acapulco.EtoForms
{
    /// <summary>
    /// Eto.Forms window that manages the block definitions of the active Rhino document
    /// </summary>
    [Guid("06D50230-3A55-44E7-800C-4B5344CB40F1")]
    public class BlockManagerDialog : Form
    {
        /// <summary>
        /// Minimum distance in pixels the pointer must move from the press point, with the primary
        /// button held, before a row drag starts. With 4, a move from (10,10) to (13,12) covers
        /// about 3.6 and does not start a drag.
        /// </summary>
        static readonly int g_drag_offset = 4;
        /// <summary>
        /// Key under which the dragged row indexes are stored in the DataObject. Drag enter, over
        /// and drop only react to data carrying this same key, so drags from other sources are
        /// ignored.
        /// </summary>
        static readonly string g_drag_type = typeof(BlockManagerDialog).FullName;
        /// <summary>
        /// Pointer location of the last press in the grid, or null once the button is released. The
        /// move handler only starts a drag while this holds a value.
        /// </summary>
        PointF? mousedown_point;
        /// <summary>
        /// Set once a drag has started so further moves during the same press don't start another.
        /// Cleared on each press and release.
        /// </summary>
        bool dragginBool;
        /// <summary>
        /// Counts header clicks across all columns. An even count sorts descending and an odd count
        /// ascending, so the first click on any header gives descending order, and the parity
        /// carries over when the user switches to another column.
        /// </summary>
        int clicksCounter;

        /// <summary>
        /// When checked, the select button also selects the references returned by GetReferences(1)
        /// for rows with a nonzero Nested count. When unchecked, those rows only change the status
        /// message.
        /// </summary>
        CheckBox enableParentBlockSel;
        TextBox searchBlockBox;
        private Button SelectionButton;
        private Button CSVButton;
        private Button refreshButton;
        /// <summary>
        /// Status line under the search box. It is readonly, so it is built in the constructor
        /// before CreateLayout places it.
        /// </summary>
        private readonly Label ErrorMessages;

        /// <summary>
        /// Caption above the grid, switched between "Block Definitions :" and "Block Definitions
        /// filtered :" by the filter and select handlers.
        /// </summary>
        readonly Label GridViewTitle;
        GridView blocksDataGridView;
        /// <summary>
        /// Full unfiltered list of blocks. RefreshList replaces it with a new collection, while
        /// filtering and sorting build separate collections for the grid.
        /// </summary>
        ObservableCollection<BlockProperties> allBlocks;

        /// <summary>
        /// Set by the Rhino object add, delete and undelete events, and cleared by the idle handler
        /// once it has rebuilt the list.
        /// </summary>
        bool ObjectTableModified;
        /// <summary>
        /// Set when the instance definition table changes. Only the idle handler acts on it, so
        /// block table edits reach the grid on the next idle while the filter box is empty or holds
        /// the placeholder.
        /// </summary>
        bool BlockTableModified;

        /// <summary>
        /// Initializes a new instance of <see cref="BlockManagerDialog"/> class with a collection of defined blocks
        /// </summary>
        /// <param name="blocks"></param>
        public BlockManagerDialog(ObservableCollection<BlockProperties> blocks)
        {
            // Both readonly labels must exist before CreateLayout runs, because the layout adds
            // them as rows.
            ErrorMessages = new Label
            {
                Text = " ",
                Width = 100,
                Height = 20,
                Font = new Eto.Drawing.Font(Eto.Drawing.FontFamilies.Cursive, 8, Eto.Drawing.FontStyle.Italic),
            };
            GridViewTitle = new Label()
            {
                Text = "Block Definitions :",
                Width = 100,
                Height = 20,
            };
            Resizable = true;
            Title = AcapulcoPlugIn.Instance.Name + " Block Manager";
            // The passed collection is used as is, so the grid created in CreateLayout shows it
            // until the first refresh replaces it.
            allBlocks = blocks;
            Size = new Size(650, 550);
            // CreateLayout must run before RegisterRhinoEvents. That method subscribes to the
            // search box and buttons that CreateLayout creates, and swapping the two calls would
            // dereference null fields.
            Content = CreateLayout();
            RegisterRhinoEvents();
        }
        /// <summary>
        /// Creates the main table layout of the dialogbox
        /// </summary>
        /// <returns><see cref="TableLayout"/></returns>
        private TableLayout CreateLayout()
        {
            enableParentBlockSel = new CheckBox() { Text = "Enable selecting parent blocks for nested blocks.", Checked = false };
            var searchBoxLabel = new Label { Text = "Filter blocks by name:", Width = 100, Height = 20 };
            // The box starts with gray placeholder text. Handlers compare against this exact
            // string, so changing it here means changing every check of "Type to filter blocks..."
            // as well.
            searchBlockBox = new TextBox() { Text = "Type to filter blocks...", Width = 100, Height = 25, TextColor = Colors.Gray };
            SelectionButton = new Button() { Text = "Select", Width = 90, Height = 30 };
            CSVButton = new Button() { Text = "Export to CSV", Width = 90, Height = 30 };
            refreshButton = new Button() { Text = "Refresh List", Width = 90, Height = 30 };
            // Builds the grid and assigns blocksDataGridView, which the layout below and most
            // handlers depend on.
            GridView grid = CreateGridTableRow();

            // The top section stacks the filter label, the search box scaled to full width, the
            // status line and the grid caption.
            TableLayout label_box = new TableLayout()
            {
                Padding = new Padding(0),
                Spacing = new Size(5, 5),
                Rows = { new TableRow(searchBoxLabel),
                         new TableRow(new TableCell(searchBlockBox,true)),
                        new TableRow(ErrorMessages),
                         new TableRow(GridViewTitle),
                }
            };

            TableLayout okayButtonTable = new TableLayout()
            {
                Padding = new Padding(0),
                Spacing = new Size(5, 10),
                Rows =
            {
                new TableRow(SelectionButton),
                new TableRow(CSVButton),
                new TableRow(refreshButton),
                new TableRow(),
            }
            };

            // Wraps the grid in its own table with a height-scaling row so the grid grows with the
            // window.
            TableLayout tableRow = new TableLayout()
            {

                Padding = new Padding(0),
                Spacing = new Size(5, 10),
                Rows =
                    {
                        new TableRow((TableCell)grid){ScaleHeight = true,},
                new TableRow(),
                    },
            };


            // In the outer layout, the grid cell scales horizontally and its row scales
            // vertically, while the button column keeps its size. The parent-selection checkbox
            // sits below them.
            var layout = new TableLayout()
            {
                Padding = new Padding(15),
                Spacing = new Size(10, 10),
                Rows =
                {
                    new TableRow(label_box),
                    new TableRow(new TableCell(tableRow,true),new TableCell(okayButtonTable,false)) {ScaleHeight = true},
                    new TableRow(),
                    new TableRow(new TableCell(enableParentBlockSel)),
                    new TableRow()
                }
            };


            return layout;
        }

        /// <summary>
        /// Builds the grid bound to allBlocks, adds the six columns and wires the header, mouse,
        /// drag and cell-click events.
        /// </summary>
        private GridView CreateGridTableRow()
        {
            // create the data grid view
            blocksDataGridView = new GridView
            {
                ShowHeader = true,
                RowHeight = 20,
                AllowMultipleSelection = true,
                AllowColumnReordering = true,
                Size = new Size(200, 350),
                DataStore = allBlocks,
            };


            // Column order matters: the index of a clicked column in Columns (0 Name through 5
            // Path) is what AscendingOrder and DescendingOrder switch on. Adding or moving a
            // column requires matching changes there.
            var column = new GridColumn
            {
                HeaderText = "Name",
                Resizable = true,
                Sortable = true,
                AutoSize = true,
                Editable = true,
                DataCell = new TextBoxCell { Binding = Binding.Property<BlockProperties, string>(c => c.BlockNameTxt) },
            };
            // Count, Nested and TopLevel are bound as strings. The select handlers parse Nested
            // and TopLevel with int.Parse, and sorting compares them as text.
            var column1 = new GridColumn
            {
                HeaderText = "Count",
                Resizable = true,
                Sortable = true,
                AutoSize = true,
                DataCell = new TextBoxCell { Binding = Binding.Property<BlockProperties, string>(c => c.Count) },
            };
            var column2 = new GridColumn
            {
                HeaderText = "Nested",
                Resizable = true,
                Sortable = true,
                Width = 5,
                AutoSize = true,
                DataCell = new TextBoxCell { Binding = Binding.Property<BlockProperties, string>(c => c.Nested) },
            };
            var column3 = new GridColumn
            {
                HeaderText = "Top Level",
                Resizable = true,
                Sortable = true,
                Width = 5,
                AutoSize = true,
                DataCell = new TextBoxCell { Binding = Binding.Property<BlockProperties, string>(c => c.TopLevel) },
            };
            var column4 = new GridColumn
            {
                HeaderText = "Status",
                Resizable = true,
                Sortable = true,
                AutoSize = true,
                Editable = true,
                DataCell = new TextBoxCell { Binding = Binding.Property<BlockProperties, string>(c => c.Status) },
            };
            var column5 = new GridColumn
            {
                HeaderText = "Path",
                Resizable = true,
                Sortable = true,
                Width = 5,
                AutoSize = true,
                DataCell = new TextBoxCell { Binding = Binding.Property<BlockProperties, string>(c => c.Path) },
            };


            // Added in the 0 to 5 order that the sort helpers and CreateCsvData's header follow.
            blocksDataGridView.Columns.Add(column);
            blocksDataGridView.Columns.Add(column1);
            blocksDataGridView.Columns.Add(column2);
            blocksDataGridView.Columns.Add(column3);
            blocksDataGridView.Columns.Add(column4);
            blocksDataGridView.Columns.Add(column5);

            Log.Information("GridView was created...");
            blocksDataGridView.ColumnHeaderClick += OnColumnHeaderClick;
            blocksDataGridView.MouseDown += OnGridViewMouseDown;
            blocksDataGridView.MouseMove += OnGridViewMouseMove;
            blocksDataGridView.MouseUp += OnGridViewMouseUp;
            blocksDataGridView.DragEnter += OnGridViewDragEnter;
            blocksDataGridView.DragOver += OnGridViewDragOver;
            blocksDataGridView.DragDrop += OnGridViewDragDrop;
            // A click in any grid cell restores the search box placeholder when the box is empty.
            blocksDataGridView.CellClick += DefaultText;
            return blocksDataGridView;
        }
        /// <summary>
        /// Wires the search box and button handlers and subscribes to Rhino's static document and
        /// idle events. The three object events share one handler.
        /// </summary>
        private void RegisterRhinoEvents()
        {
            searchBlockBox.MouseDown += CleanText;
            searchBlockBox.TextChanged += UpdateGridView;
            SelectionButton.Click += SelectButton;
            CSVButton.Click += ExportCsvButton;
            refreshButton.Click += RefreshListButton;
            // Block table changes only set a flag, whereas object add, delete and undelete refresh
            // immediately and also set a flag.
            RhinoDoc.InstanceDefinitionTableEvent += OnInstanceDefinitionTableChange;
            RhinoDoc.AddRhinoObject += OnAddOrDeleteRhinoObject;
            RhinoDoc.DeleteRhinoObject += OnAddOrDeleteRhinoObject;
            RhinoDoc.UndeleteRhinoObject += OnAddOrDeleteRhinoObject;
            RhinoApp.Idle += OnIdle;
        }
        /// <summary>
        /// This function updates the GridView with current blocks on exisiting document.
        /// </summary>
        private void RefreshList()
        {
            // Any failure here, such as there being no active document, closes the window.
            try
            {
                List<InstanceDefinition> listOfBlocks = RhinoDoc.ActiveDoc.InstanceDefinitions.ToList();
                ObservableCollection<BlockProperties> temp = new ObservableCollection<BlockProperties>();
                Log.Information($"Collecting new blocks from drawing...");

                for (int i = 0; i < listOfBlocks.Count; i++)//Loop to put all the blocks in the drawing into a list
                {
                    // Definitions flagged IsDeleted or IsReference are left out, so they never
                    // appear in the grid, the CSV or the selection loops.
                    if (!listOfBlocks[i].IsDeleted && !listOfBlocks[i].IsReference)
                    {
                        BlockProperties componentView = new BlockProperties(listOfBlocks[i]);
                        temp.Add(componentView);
                    }
                }
                allBlocks = temp;
                // The placeholder counts as no filter here. When a real filter matches nothing,
                // FindBlocksByName returns the full list with found false, and the grid's
                // DataStore is left as it was.
                if (!string.IsNullOrEmpty(searchBlockBox.Text) && searchBlockBox.Text != "Type to filter blocks...")
                {
                    ObservableCollection<BlockProperties> results = FindBlocksByName(searchBlockBox.Text, temp, out bool found);//Will find if any blocks exisit that match filters
                    if (found) { blocksDataGridView.DataStore = results; }//Create new list of the blocks that are found to print in the grid
                }
                else
                {
                    allBlocks = temp;
                    blocksDataGridView.DataStore = temp;
                }
            }
            catch
            {
                Close();
            }
        }

        /// <summary>
        /// Puts the gray placeholder back and clears the status line when the search box is empty
        /// and the user clicks a grid cell.
        /// </summary>
        private void DefaultText(object sender, MouseEventArgs e)
        {
            try
            {
                if (searchBlockBox.Text == "")
                {
                    searchBlockBox.Text = "Type to filter blocks...";
                    searchBlockBox.TextColor = Colors.Gray;
                    ErrorMessages.Text = "";
                }
            }
            catch
            {
                Close();
            }
        }
        /// <summary>
        /// Pressing the mouse in the search box while it shows the placeholder empties the box and
        /// clears the status line, the grid selection and the filtered caption, so typing starts
        /// from a blank filter.
        /// </summary>
        private void CleanText(object sender, MouseEventArgs e)
        {
            try
            {

                if (searchBlockBox.Text == "Type to filter blocks...")
                {
                    searchBlockBox.Text = "";
                    ErrorMessages.Text = "";
                    blocksDataGridView.UnselectAll();
                    GridViewTitle.Text = "Block Definitions :";
                }
            }
            catch
            {
                Close();
            }
        }
        /// <summary>
        /// Refilters allBlocks on every text change. Because FindBlocksByName returns the full list
        /// when nothing matches, the grid never goes empty; instead the text turns red and "Block
        /// name not found" shows. An empty box matches every name, so found is true whenever blocks
        /// exist: the caption is first set to filtered and then reset by the last check.
        /// </summary>
        private void UpdateGridView(object sender, EventArgs e)
        {
            try
            {
                // Selection is cleared both before and after the DataStore is replaced, so no row
                // stays selected across the change of collection.
                blocksDataGridView.UnselectAll();
                ObservableCollection<BlockProperties> results = FindBlocksByName(searchBlockBox.Text, allBlocks, out bool found);
                blocksDataGridView.DataStore = results;
                blocksDataGridView.UnselectAll();
                if (found)
                {
                    searchBlockBox.TextColor = Colors.Black;
                    ErrorMessages.Text = " ";
                    GridViewTitle.Text = "Block Definitions filtered :";
                }
                if (!found && !string.IsNullOrEmpty(searchBlockBox.Text))
                {
                    GridViewTitle.Text = "Block Definitions :";
                    ErrorMessages.Text = "Block name not found";
                    searchBlockBox.TextColor = Colors.Red;
                }
                if (string.IsNullOrEmpty(searchBlockBox.Text))
                {
                    GridViewTitle.Text = "Block Definitions :";
                }
            }
            catch
            {
                Close();
            }
        }

        /// <summary>
        /// Builds the rows for export: a header row with the six column captions, then one row per
        /// block in collection order with the same six string properties. An empty collection
        /// yields only the header. For example, one block "Door" with Count "3" adds a row starting
        /// "Door", "3".
        /// </summary>
        public static List<List<string>> CreateCsvData(ObservableCollection<BlockProperties> blocks)
        {
            List<List<string>> dataToWrite = new List<List<string>>();
            List<string> header = new List<string>(new string[] { "Name", "Count", "Nested", "Top Level", "Status", "Path" });
            dataToWrite.Add(header);
            foreach (BlockProperties block in blocks)
            {
                string name = block.BlockNameTxt;
                string count = block.Count;
                string nested = block.Nested;
                string topLevel = block.TopLevel;
                string status = block.Status;
                string path = block.Path;
                header = new List<string>(new string[] { name, count, nested, topLevel, status, path });
                dataToWrite.Add(header);
            }
            return dataToWrite;
        }
        /// <summary>
        /// Creates CSV files.
        /// </summary>
        ///<param name="dataToWrite"> List of strings that will be written on the document.</param>
        ///<param name="fileDirectory">Path of the file.</param>
        ///<param name="delimiter">What type of delimiter to use example:(",",";",":)</param> 
        public static bool ExportToCsv(List<List<string>> dataToWrite, string fileDirectory, string delimiter = ",")
        {
            // Writes only when the active document has a name; otherwise it shows a message and
            // writes nothing. Each row becomes a line of cells joined by the delimiter, with none
            // after the last cell and no quoting, so rows ["a","b"] and ["c","d"] with "," give
            // lines "a,b" and "c,d". Write errors appear in a message box rather than being
            // thrown. The method returns true on every path, including when nothing was written.
            if (RhinoDoc.ActiveDoc.Name != null)
            {
                StringBuilder csv = new StringBuilder();
                for (int i = 0; i < dataToWrite.Count; i++)
                {
                    string sRow = "";
                    for (int j = 0; j < dataToWrite[i].Count; j++)
                    {
                        string s = dataToWrite[i][j];
                        if (j < dataToWrite[i].Count - 1)
                        {
                            sRow = sRow + s + delimiter;
                        }
                        else
                        {
                            sRow += s;
                        }
                    }
                    // AppendLine ends every row, including the last, with the platform newline.
                    csv.AppendLine(sRow);
                }
                try
                {
                    File.WriteAllText(fileDirectory, csv.ToString());
                }

                catch (Exception e)
                {
                    MessageBox.Show(e.Message, MessageBoxType.Information);//Error messages if failed.

                }
            }
            else
            {
                MessageBox.Show("Save Rhino file before exporting to CSV", "Error", MessageBoxType.Information);//Error messages if failed.
            }
            return true;
        }

        /// <summary>
        /// Refreshes first so sorting starts from the current document list rather than from grid
        /// contents that were already filtered or sorted. It then applies the filter text and sorts
        /// by the clicked column's index. The sorted collection only goes to the grid; allBlocks
        /// keeps document order, so the next refresh, filter change or idle rebuild drops the sort.
        /// </summary>
        private void OnColumnHeaderClick(object sender, GridColumnEventArgs e)
        {

            RefreshList();//Refresh every time the column is clicked so it will not filter the already filtered blocks
            try
            {
                ObservableCollection<BlockProperties> data = FindBlocksByName(searchBlockBox.Text, allBlocks, out bool found);
                int columnindex = blocksDataGridView.Columns.IndexOf(e.Column);
                if (clicksCounter % 2 == 0)
                {
                    data = DescendingOrder(data, columnindex);
                    blocksDataGridView.DataStore = DescendingOrder(data, columnindex);
                }

                else
                {
                    data = AscendingOrder(data, columnindex);
                    blocksDataGridView.DataStore = AscendingOrder(data, columnindex);
                }

                clicksCounter++;
            }
            catch
            {
                Close();
            }
        }
        /// <summary>
        /// Rebuilds the list and then filters it again with the current text. The condition holds
        /// for any text, since an empty box fails the first test but passes the second, so
        /// filtering always runs. With the placeholder in the box, FindBlocksByName returns the
        /// full list unless a block name contains the placeholder text.
        /// </summary>
        private void RefreshListButton(object sender, EventArgs e)
        {
            try
            {
                RefreshList();
                if (!string.IsNullOrEmpty(searchBlockBox.Text) || searchBlockBox.Text != "Type to filter blocks...")//Filter new list if searchbox is not empty
                {
                    ObservableCollection<BlockProperties> results = FindBlocksByName(searchBlockBox.Text, allBlocks, out bool found);
                    blocksDataGridView.DataStore = results;
                }

            }
            catch { Close(); }
        }
        /// <summary>
        /// Asks for a file path and exports allBlocks, the full list, so the file ignores the
        /// grid's current filter, sort and drag order. Writing goes through CsvExporter.ExportToCsv
        /// rather than the static method in this class. Its exceptions are logged and shown, an
        /// unsaved document with a null Name gets a message instead, and cancelling the save dialog
        /// does nothing.
        /// </summary>
        private void ExportCsvButton(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog saveCsv = new SaveFileDialog
                {
                    Title = "Export to CSV",
                    FileName = "block list",
                    Filters =
                {
                    new FileFilter("CSV UTF - 8(Comma delimited)", new string[]{ ".csv" })
                }
                };
                if (saveCsv.ShowDialog(Parent) == DialogResult.Ok)
                {
                    string path = saveCsv.FileName;
                    List<List<string>> dataToCsv = CreateCsvData(allBlocks);
                    if (RhinoDoc.ActiveDoc.Name != null)
                    {
                        try
                        {
                            CsvExporter.ExportToCsv(dataToCsv, path, ",");
                        }
                        catch (Exception ex)
                        {
                            Serilog.Log.Error($"Error writing CSV file\n" + ex.Message);
                            MessageBox.Show("Error writing CSV file\n" + ex.Message, MessageBoxType.Information);//Error messages if failed.
                        }
                    }
                    else
                    {
                        MessageBox.Show("Save Rhino file before exporting to CSV", "Error", MessageBoxType.Information);//Error messages if failed.
                    }

                }
            }
            catch
            {
                Close();
            }
        }
        /// <summary>
        /// Key handler that refilters the grid and clears the document selection, then acts only
        /// while G is held. With an empty box it resets the labels. With text, each matching row
        /// has its GetReferences(0) objects selected when TopLevel is nonzero and its
        /// GetReferences(1) objects selected when Nested is nonzero, without consulting the
        /// checkbox. When nothing matches, "Block is not found" shows in red.
        /// </summary>
        private void SelectButtonEnter(object sender, KeyEventArgs e)
        {
            try
            {

                ObservableCollection<BlockProperties> results = FindBlocksByName(searchBlockBox.Text, allBlocks, out bool found);
                blocksDataGridView.DataStore = results;
                RhinoDoc.ActiveDoc.Objects.UnselectAll();

                if (e.IsKeyDown(Keys.G))
                {
                    if (string.IsNullOrEmpty(searchBlockBox.Text))
                    {
                        searchBlockBox.TextColor = Colors.Black;
                        ErrorMessages.Text = " ";
                        GridViewTitle.Text = "Block Definitions :";
                    }
                    else
                    {
                        RhinoDoc.ActiveDoc.Objects.UnselectAll();
                        searchBlockBox.TextColor = Colors.Black;
                        ErrorMessages.Text = " ";
                        GridViewTitle.Text = "Block Definitions :";
                        if (found)
                        {
                            searchBlockBox.TextColor = Colors.Black;
                            GridViewTitle.Text = "Block Definitions filtered :";
                            foreach (BlockProperties item in results)//filter selection in searchBlockBox.Text
                            {
                                string itemname = item.BlockNameTxt;
                                InstanceDefinition defBlock = RhinoDoc.ActiveDoc.InstanceDefinitions.Find(itemname);
                                var temp = defBlock.GetReferences(0);
                                // A TopLevel or Nested value that int.Parse rejects, or a name
                                // that Find cannot resolve, throws, and the catch closes the
                                // window.
                                if (int.Parse(item.TopLevel) != 0)
                                {
                                    temp = defBlock.GetReferences(0);
                                    for (int i = 0; i < temp.Length; i++)
                                    {
                                        RhinoDoc.ActiveDoc.Objects.Select(temp[i].Id, true);
                                    }
                                }
                                if (int.Parse(item.Nested) != 0)
                                {
                                    ErrorMessages.Text = "Only top level blocks were selected.";
                                    temp = defBlock.GetReferences(1);
                                    for (int i = 0; i < temp.Length; i++)
                                    {
                                        RhinoDoc.ActiveDoc.Objects.Select(temp[i].Id, true);
                                    }
                                }

                            }
                        }
                        else//doesnt exist
                        {
                            searchBlockBox.TextColor = Colors.Red;
                            ErrorMessages.Text = "Block is not found";
                            GridViewTitle.Text = "Block Definitions :";
                            RhinoDoc.ActiveDoc.Objects.UnselectAll();
                            RhinoDoc.ActiveDoc.Views.Redraw();
                        }
                    }

                    RhinoDoc.ActiveDoc.Views.Redraw();
                }
            }
            catch
            {
                Close();
            }
        }
        /// <summary>
        /// Selects document objects for blocks in one of three ways, depending on the search box
        /// and the grid selection. With an empty box or the placeholder and no grid rows selected,
        /// every row of the refiltered list is used. When grid rows are selected, only those rows
        /// are used. With real filter text and no rows selected, every matching row is used, or
        /// "Block is not found" appears when none match.
        /// </summary>
        private void SelectButton(object sender, EventArgs e)
        {
            try
            {
                // The grid selection is copied first, before the DataStore is replaced on the
                // following lines, so the rows the user picked are the ones used later.
                IEnumerable<object> selection = blocksDataGridView.SelectedItems.ToList();
                ObservableCollection<BlockProperties> results = FindBlocksByName(searchBlockBox.Text, allBlocks, out bool found);
                blocksDataGridView.DataStore = results;
                // Clearing the document selection means only the blocks chosen in this click end
                // up selected.
                RhinoDoc.ActiveDoc.Objects.UnselectAll();
                InstanceObject[] temp; // defintion of an array that holds geometry information of the block definitions

                // With no filter and no grid selection, every row of results is used. With an
                // empty box every name matches, and with the placeholder results is normally the
                // full list, because FindBlocksByName falls back to it.
                if (string.IsNullOrEmpty(searchBlockBox.Text) || searchBlockBox.Text == "Type to filter blocks...")//Searching blocks but textbox is empty
                {
                    if (selection.Count() == 0)
                    {
                        GridViewTitle.Text = "Block Definitions :";
                        searchBlockBox.TextColor = Colors.Black;
                        ErrorMessages.Text = " ";
                        //If filter is empty and nothing is selected in the gridview - selects the blocks of every row.
                        foreach (BlockProperties item in results)
                        {
                            string itemname = item.BlockNameTxt;
                            InstanceDefinition defBlock = RhinoDoc.ActiveDoc.InstanceDefinitions.Find(itemname);
                            // Cleared for every row, so after the loop the status shows only the
                            // outcome for the last row: empty when its Nested count is zero,
                            // otherwise one of the two nested messages.
                            ErrorMessages.Text = "";
                            // For each row, objects from GetReferences(0) are selected when
                            // TopLevel is nonzero. Objects from GetReferences(1) are added only
                            // when Nested is nonzero and the checkbox is checked. Non-integer
                            // counts or a name unknown to Find throw and close the window.
                            if (int.Parse(item.TopLevel) != 0)
                            {
                                temp = defBlock.GetReferences(0);
                                for (int i = 0; i < temp.Length; i++)
                                {
                                    //selects the top level blocks from the gridview 
                                    RhinoDoc.ActiveDoc.Objects.Select(temp[i].Id, true);

                                }
                            }
                            if (int.Parse(item.Nested) != 0)
                            {
                                var test = enableParentBlockSel.Checked;
                                if (test == true)
                                {
                                    ErrorMessages.Text = "Top level and nested blocks were selected.";
                                    temp = defBlock.GetReferences(1);
                                    for (int i = 0; i < temp.Length; i++)
                                    {
                                        //selects the parent blocks of the nested blocks
                                        RhinoDoc.ActiveDoc.Objects.Select(temp[i].Id, true);
                                    }
                                }
                                else
                                {
                                    ErrorMessages.Text = "Only top level blocks were selected.";
                                }
                            }

                        }
                        RhinoDoc.ActiveDoc.Views.Redraw();
                    }

                }
                //Selecting index when searchBlockBox is not empty
                if (string.IsNullOrEmpty(searchBlockBox.Text) || searchBlockBox.Text == "Type to filter blocks..." || selection.Count() != 0)
                {
                    //selects the blocks of the rows selected in the grid - Multi-selection is possible
                    GridViewTitle.Text = "Block Definitions :";
                    if (searchBlockBox.Text == "Type to filter blocks...")
                    {
                        searchBlockBox.TextColor = Colors.Gray;
                    }
                    ErrorMessages.Text = " ";
                    // This loop runs whenever the box is empty or holds the placeholder, even
                    // right after the branch above; in that case selection is empty, so nothing
                    // more happens. With filter text it runs only when rows are selected in the
                    // grid. Each selected row follows the same TopLevel, Nested and checkbox
                    // rules.
                    foreach (BlockProperties item in selection)
                    {
                        string itemname = item.BlockNameTxt;
                        InstanceDefinition defBlock = RhinoDoc.ActiveDoc.InstanceDefinitions.Find(itemname);
                        if (int.Parse(item.TopLevel) != 0)
                        {
                            temp = defBlock.GetReferences(0);
                            for (int i = 0; i < temp.Length; i++)
                            {
                                //selects the top level blocks from the gridview 
                                RhinoDoc.ActiveDoc.Objects.Select(temp[i].Id, true);

                            }
                        }
                        if (int.Parse(item.Nested) != 0)
                        {
                            var test = enableParentBlockSel.Checked;
                            if (test == true)
                            {
                                ErrorMessages.Text = "Top level and nested blocks were selected.";
                                temp = defBlock.GetReferences(1);
                                for (int i = 0; i < temp.Length; i++)
                                {
                                    //selects the parent blocks of the nested blocks
                                    RhinoDoc.ActiveDoc.Objects.Select(temp[i].Id, true);
                                }
                            }
                            else
                            {
                                ErrorMessages.Text = "Only top level blocks were selected.";
                            }
                        }

                    }
                    RhinoDoc.ActiveDoc.Views.Redraw();
                }
                else
                {
                    // Reached only with real filter text and no rows selected in the grid.
                    RhinoDoc.ActiveDoc.Objects.UnselectAll();
                    searchBlockBox.TextColor = Colors.Black;
                    ErrorMessages.Text = " ";
                    GridViewTitle.Text = "Block Definitions :";
                    if (found && selection.Count() == 0)
                    {
                        //filter selection in searchBlockBox.Text because there are no blocks selected in grid.Select all the blocks from the filter
                        foreach (BlockProperties item in results)
                        {
                            string itemname = item.BlockNameTxt;
                            InstanceDefinition defBlock = RhinoDoc.ActiveDoc.InstanceDefinitions.Find(itemname);
                            if (int.Parse(item.TopLevel) != 0)
                            {
                                temp = defBlock.GetReferences(0);
                                for (int i = 0; i < temp.Length; i++)
                                {
                                    RhinoDoc.ActiveDoc.Objects.Select(temp[i].Id, true);

                                }
                            }
                            if (int.Parse(item.Nested) != 0)
                            {
                                var test = enableParentBlockSel.Checked;
                                if (test == true)
                                {
                                    ErrorMessages.Text = "Top level and nested blocks were selected.";
                                    temp = defBlock.GetReferences(1);
                                    for (int i = 0; i < temp.Length; i++)
                                    {
                                        RhinoDoc.ActiveDoc.Objects.Select(temp[i].Id, true);
                                    }
                                }
                                else
                                {
                                    ErrorMessages.Text = "Only top level blocks were selected.";
                                }
                            }
                        }


                    }
                    else//doesnt exist
                    {
                        // When the filter matched nothing, results is the full list, so nothing is
                        // selected and the red message is shown instead.
                        if (found == false)
                        {
                            searchBlockBox.TextColor = Colors.Red;
                            ErrorMessages.Text = "Block is not found";
                            GridViewTitle.Text = "Block Definitions :";
                            RhinoDoc.ActiveDoc.Objects.UnselectAll();
                            RhinoDoc.ActiveDoc.Views.Redraw();
                        }
                    }
                }
                // A final redraw so the new selection appears in the viewports.
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            catch
            {
                Close();
            }
        }
        /// <summary>
        /// Matches SearchName as a case-insensitive substring of each block name, keeping
        /// collection order. When nothing matches, it returns the input collection itself, not an
        /// empty one, with found false. An empty SearchName matches every name. For example, "door"
        /// matches "Door_Left" and "FrontDoor", while "xyz" with no such name returns allblocks. A
        /// null SearchName or block name throws.
        /// </summary>
        private static ObservableCollection<BlockProperties> FindBlocksByName(string SearchName, ObservableCollection<BlockProperties> allblocks, out bool found)
        {
            var results = new ObservableCollection<BlockProperties>();
            foreach (BlockProperties item in allblocks)
            {
                if (item.BlockNameTxt.ToString().ToLower().Contains(SearchName.ToLower()))
                {
                    results.Add(item);
                }
            }
            if (results.Count == 0)
            {
                found = false;
                return allblocks;
            }
            found = true;
            return results;
        }
        /// <summary>
        /// Sorts a copy by the property shown in column ColumnIndex (0 Name, 1 Count, 2 Nested, 3
        /// Top Level, 4 Status, 5 Path). All six keys are strings compared with the default string
        /// comparer, so counts sort as text, with "10" before "9". An index outside 0 to 5 leaves
        /// data null, and the collection constructor throws. OrderBy is stable, so equal keys keep
        /// their input order.
        /// </summary>
        private static ObservableCollection<BlockProperties> AscendingOrder(ObservableCollection<BlockProperties> allblocks, int ColumnIndex)
        {
            IEnumerable<BlockProperties> data = null;
            if (ColumnIndex == 0)
            {
                data = allblocks.OrderBy(c => c.BlockNameTxt);
            }
            else if (ColumnIndex == 1)
            {
                data = allblocks.OrderBy(c => c.Count);
            }
            else if (ColumnIndex == 2)
            {
                data = allblocks.OrderBy(c => c.Nested);
            }
            else if (ColumnIndex == 3)
            {
                data = allblocks.OrderBy(c => c.TopLevel);
            }
            else if (ColumnIndex == 4)
            {
                data = allblocks.OrderBy(c => c.Status);
            }
            else if (ColumnIndex == 5)
            {
                data = allblocks.OrderBy(c => c.Path);
            }
            return new ObservableCollection<BlockProperties>(data);
        }
        /// <summary>
        /// Uses the same column mapping and string comparison as AscendingOrder but in reverse, so
        /// "9" comes before "10". An index outside 0 to 5 throws in the same way.
        /// </summary>
        private static ObservableCollection<BlockProperties> DescendingOrder(ObservableCollection<BlockProperties> allblocks, int ColumnIndex)
        {
            IEnumerable<BlockProperties> data = null;
            if (ColumnIndex == 0)
            {
                data = allblocks.OrderByDescending(c => c.BlockNameTxt);
            }
            else if (ColumnIndex == 1)
            {
                data = allblocks.OrderByDescending(c => c.Count);
            }
            else if (ColumnIndex == 2)
            {
                data = allblocks.OrderByDescending(c => c.Nested);
            }
            else if (ColumnIndex == 3)
            {
                data = allblocks.OrderByDescending(c => c.TopLevel);
            }
            else if (ColumnIndex == 4)
            {
                data = allblocks.OrderByDescending(c => c.Status);
            }
            else if (ColumnIndex == 5)
            {
                data = allblocks.OrderByDescending(c => c.Path);
            }
            return new ObservableCollection<BlockProperties>(data);
        }
        #region Drag & Drop for BlockManager
        /// <summary>
        /// Records where the press happened and clears the dragging flag, arming a possible drag.
        /// It also runs the form's own OnMouseDown with the grid's event arguments.
        /// </summary>
        void OnGridViewMouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                base.OnMouseDown(e);
                mousedown_point = e.Location;
                dragginBool = false;
            }
            catch
            {
                Close();
            }
        }
        /// <summary>
        /// Starts a move drag once the primary button is held, the pointer is at least
        /// g_drag_offset pixels from the press point, and the pointer is over a row. The payload is
        /// the selected row indexes, an int array from SelectedRows, stored under g_drag_type.
        /// Setting dragginBool stops repeated drags during the same press, and e.Handled marks the
        /// move as consumed.
        /// </summary>
        void OnGridViewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                base.OnMouseMove(e);

                // this event is called when the mouse is moved, it can also be called when the mouse button is not down even though
                // the DoDragDrop method has not been called.
                if (dragginBool == false && e.Buttons == MouseButtons.Primary && mousedown_point != null)
                {
                    // Over empty grid area GetCellAt yields a null Item, so dragging from below
                    // the last row never starts a drag.
                    if ((mousedown_point.Value.Distance(e.Location) >= g_drag_offset) && (blocksDataGridView.GetCellAt(e.Location)).Item != null)
                    {
                        DataObject data = new DataObject();
                        data.SetObject(blocksDataGridView.SelectedRows.ToArray(), g_drag_type);
                        blocksDataGridView.DoDragDrop(data, DragEffects.Move);
                        dragginBool = true;

                        e.Handled = true;
                    }
                }
            }
            catch
            {
                Close();
            }
        }
        /// <summary>
        /// Releasing ends the press. Clearing the point stops later moves without a new press from
        /// starting a drag.
        /// </summary>
        void OnGridViewMouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                base.OnMouseUp(e);

                mousedown_point = null;
                dragginBool = false;
            }
            catch
            {
                Close();
            }
        }
        /// <summary>
        /// Offers a move effect only for data carrying this dialog's key; other data gets no effect
        /// set here.
        /// </summary>
        void OnGridViewDragEnter(object sender, DragEventArgs e)
        {
            try
            {
                base.OnDragEnter(e);

                // determine if we have the object defined so we can update our control as such
                if (e.Data.Contains(g_drag_type))
                {
                    e.Effects = DragEffects.Move;
                }
            }
            catch
            {
                Close();
            }
        }
        /// <summary>
        /// GetDragInfo can return null. RestrictToInsert makes the drop land between rows, so
        /// InsertIndex gives an insertion position rather than a row to drop onto.
        /// </summary>
        void OnGridViewDragOver(object sender, DragEventArgs e)
        {
            try
            {
                base.OnDragOver(e);

                // when an item is provided as droppable, show where it will be dropped
                GridViewDragInfo info = blocksDataGridView.GetDragInfo(e);
                if (info != null && e.Data.Contains(g_drag_type))
                {
                    // limit the drop to between rows
                    info.RestrictToInsert();
                    // show that we accept the drag
                    e.Effects = DragEffects.Move;
                }
            }
            catch
            {
                Close();
            }
        }
        /// <summary>
        /// Moves the dragged rows within the collection the grid is showing. Indexes are removed
        /// from highest to lowest so earlier removals don't shift later ones, and each removal
        /// before the target lowers the target by one. Example: rows 1 and 3 dropped at 5. Removing
        /// 3 makes the target 4, removing 1 makes it 3, and the items are inserted at 3 and 4 in
        /// removal order, with row 3's item first.
        /// </summary>
        void OnGridViewDragDrop(object sender, DragEventArgs e)
        {
            try
            {
                base.OnDragDrop(e);

                // accept the drop
                GridViewDragInfo info = blocksDataGridView.GetDragInfo(e);
                if (info != null && e.Data.Contains(g_drag_type))
                {

                    // reorder the items in the list
                    int targetIndex = info.InsertIndex;
                    // A negative InsertIndex means there is no insertion point, so the drop
                    // changes nothing.
                    if (targetIndex >= 0)
                    {
                        if (e.Data.GetObject(g_drag_type) is int[] sourceIndexes)
                        {
                            var selectedItems = new List<BlockProperties>();
                            // Only the grid's collection changes. When it is allBlocks itself, as
                            // after an unmatched filter or a refresh without a filter, the full
                            // list is reordered too.
                            var shownBlocks = (ObservableCollection<BlockProperties>)blocksDataGridView.DataStore;

                            // remove items from the list in reverse order to preserve correct indexes
                            foreach (var sourceIndex in sourceIndexes.OrderByDescending(r => r))
                            {
                                // The indexes from the drag data are applied to the collection the
                                // grid is showing.
                                var item = shownBlocks[sourceIndex];
                                selectedItems.Add(item);
                                shownBlocks.RemoveAt(sourceIndex);
                                if (sourceIndex < targetIndex)
                                {
                                    // adjust the insertion index after each item is removed
                                    targetIndex--;
                                }
                            }

                            // insert items at the target index
                            var targetIndexUpdated = targetIndex;
                            foreach (var item in selectedItems)
                            {
                                shownBlocks.Insert(targetIndex++, item);
                            }

                            // select the new items
                            blocksDataGridView.SelectedRow = targetIndexUpdated;
                        }
                    }
                }
            }
            catch
            {
                Close();
            }
        }
        #endregion
        /// <summary>
        /// Only marks the block table as changed; the rebuild waits for the idle handler.
        /// </summary>
        void OnInstanceDefinitionTableChange(object sender, InstanceDefinitionTableEventArgs e)
        {
            BlockTableModified = true;
        }
        /// <summary>
        /// Refreshes immediately on every object add, delete or undelete and also sets the flag, so
        /// the idle handler rebuilds again later while no filter is typed. A failure inside
        /// RefreshList closes the window through its own catch.
        /// </summary>
        void OnAddOrDeleteRhinoObject(object sender, RhinoObjectEventArgs e)
        {
            ObjectTableModified = true;
            RefreshList();
        }
        /// <summary>
        /// While the filter box is empty or shows the placeholder, rebuilds the list once when
        /// either change flag is set, then clears both flags. While a filter is typed, the flags
        /// stay set, so the rebuild happens on the first idle after the box is emptied. The grid
        /// then gets the filter result for empty or placeholder text, which is the whole list
        /// unless a name contains the placeholder.
        /// </summary>
        void OnIdle(object sender, EventArgs e)
        {
            try
            {

                if (string.IsNullOrEmpty(searchBlockBox.Text) || searchBlockBox.Text == "Type to filter blocks...")
                {
                    if (ObjectTableModified || BlockTableModified)
                    {
                        RefreshList();
                        ObjectTableModified = false;
                        BlockTableModified = false;
                        ObservableCollection<BlockProperties> results = FindBlocksByName(searchBlockBox.Text, allBlocks, out bool found);
                        blocksDataGridView.DataStore = results;
                    }
                }
            }
            catch
            {
                Close();
            }
        }
    }
}
