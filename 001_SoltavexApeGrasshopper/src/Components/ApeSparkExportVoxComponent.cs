/*
 * Turns a flat list of points and colours into voxel data for a MagicaVoxel .vox export carried
 * out by an ApeSparkVoxExport trigger. SolveInstance first validates the inputs. It then maps
 * every input colour to a 1-based slot in a palette of up to 255 entries: first-seen input
 * colours, then nearest-colour substitution past 255, then padding from DefaultPalette. Each point
 * is snapped to an integer grid measured from the points' bounding-box minimum, and only the first
 * colour per cell is kept. The method outputs a coloured cube mesh preview and the palette, then
 * stores the cells, palette and per-axis cell counts on the trigger.
 */
using Grasshopper.Kernel;
using Soltavex.Ape.Core.Elements.Trigger;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using System.Windows.Forms;
using Grasshopper.Kernel.Types;

namespace Soltavex.Ape.Grasshopper.Components
{
    public class ApeSparkExportVoxComponent : ApeSparkFileExportComponentBase<ApeSparkVoxExport>
    {
        public override Guid ComponentGuid => new Guid("7d507b38-0b59-4bba-9245-461bb6248bdc");
        protected override Bitmap Icon => Properties.Resources.release_sparkvox;
        protected override string FileFilter => "Vox Files (*.vox)|*.vox";
        protected override string PopUpTitle => "Export .vox";

        public ApeSparkExportVoxComponent() : base(
            "Spark export .vox",
            "Ape vox",
            "Adaptive Parts Environment Spark export .vox (Ape Spark export .vox) \n" +
            "Spark a .vox export from Grasshopper", "Adaptive Parts")
        {
        }

