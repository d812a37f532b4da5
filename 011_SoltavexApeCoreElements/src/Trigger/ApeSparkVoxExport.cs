/*
 * Builds a voxel model from grid dimensions, a colour palette and a map of grid points to palette
 * indices, then writes it to FileName through VoxWriter. Palette colours are added first, then
 * voxels, then the file is exported, and the outcome is returned as a message.
 */
using Soltavex.Ape.CommonUtils.VoxExporter;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Trigger
{
    public class ApeSparkVoxExport : ApeSparkFileExportBase
    {
        public override string FileExtension => ".vox";
        public List<(int RColor, int GColor, int BColor)> OutputPaletteColors { get; set; }
        public Dictionary<Tuple<int, int, int>, int> UniqueGridPoints { get; set; }
        public int XCount { get; set; }
        public int YCount { get; set; }
        public int ZCount { get; set; }

        public override string Execute()
        {
            // Counts are truncated to byte without checking, so a count of 256 becomes 0 and 300
            // becomes 44.
            VoxWriter vox = new VoxWriter((byte)XCount, (byte)YCount, (byte)ZCount);

            List<RGBA> colorList = new List<RGBA>();
            foreach (var color in OutputPaletteColors)
            {
                byte r = (byte)color.RColor;
                byte g = (byte)color.GColor;
                byte b = (byte)color.BColor;
                byte a = 255;
                colorList.Add(new RGBA(r, g, b, a));
            }
            // A fully transparent black entry is appended after the supplied colours, so with
            // three colours it sits at list index 3.
            colorList.Add(new RGBA(0, 0, 0, 0));

            for (int i = 0; i < colorList.Count; i++)
            {
                vox.Palette.Add(colorList[i]);
            }

            foreach (var gridPoint in UniqueGridPoints)
            {
                var tuple = gridPoint.Key;
                int colorIndex = gridPoint.Value;

                byte x = (byte)tuple.Item1;
                byte y = (byte)tuple.Item2;
                byte z = (byte)tuple.Item3;
                // Coordinates and the colour index are truncated to byte like the counts, and the
                // index is passed straight to Voxel without any offset.
                byte colorIndexByte = (byte)colorIndex;
                vox.SetVoxel(new Voxel(x, y, z, colorIndexByte));
            }

            if (vox.Export(FileName))
            {
                return $"Exported {FileName}";
            }
            else
            {
                return "Failed to export " + FileName + "! Does the containing folder exist?";
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
    }
}
