/// <summary>
/// The meshes the renderer holds, each loaded from data/ as "name.vox". At most 32.
/// </summary>
public enum VoxelMeshName
{
    TinyEnemy,
    StrongTinyEnemy,
    TinyShotEnemy,
    TinySnowEnemy,
    SuperShotEnemy,
    Boss01,
    PrizeEnergy,
    PrizeShield,
    China,
    Tree,
    Root01,
    Root02,
    Fence,
    WallPink,
    PushFire
}