        // Default 255 color palette as ARGB uint array
        protected static readonly uint[] DefaultPalette = new uint[] {
                0xFFFFFFFF, 0xFFCCFFFF, 0xFF99FFFF, 0xFF66FFFF, 0xFF33FFFF, 0xFF00FFFF,
                0xFFFFCCFF, 0xFFCCCCFF, 0xFF99CCFF, 0xFF66CCFF, 0xFF33CCFF, 0xFF00CCFF,
                0xFFFF99FF, 0xFFCC99FF, 0xFF9999FF, 0xFF6699FF, 0xFF3399FF, 0xFF0099FF,
                0xFFFF66FF, 0xFFCC66FF, 0xFF9966FF, 0xFF6666FF, 0xFF3366FF, 0xFF0066FF,
                0xFFFF33FF, 0xFFCC33FF, 0xFF9933FF, 0xFF6633FF, 0xFF3333FF, 0xFF0033FF,
                0xFFFF00FF, 0xFFCC00FF, 0xFF9900FF, 0xFF6600FF, 0xFF3300FF, 0xFF0000FF,

                0xFFFFFFCC, 0xFFCCFFCC, 0xFF99FFCC, 0xFF66FFCC, 0xFF33FFCC, 0xFF00FFCC,
                0xFFFFCCCC, 0xFFCCCCCC, 0xFF99CCCC, 0xFF66CCCC, 0xFF33CCCC, 0xFF00CCCC,
                0xFFFF99CC, 0xFFCC99CC, 0xFF9999CC, 0xFF6699CC, 0xFF3399CC, 0xFF0099CC,
                0xFFFF66CC, 0xFFCC66CC, 0xFF9966CC, 0xFF6666CC, 0xFF3366CC, 0xFF0066CC,
                0xFFFF33CC, 0xFFCC33CC, 0xFF9933CC, 0xFF6633CC, 0xFF3333CC, 0xFF0033CC,
                0xFFFF00CC, 0xFFCC00CC, 0xFF9900CC, 0xFF6600CC, 0xFF3300CC, 0xFF0000CC,

                0xFFFFFF99, 0xFFCCFF99, 0xFF99FF99, 0xFF66FF99, 0xFF33FF99, 0xFF00FF99,
                0xFFFFCC99, 0xFFCCCC99, 0xFF99CC99, 0xFF66CC99, 0xFF33CC99, 0xFF00CC99,
                0xFFFF9999, 0xFFCC9999, 0xFF999999, 0xFF669999, 0xFF339999, 0xFF009999,
                0xFFFF6699, 0xFFCC6699, 0xFF996699, 0xFF666699, 0xFF336699, 0xFF006699,
                0xFFFF3399, 0xFFCC3399, 0xFF993399, 0xFF663399, 0xFF333399, 0xFF003399,
                0xFFFF0099, 0xFFCC0099, 0xFF990099, 0xFF660099, 0xFF330099, 0xFF000099,

                0xFFFFFF66, 0xFFCCFF66, 0xFF99FF66, 0xFF66FF66, 0xFF33FF66, 0xFF00FF66,
                0xFFFFCC66, 0xFFCCCC66, 0xFF99CC66, 0xFF66CC66, 0xFF33CC66, 0xFF00CC66,
                0xFFFF9966, 0xFFCC9966, 0xFF999966, 0xFF669966, 0xFF339966, 0xFF009966,
                0xFFFF6666, 0xFFCC6666, 0xFF996666, 0xFF666666, 0xFF336666, 0xFF006666,
                0xFFFF3366, 0xFFCC3366, 0xFF993366, 0xFF663366, 0xFF333366, 0xFF003366,
                0xFFFF0066, 0xFFCC0066, 0xFF990066, 0xFF660066, 0xFF330066, 0xFF000066,

                0xFFFFFF33, 0xFFCCFF33, 0xFF99FF33, 0xFF66FF33, 0xFF33FF33, 0xFF00FF33,
                0xFFFFCC33, 0xFFCCCC33, 0xFF99CC33, 0xFF66CC33, 0xFF33CC33, 0xFF00CC33,
                0xFFFF9933, 0xFFCC9933, 0xFF999933, 0xFF669933, 0xFF339933, 0xFF009933,
                0xFFFF6633, 0xFFCC6633, 0xFF996633, 0xFF666633, 0xFF336633, 0xFF006633,
                0xFFFF3333, 0xFFCC3333, 0xFF993333, 0xFF663333, 0xFF333333, 0xFF003333,
                0xFFFF0033, 0xFFCC0033, 0xFF990033, 0xFF660033, 0xFF330033, 0xFF000033,

                0xFFFFFF00, 0xFFCCFF00, 0xFF99FF00, 0xFF66FF00, 0xFF33FF00, 0xFF00FF00,
                0xFFFFCC00, 0xFFCCCC00, 0xFF99CC00, 0xFF66CC00, 0xFF33CC00, 0xFF00CC00,
                0xFFFF9900, 0xFFCC9900, 0xFF999900, 0xFF669900, 0xFF339900, 0xFF009900,
                0xFFFF6600, 0xFFCC6600, 0xFF996600, 0xFF666600, 0xFF336600, 0xFF006600,
                0xFFFF3300, 0xFFCC3300, 0xFF993300, 0xFF663300, 0xFF333300, 0xFF003300,
                0xFFFF0000, 0xFFCC0000, 0xFF990000, 0xFF660000, 0xFF330000,

                0xFF0000EE, 0xFF0000DD, 0xFF0000BB, 0xFF0000AA, 0xFF000088,
                0xFF000077, 0xFF000055, 0xFF000044, 0xFF000022, 0xFF000011,

                0xFF00EE00, 0xFF00DD00, 0xFF00BB00, 0xFF00AA00, 0xFF008800,
                0xFF007700, 0xFF005500, 0xFF004400, 0xFF002200, 0xFF001100,

                0xFFEE0000, 0xFFDD0000, 0xFFBB0000, 0xFFAA0000, 0xFF880000,
                0xFF770000, 0xFF550000, 0xFF440000, 0xFF220000, 0xFF110000,

                0xFFEEEEEE, 0xFFDDDDDD, 0xFFBBBBBB, 0xFFAAAAAA, 0xFF888888,
                0xFF777777, 0xFF555555, 0xFF444444, 0xFF222222, 0xFF111111,
        };

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

            // The base inputs are registered first, so the indices used in the casts below count
            // those inputs as well.
            base.RegisterInputParams(pManager);

            // Points and Colors are taken as trees, but SolveInstance accepts only a single branch
            // in each.
            pManager.AddPointParameter("Points", "P", "Input points to generate voxels", GH_ParamAccess.tree);
            pManager.AddColourParameter("Colors", "C", "Colors for each voxel corresponding to input points (Single color input will be assigned to all voxels)", GH_ParamAccess.tree);
            // The casts after this line only succeed if the parameters at indices 4 and 5 are a
            // colour and a number parameter. Making them optional lets Colors be left empty and
            // lets Resolution fall back to its 0.5 default.
            pManager.AddNumberParameter("Resolution", "R", "Smaller resolution means smaller object representation in MagicaVoxel", GH_ParamAccess.item, 0.5);
            ((GH_Param<GH_Colour>)pManager[4]).Optional = true;
            ((GH_Param<GH_Number>)pManager[5]).Optional = true;

        }



        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            base.RegisterOutputParams(pManager);

