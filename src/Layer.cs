/// <summary>
/// Static voxels live in the level and stay until cleared; dynamic ones are redrawn every frame.
/// </summary>
public enum Layer
{
    Static,
    Dynamic
}
