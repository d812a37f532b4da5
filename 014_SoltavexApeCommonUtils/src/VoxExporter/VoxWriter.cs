using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Soltavex.Ape.CommonUtils.VoxExporter
{
    // Written from ApeSparkVoxExport, its only caller: a voxel grid with a colour palette, saved in
    // the MagicaVoxel .vox layout (chunks MAIN > SIZE, XYZI, RGBA; colour index i is palette entry i - 1).
    public struct RGBA
    {
        public byte R, G, B, A;
        public RGBA(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
    }

    public struct Voxel
    {
        public byte X, Y, Z, ColorIndex;
        public Voxel(byte x, byte y, byte z, byte colorIndex) { X = x; Y = y; Z = z; ColorIndex = colorIndex; }
    }

    public class VoxWriter
    {
        private readonly byte sizeX, sizeY, sizeZ;
        private readonly Dictionary<(byte, byte, byte), Voxel> voxels = new Dictionary<(byte, byte, byte), Voxel>();

        public List<RGBA> Palette { get; } = new List<RGBA>();

        public VoxWriter(byte sizeX, byte sizeY, byte sizeZ)
        {
            this.sizeX = sizeX; this.sizeY = sizeY; this.sizeZ = sizeZ;
        }

        /// <summary>A voxel at a cell already set replaces it.</summary>
        public void SetVoxel(Voxel voxel) => voxels[(voxel.X, voxel.Y, voxel.Z)] = voxel;

        /// <summary>False when the file cannot be written (for example, its folder does not exist).</summary>
        public bool Export(string path)
        {
            try
            {
                using (var w = new BinaryWriter(File.Create(path)))
                {
                    int xyzi = 4 + 4 * voxels.Count;
                    w.Write(Encoding.ASCII.GetBytes("VOX ")); w.Write(150);
                    w.Write(Encoding.ASCII.GetBytes("MAIN")); w.Write(0); w.Write((12 + 12) + (12 + xyzi) + (12 + 1024));
                    w.Write(Encoding.ASCII.GetBytes("SIZE")); w.Write(12); w.Write(0); w.Write((int)sizeX); w.Write((int)sizeY); w.Write((int)sizeZ);
                    w.Write(Encoding.ASCII.GetBytes("XYZI")); w.Write(xyzi); w.Write(0); w.Write(voxels.Count);
                    foreach (var v in voxels.Values) { w.Write(v.X); w.Write(v.Y); w.Write(v.Z); w.Write(v.ColorIndex); }
                    w.Write(Encoding.ASCII.GetBytes("RGBA")); w.Write(1024); w.Write(0);
                    for (int i = 0; i < 256; i++)
                    {
                        var c = i < Palette.Count ? Palette[i] : new RGBA(0, 0, 0, 0);
                        w.Write(c.R); w.Write(c.G); w.Write(c.B); w.Write(c.A);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