            // Palette is emitted in slot order, so entry n-1 of this list is the colour of voxel
            // index n.
            pManager.AddMeshParameter("Voxels", "V", "Preview Voxels", GH_ParamAccess.item);
            pManager.AddColourParameter("Palette", "P", "Colour Palette", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Runs first. In ApeSparkComponentBase this step creates a fresh _trigger and reads
            // Name and Category, and that trigger is filled at the end of this method.
            base.SolveInstance(DA);



            GH_Structure<GH_Point> pointsTree = new GH_Structure<GH_Point>();
            GH_Structure<GH_Colour> colorsTree = new GH_Structure<GH_Colour>();
            // Returning here leaves every output unset and does not touch _isValid.
            if (!DA.GetDataTree("Points", out pointsTree))
                return;
            if (!DA.GetDataTree("Colors", out colorsTree))
                return;

            // An empty Colors input becomes one white colour on path {0}. That colour then takes
            // the single-colour branch below, so all voxels come out white.
            if (colorsTree.PathCount == 0)
            {
                GH_Path path = new GH_Path(0);
                GH_Colour colour = new GH_Colour(Color.White);
                colorsTree.Append(colour, path);
            }

            // These checks run after the white default, so an empty Colors input counts as exactly
            // one path.
            if (pointsTree.PathCount > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Multiple paths detected in the Points input. Please provide a single flattened path.");
                return;
            }
            else if (colorsTree.PathCount > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Multiple paths detected in the Colors input. Please provide a single flattened path.");
                return;
            }

            List<GH_Point> gh_pts = new List<GH_Point>();
            List<Color> colors = new List<Color>();
            double resolution = 0.5;

            // After the path checks, branch 0 is the only branch in each tree.
            gh_pts = pointsTree.Branches[0];
            colors = colorsTree.Branches[0].Select(x => x.Value).ToList();
            if (!DA.GetData("Resolution", ref resolution))
                return;
            // Accepted range is (0, 1]. At 1, the longest bounding-box side is split into 254
            // steps, which gives 255 cells along it.
            if (resolution <= 0 || resolution > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Resolution must be greater than 0 and less than or equal to 1.");
                return;
            }

            // A single colour is repeated once per point so both lists line up by index. A list at
            // least as long as the points is used as is, and a shorter list is rejected.
            if (colors.Count == 1)
            {
                Color fill_color = colors[0];
                colors.Clear();
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, $"The single color input will be assigned to all voxels.");
                for (int i = 0; i < gh_pts.Count; i++)
                {
                    colors.Add(fill_color); // Fill colors to match the number of points
                }
            }
            else if (colors.Count < gh_pts.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Fewer colors than points were provided. Please provide a single color or one color per point.");
                return;
            }

            // Use ValueTuple for RGB values
            List<(int r, int g, int b)> colorRGBs = new List<(int, int, int)>();
            foreach (var color in colors)
            {
                colorRGBs.Add((color.R, color.G, color.B));
            }

            // Prepare unique color set
            HashSet<(int r, int g, int b)> uniqueColorRGBs = new HashSet<(int, int, int)>();
            foreach ((int r, int g, int b) in colorRGBs)
            {
                uniqueColorRGBs.Add((r, g, b));
            }

            // Initialize lists for the palette and color indices
            List<(int r, int g, int b)> colorRGBPalette = new List<(int, int, int)>();
            // Gets one entry per colour, parallel to colorRGBs, holding that colour's 1-based
            // palette slot. Example: red, blue, red gives palette [red, blue] and indices [1, 2,
            // 1]. If there are more colours than points, the surplus still enters the palette, but
            // only the first pts.Length indices are read later.
            List<int> colorPaletteIndex = new List<int>();

