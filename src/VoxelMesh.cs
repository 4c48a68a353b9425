using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// A mesh read from a MagicaVoxel .vox file in Global.datapath. The file's z is up, the game's y is
/// up, so a file voxel (x, y, z) becomes (x, z, y). colors[i] is the colour of palette index i.
/// </summary>
public class VoxelMesh
{
    public List<Voxel> voxels = new List<Voxel>();
    public int width;
    public int height;
    public int depth;
    public Color32[] colors = new Color32[256];

    public VoxelMesh(string file)
    {
        using (BinaryReader reader = new BinaryReader(File.OpenRead(Path.Combine(Global.datapath, file))))
        {
            // "VOX " and the version, then the MAIN chunk, whose children follow one after another.
            reader.ReadBytes(8);
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                int contentSize = reader.ReadInt32();
                reader.ReadInt32();
                long next = reader.BaseStream.Position + contentSize;
                if (id == "SIZE")
                {
                    width = reader.ReadInt32();
                    depth = reader.ReadInt32();
                    height = reader.ReadInt32();
                }
                else if (id == "XYZI")
                {
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        byte[] v = reader.ReadBytes(4);
                        voxels.Add(new Voxel(v[0], v[2], v[1], v[3]));
                    }
                }
                else if (id == "RGBA")
                {
                    // The chunk's first entry is palette index 1; its last one is unused.
                    for (int i = 1; i < 256; i++)
                    {
                        byte[] c = reader.ReadBytes(4);
                        colors[i] = new Color32(c[0], c[1], c[2], c[3]);
                    }
                }
                reader.BaseStream.Position = next;
            }
        }
    }
}
