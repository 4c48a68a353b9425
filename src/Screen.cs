/*
 * Holds the renderer, controller and loading state shared by screens. Init binds the controller's
 * renderer, resets it, sets loading true and starts Load on a background thread; nothing here
 * clears loading, so each Load override has to set it false itself, as MenuScreen's does.
 */
using UnityEngine;

public class Screen
{
    public VoxelRender voxelRender;
    public GameController gameController;

    protected System.Threading.Thread loadingThread;
    public bool loading = true;
    public Vector3 levelPosition;

    public virtual void Init(GameController gameController)
    {
        this.gameController = gameController;
        voxelRender = this.gameController.voxelRender;

        voxelRender.Reset();

        loading = true;

        loadingThread = new System.Threading.Thread(Load);
        loadingThread.Priority = System.Threading.ThreadPriority.Normal;
        loadingThread.IsBackground = true;
        loadingThread.Start();
    }

    public virtual void GenerateGround(byte color1, byte color2)
    {
        bool sign = false;
        for (int x = 0; x < voxelRender.Width; x++)
        {
            // Sleeps 1 ms per x column, so generation on the loading thread takes at least Width
            // milliseconds.
            System.Threading.Thread.Sleep(1);

            for (int z = 0; z < voxelRender.Depth*Global.levelSize; z++)
            {
                // sign is not reset per column, so the stripe phase carries from one x column into
                // the next.
                if (z % 16 == 0)
                    sign = !sign;

                voxelRender.SetVoxel(new Vector3(x, 0, z), 1, Layer.Static);

                float height = 1 + 6 * Mathf.PerlinNoise(x * 0.025f, z * 0.025f);
                for (int y = 0; y < (int)height; y++)
                {
                    if (sign)
                        voxelRender.SetVoxel(x, y, z, color1, Layer.Static);
                    else
                        voxelRender.SetVoxel(x, y, z, color2, Layer.Static);
                }
            }
        }
    }


    public virtual void Load() { }
    public virtual void Update() { }
    public virtual void Draw() { }
}