            // Process each color
            foreach ((int r, int g, int b) in colorRGBs)
            {
                // Check if color is already in the set
                int index = colorRGBPalette.FindIndex(color => color.r == r && color.g == g && color.b == b);

                // If color already exists, assign the existing index
                if (index != -1)
                {
                    colorPaletteIndex.Add(index + 1);  // MagicaVoxels indices starts with 1
                }
                // If color does not exist in the set
                else
                {
                    // If the set is not full, add the color
                    if (colorRGBPalette.Count < 255)
                    {
                        colorRGBPalette.Add((r, g, b));
                        // Right after Add, Count equals the 1-based slot of the colour just added.
                        colorPaletteIndex.Add(colorRGBPalette.Count);
                    }
                    // If the set is full, replace with the closest color
                    else
                    {
                        // Colours beyond the first 255 distinct ones never enter the palette. Each
                        // is mapped to the existing entry with the smallest sum of absolute R, G
                        // and B differences.
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, $"More than 255 unique colors were provided. Excess colors will be replaced with the nearest matching color from the existing palette.");
                        int closestIndex = 0;
                        int minDistance = int.MaxValue;

                        // Find the closest color
                        for (int i = 0; i < colorRGBPalette.Count; i++)
                        {
                            // Example: (10, 20, 30) against (12, 18, 30) gives 2 + 2 + 0 = 4. The
                            // strict less-than means a tie keeps the earlier palette entry.
                            int distance = Math.Abs(colorRGBPalette[i].r - r) + Math.Abs(colorRGBPalette[i].g - g) + Math.Abs(colorRGBPalette[i].b - b);
                            if (distance < minDistance)
                            {
                                closestIndex = i;
                                minDistance = distance;
                            }
                        }

                        colorPaletteIndex.Add(closestIndex + 1);  // MagicaVoxels indices starts with 1
                    }
                }
            }

            // Fill to 255 if didnt have
            if (colorRGBPalette.Count < 255)
            {
                // Padding walks DefaultPalette in order, drops the alpha byte and skips RGB values
                // already present. Input colours therefore keep their slots, and the indices
                // assigned above stay valid.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, $"Less than 255 unique input colors were provided. Remaining palette will be auto-filled with default colors.");
                foreach (var paletteColor in DefaultPalette)
                {
                    // Convert uint Color to ValueTuple
                    Color color = Color.FromArgb((int)paletteColor);
                    int r = color.R;
                    int g = color.G;
                    int b = color.B;

                    var rgbTuple = (r, g, b);

                    // Add the color if it is not already in the palette
                    if (!colorRGBPalette.Contains(rgbTuple))
                    {
                        colorRGBPalette.Add((r, g, b));
                    }

                    // Break if 255 is reach
                    if (colorRGBPalette.Count == 255)
                        break;
                }
            }

            // Convert output colors to GH Colors
            List<GH_Colour> out_colors = new List<GH_Colour>();
            // Palette colours are emitted fully opaque, since only R, G and B are kept.
            foreach ((int r, int g, int b) color in colorRGBPalette)
                out_colors.Add(new GH_Colour(Color.FromArgb(color.r, color.g, color.b)));
            DA.SetDataList("Palette", out_colors);

            // Extract points into an array
            Point3d[] pts = gh_pts.Select(p => p.Value).ToArray();

            // Compute bounding box
            BoundingBox bbox = new BoundingBox(pts);

            // Calculate the largest edge of the bounding box (considering all three axes)
            double maxGrid = Math.Max(Math.Max(bbox.Diagonal.X, bbox.Diagonal.Y), bbox.Diagonal.Z);
            // Zero only when the bounding box is zero on all three axes, meaning every point is
            // the same location, so there is no side to divide into steps.
            if (maxGrid == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Input points bounding Box has edges of length zero.");
                return;
            }


            // Calculate the step size based on the resolution
            double stepSize = maxGrid / Math.Round(resolution * 254);

            // Get grid dimensions in terms of grid count for each axis (largest snapped index plus one)
            int xCount = (int)Math.Round(bbox.Diagonal.X / stepSize, MidpointRounding.AwayFromZero) + 1;
            // Example: longest side 10 and resolution 0.5 give stepSize 10 / Round(127) ≈ 0.0787,
            // so that axis gets 127 + 1 = 128 cells. A side of 5 gives 63.5, which rounds away
            // from zero to 64, so it gets 65 cells.
            int yCount = (int)Math.Round(bbox.Diagonal.Y / stepSize, MidpointRounding.AwayFromZero) + 1;
            int zCount = (int)Math.Round(bbox.Diagonal.Z / stepSize, MidpointRounding.AwayFromZero) + 1;

            // Use a dictionary to map grid points to their corresponding color
            var gridPointColorDict = new Dictionary<Tuple<int, int, int>, int>();

            // Snapping below uses the same minimum and the same rounding as the counts above, so
            // every cell index falls in 0 to count-1 on its axis.
            double minX = bbox.Min.X;
            double minY = bbox.Min.Y;
            double minZ = bbox.Min.Z;

            // Iterate over each point (using for loop instead of Select)
            for (int i = 0; i < pts.Length; i++)
            {
                var pt = pts[i];

                // Indices are measured from the bbox minimum, so the bbox minimum snaps to index 0.
                int gridX = (int)Math.Round((pt.X - minX) / stepSize, MidpointRounding.AwayFromZero);
                int gridY = (int)Math.Round((pt.Y - minY) / stepSize, MidpointRounding.AwayFromZero);
                int gridZ = (int)Math.Round((pt.Z - minZ) / stepSize, MidpointRounding.AwayFromZero);

                // Tuple keys compare by value, so points that snap to the same cell produce equal
                // keys.
                Tuple<int, int, int> gridIndex = Tuple.Create(gridX, gridY, gridZ);

                // Only add unique grid points
                if (!gridPointColorDict.ContainsKey(gridIndex))
                {
                    // Stores the 1-based palette slot of point i, taken from the colour at the
                    // same position.
                    gridPointColorDict.Add(gridIndex, colorPaletteIndex[i]);
                }
                else
                {
                    // Later points landing in an occupied cell are dropped along with their
                    // colours.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, $"Duplicate voxels were created for the current resolution. Only the first voxel and its assigned color were kept.");
                }
            }

            // Calculate minimum bounding box size based on stepSize
            Interval bboxSizeI = new Interval(-stepSize / 2, stepSize / 2);

            // Create a default mesh with the specified bounding box size
            Mesh defaultMesh = Mesh.CreateFromBox(new Box(Plane.WorldXY, bboxSizeI, bboxSizeI, bboxSizeI), 1, 1, 1);

            // Use a list to store the meshes for each grid point
            List<Mesh> meshesList = new List<Mesh>();

            // Each cube is a box of side stepSize centred on its cell's position in model space,
            // so neighbouring cells touch without overlapping.
            foreach (Tuple<int, int, int> gridPoint in gridPointColorDict.Keys)
            {
                // Calculate the exact point in original space for each grid point
                double xTranslation = bbox.Min.X + (gridPoint.Item1 * stepSize);
                double yTranslation = bbox.Min.Y + (gridPoint.Item2 * stepSize);
                double zTranslation = bbox.Min.Z + (gridPoint.Item3 * stepSize);

                // Create a translation vector for the current grid point
                Transform translation = Transform.Translation(new Point3d(xTranslation, yTranslation, zTranslation) - Point3d.Origin);

                // Duplicate the default mesh and apply the translation
                Mesh mesh = defaultMesh.DuplicateMesh();
                // Transforming a duplicate leaves defaultMesh at the origin for the next cell.
                mesh.Transform(translation);

                // Get color from dictionary
                int colorIndex = gridPointColorDict[gridPoint];
                // The stored index is 1-based, hence the -1 when reading the 0-based palette list.
                var colorRGB = colorRGBPalette[colorIndex - 1];
                var color = System.Drawing.Color.FromArgb(colorRGB.Item1, colorRGB.Item2, colorRGB.Item3);

                // Set mesh color
                mesh.VertexColors.CreateMonotoneMesh(color);

                // Add the mesh to the list of meshes
                meshesList.Add(mesh);
            }

            // Combine all meshes into one mesh using Append
            Mesh finalMesh = new Mesh();
            // All cubes are merged into one mesh because Voxels is a single-item output.
            finalMesh.Append(meshesList);

            // Output the combined mesh
            DA.SetData("Voxels", finalMesh);

            // Output the unique grid points to the trigger
            _trigger.UniqueGridPoints = gridPointColorDict;
            // The trigger receives the cell-to-slot dictionary, the palette and the per-axis cell
            // counts only after every validation above has passed.
            _trigger.OutputPaletteColors = colorRGBPalette;
            _trigger.XCount = xCount;
            _trigger.YCount = yCount;
            _trigger.ZCount = zCount;

            // The log is written from the subclass's WriteExecutionLog after the trigger fields
            // are set.
            DA.SetData($"{OUT_OUTPUT_NAME}", WriteExecutionLog());
            // Set only at the very end, so none of the early returns above change it.
            _isValid = true;
        }





    }
}
