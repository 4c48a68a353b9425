using UnityEngine;

public enum PrizeType
{
    Upgrade,
    Energy,
    Shield
}

/// <summary>
/// A pickup dropped by an enemy; the ship takes it by flying over it.
/// </summary>
public class Prize
{
    public Vector3 position;
    public PrizeType prizeType;
    public VoxelMeshName meshName;

    public Prize(Vector3 position, PrizeType prizeType, VoxelMeshName meshName)
    {
        this.position = position;
        this.prizeType = prizeType;
        this.meshName = meshName;
    }
}
