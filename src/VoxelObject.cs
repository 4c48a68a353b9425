using UnityEngine;

/// <summary>
/// A destructible mesh placed in the static layer; CrushSphere takes its energy.
/// </summary>
public class VoxelObject
{
    public Vector3 position;
    public VoxelMesh voxelMesh;
    public int energy;

    public VoxelObject(Vector3 position, VoxelMesh voxelMesh, int energy)
    {
        this.position = position;
        this.voxelMesh = voxelMesh;
        this.energy = energy;
    }
}
