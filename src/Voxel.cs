using UnityEngine;

/// <summary>
/// One voxel cell and its palette index.
/// </summary>
public struct Voxel
{
    public int x;
    public int y;
    public int z;
    public byte color;

    public Voxel(int x, int y, int z, byte color)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.color = color;
    }

    public Voxel(Vector3 position, byte color) : this((int)position.x, (int)position.y, (int)position.z, color)
    {
    }

    public Vector3 position
    {
        get { return new Vector3(x, y, z); }
    }
}
