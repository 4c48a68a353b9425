/*
 * Keeps a voxel world as flat byte arrays and turns the part under a movable viewport into eight
 * Unity meshes built on background threads. Static voxels live in levelSpace, which can span
 * several screens in width and depth, while per-frame voxels go into dynamicVoxels. ApplyGeom
 * merges a viewport-sized window of both into the bordered voxelScreen buffer. RunGeom, called
 * from EndDraw, starts one thread per x slab to emit colored quads from voxelScreen, and
 * WaitGeometry blocks until all eight finish, advances particles and popups, uploads the meshes
 * and refills voxelScreen for the next build. The drawing helpers write through SetVoxel and the
 * explosion helpers through SpawnParticle.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class VoxelRender
{
    /// <summary>
    /// Vertical offset per x plane of voxelScreen, Width2 entries, added to every vertex height so
    /// the grid bends along x. A column's left edge uses entry x-1 and its right edge entry x, so
    /// neighbouring columns share edge heights.
    /// </summary>
    private float[] sinTable;
    /// <summary>
    /// When true, ApplyGeom skips copying levelSpace, so only dynamic voxels reach the screen, and
    /// viewPos is not clamped.
    /// </summary>
    public bool isDynamicOnly = false;
    /// <summary>
    /// Meshes loaded by AddVoxelMesh, indexed by the VoxelMeshName value cast to int; slots that
    /// were never loaded stay null.
    /// </summary>
    private VoxelMesh[] voxelMeshes = new VoxelMesh[32];

    /// <summary>
    /// Visible voxel total summed by the eight build threads under a lock; RunGeom reports it in
    /// renderStat and zeroes it before starting the next build.
    /// </summary>
    private int voxels = 0;
    /// <summary>
    /// Build threads for slabs 0 to 7. WaitGeometry polls all eight, so RunGeom must have run once
    /// before it, which InitRender ensures.
    /// </summary>
    private Thread t1;

    private Thread t2;

    private Thread t3;

    private Thread t4;

    //These store the methods we'll run on each thread
    private Thread t5;

    private Thread t6;

    private Thread t7;

    private Thread t8;

    /// <summary>
    /// Viewport size in voxels after the constructor clamps it and rounds it down to a multiple of
    /// 8; Depth is the horizontal second axis of the level grid, Height the vertical one.
    /// </summary>
    public int Width;

    public int Depth;

    public int Height;

    /// <summary>
    /// Viewport sizes plus a one-voxel empty border on each side, so the face tests in buildMesh
    /// can read neighbours at i-1, i+Depth2 and i±Depth2Height2 without leaving voxelScreen.
    /// </summary>
    private int Width2;

    private int Depth2;

    private int Height2;

    /// <summary>
    /// Stride between neighbouring x planes of voxelScreen.
    /// </summary>
    private int Depth2Height2;

    /// <summary>
    /// Viewport-sized copy with border, indexed y + z*Depth2 + x*Depth2Height2, where y is depth
    /// and z is height. The build threads only read it, and ApplyGeom rewrites it after they
    /// finish.
    /// </summary>
    private byte[] voxelScreen;

    /// <summary>
    /// Whole static level, Width*scaleWidth by Height by Depth*scaleDepth, indexed z + y*D +
    /// x*Height*D with D = Depth*scaleDepth, so depth runs fastest and one depth row is contiguous.
    /// </summary>
    public byte[] levelSpace;

    /// <summary>
    /// Voxel objects grouped by position.z / Depth, one list per screen of depth; CrushSphere
    /// searches only the list for its own chunk.
    /// </summary>
    List<VoxelObject>[] chunks = new List<VoxelObject>[Global.levelSize];

    /// <summary>
    /// Particles advanced by doDebrises; they are drawn as dynamic voxels while moving and written
    /// into the static layer when they land.
    /// </summary>
    List<Particle> debrisList = new List<Particle>();

    /// <summary>
    /// Voxels for the current frame only, cleared by BeginDraw; entries are not bounds-checked on
    /// insert and may repeat a cell.
    /// </summary>
    public List<Voxel> dynamicVoxels = new List<Voxel>();

    /// <summary>
    /// Viewport origin in level coordinates; only x and z are used, and ApplyGeom truncates them to
    /// ints.
    /// </summary>
    public Vector3 viewPos = Vector3.zero;

    /// <summary>
    /// Stat text from the build in progress; ApplyGeom moves it to lastRenderStat, which is the one
    /// to read.
    /// </summary>
    private string renderStat = "";

    public string lastRenderStat = "";

    /// <summary>
    /// Slab width per build thread, Width / 8. The constructor keeps Width a multiple of 8, so the
    /// eight slabs tile the width exactly.
    /// </summary>
    private int resMult = 24;

    /// <summary>
    /// How many viewport widths and depths the static level spans.
    /// </summary>
    private int scaleWidth = 1;

    private int scaleDepth = 1;

    /// <summary>
    /// Per-thread geometry lists; thread k writes only index k, so the lists need no locking.
    /// </summary>
    List<Vector3>[] vertices = new List<Vector3>[8];

    List<int>[] triangles = new List<int>[8];

    List<Color>[] colors = new List<Color>[8];

    /// <summary>
    /// Color per voxel byte; index 0 means empty and is never looked up by buildMesh.
    /// </summary>
    public Color32[] palette = new Color32[256];

    /// <summary>
    /// Meshes of the eight children of the VoxelChunks object, one per slab.
    /// </summary>
    private Mesh[] mesh = new Mesh[8];

    private class Popup
    {
        public Vector3 position;
        public string text;
        /// <summary>
        /// Remaining frames; DrawPopups decrements it once per WaitGeometry.
        /// </summary>
        public int frames = 60;
    }

    List<Popup> popups = new List<Popup>();

    // A 5 x 5 font with only the characters the game writes; a character is 7 voxels wide.
    private static readonly Dictionary<char, string[]> font = new Dictionary<char, string[]>
    {
        { 'U', new[] { "X...X", "X...X", "X...X", "X...X", ".XXX." } },
        { 'P', new[] { "XXXX.", "X...X", "XXXX.", "X....", "X...." } },
        { 'G', new[] { ".XXXX", "X....", "X..XX", "X...X", ".XXX." } },
        { 'R', new[] { "XXXX.", "X...X", "XXXX.", "X..X.", "X...X" } },
        { 'A', new[] { ".XXX.", "X...X", "XXXXX", "X...X", "X...X" } },
        { 'D', new[] { "XXXX.", "X...X", "X...X", "X...X", "XXXX." } },
        { 'E', new[] { "XXXXX", "X....", "XXXX.", "X....", "XXXXX" } },
    };

    /// <summary>
    /// Clamps each size to a minimum (Width 32, Depth and Height 8) and rounds it down to a
    /// multiple of 8, so Width 100 becomes 96 and Width 20 becomes 32. The level scales widen and
    /// deepen only levelSpace.
    /// </summary>
    public VoxelRender(int Width, int Depth, int Height, int levelWidthScale, int levelDepthScale)
    {
        scaleDepth = levelDepthScale;
        scaleWidth = levelWidthScale;
        if (Width < 32)
        {
            Width = 32;
        }
        this.Width = Width / 8 * 8;
        if (Height < 8)
        {
            Height = 8;
        }
        this.Height = Height / 8 * 8;
        if (Depth < 8)
        {
            Depth = 8;
        }
        this.Depth = Depth / 8 * 8;
        InitRender();
    }

    /// <summary>
    /// Same clamping, with a level exactly one viewport in size.
    /// </summary>
    public VoxelRender(int Width, int Depth, int Height)
    {
        scaleDepth = 1;
        scaleWidth = 1;
        if (Width < 32)
        {
            Width = 32;
        }
        this.Width = Width / 8 * 8;
        if (Height < 8)
        {
            Height = 8;
        }
        this.Height = Height / 8 * 8;
        if (Depth < 8)
        {
            Depth = 8;
        }
        this.Depth = Depth / 8 * 8;
        InitRender();
    }

    /// <summary>
    /// Sizes all buffers from the clamped dimensions and binds the meshes. It needs a scene object
    /// named VoxelChunks with at least eight children carrying a MeshFilter, or Find or GetChild
    /// fails. It ends by starting a first build from the empty voxelScreen, so WaitGeometry has
    /// threads to wait on.
    /// </summary>
    private void InitRender()
    {
        resMult = Width / 8;
        Width2 = Width + 2;
        Depth2 = Depth + 2;
        Height2 = Height + 2;
        Depth2Height2 = Depth2 * Height2;
        sinTable = new float[Width2];
        for (int x = 0; x < Width2; x++)
        {
            // 180 / Width2 is integer division, so Width2 34 gives a whole step of 5 before
            // scaling; the result always lies within ±8.
            sinTable[x] = 8 * Mathf.Sin((180 / Width2) * x * 0.0174f + 0.261f);
        }
        voxelScreen = new byte[Width2 * Depth2 * Height2];
        levelSpace = new byte[Width * scaleWidth * Depth * scaleDepth * Height];
        for (int k = 0; k < Global.levelSize; k++)
        {
            chunks[k] = new List<VoxelObject>();
        }
        for (int k = 0; k < 8; k++)
        {
            vertices[k] = new List<Vector3>();
            triangles[k] = new List<int>();
            colors[k] = new List<Color>();
        }
        GameObject voxelChunks = GameObject.Find("VoxelChunks");
        voxelChunks.transform.position = new Vector3(-Width / 2 * 0.1f, 0, -Depth / 2 * 0.1f + 1.2f);
        for (int k = 0; k < 8; k++)
        {
            mesh[k] = voxelChunks.transform.GetChild(k).gameObject
                .GetComponent<MeshFilter>().mesh;
            // 32-bit indices let a slab exceed 65535 vertices; MarkDynamic hints that the mesh is
            // rewritten every frame.
            mesh[k].indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
            mesh[k].MarkDynamic();
        }
        RunGeom();
    }

    /// <summary>
    /// Fills all 256 entries with random colors. Integer Random.Range excludes its maximum, so
    /// channels run 0..254, and alpha is the byte 1.
    /// </summary>
    public void GenerateRandomPalette()
    {
        for (int x = 0; x < 256; x++)
        {
            palette[x] = new Color32((byte)UnityEngine.Random.Range(0, 255), (byte)UnityEngine.Random.Range(0, 255),
                (byte)UnityEngine.Random.Range(0, 255), 1);
        }
    }

    /// <summary>
    /// Copies the first 256 colors of the mesh's palette.
    /// </summary>
    public void LoadPaletteFromMesh(VoxelMesh paletteMesh)
    {
        Array.Copy(paletteMesh.colors, palette, 256);
    }

    /// <summary>
    /// Publishes the last build's count, zeroes the counter, then starts the eight slab threads.
    /// Call it only after WaitGeometry has seen the previous build finish, because t1 to t8 are
    /// overwritten and the new threads reuse the same lists and buffer.
    /// </summary>
    private void RunGeom()
    {
        renderStat = "Total Voxels: " + voxels.ToString();
        voxels = 0;
        //This splits the render process into 8 separate threads. We can run one thread on each core of our CPU
        t1 = new Thread(buildMesh1);
        // Background threads do not keep the process alive at exit.
        t1.Priority = ThreadPriority.Highest;
        t1.IsBackground = true;
        t1.Start();


        t2 = new Thread(buildMesh2);
        t2.Priority = ThreadPriority.Highest;
        t2.IsBackground = true;
        t2.Start();


        t3 = new Thread(buildMesh3);
        t3.Priority = ThreadPriority.Highest;
        t3.IsBackground = true;
        t3.Start();


        t4 = new Thread(buildMesh4);
        t4.Priority = ThreadPriority.Highest;
        t4.IsBackground = true;
        t4.Start();


        t5 = new Thread(buildMesh5);
        t5.Priority = ThreadPriority.Highest;
        t5.IsBackground = true;
        t5.Start();


        t6 = new Thread(buildMesh6);
        t6.Priority = ThreadPriority.Highest;
        t6.IsBackground = true;
        t6.Start();


        t7 = new Thread(buildMesh7);
        t7.Priority = ThreadPriority.Highest;
        t7.IsBackground = true;
        t7.Start();


        t8 = new Thread(buildMesh8);
        t8.Priority = ThreadPriority.Highest;
        t8.IsBackground = true;
        t8.Start();
    }
    /// <summary>
    /// Parameterless entry points for the Thread constructor, each fixing one slab index.
    /// </summary>
    private void buildMesh1()
    {
        buildMesh(0);
    }

    private void buildMesh2()
    {
        buildMesh(1);
    }

    private void buildMesh3()
    {
        buildMesh(2);
    }

    private void buildMesh4()
    {
        buildMesh(3);
    }

    private void buildMesh5()
    {
        buildMesh(4);
    }

    private void buildMesh6()
    {
        buildMesh(5);
    }

    private void buildMesh7()
    {
        buildMesh(6);
    }

    private void buildMesh8()
    {
        buildMesh(7);
    }
    /// <summary>
    /// Sleeps in 1 ms steps until all eight threads end. Then it advances particles two steps,
    /// draws popups, and only then calls ApplyGeom, which rewrites voxelScreen; doing that earlier
    /// would change the buffer under running threads. Both particle steps add dynamic voxels, so a
    /// moving particle shows at two positions in the next build.
    /// </summary>
    public void WaitGeometry()
    {
        while (t1.IsAlive || t2.IsAlive || t3.IsAlive || t4.IsAlive || t5.IsAlive || t6.IsAlive || t7.IsAlive || t8.IsAlive)
        {
            Thread.Sleep(1);
        }
        doDebrises();
        doDebrises();
        DrawPopups();
        ApplyGeom();
    }

    /// <summary>
    /// Emits quads for slab k, the planes startX to startX+resMult-1 of voxelScreen. With Width 32,
    /// resMult is 4, so slab 0 covers planes 1 to 4 and slab 7 planes 29 to 32, and border planes 0
    /// and 33 are never built. A filled voxel gets a face only toward an empty neighbour, and only
    /// near, top, left and right faces are tested, so bottom and far faces are never emitted.
    /// </summary>
    private void buildMesh(int k)
    {
        int startX = resMult * k + 1;
        if (vertices[k].Count > 0)
        {
            vertices[k].Clear();
            triangles[k].Clear();
            colors[k].Clear();
        }
        int visibleVoxels = 0;
        int vertexCount = 0;
        // Flat index range of the slab. i is the real address, while x, y and z are stepped
        // alongside it: y fastest, then z, then x.
        int start = startX * Height2 * Depth2;
        int end = start + resMult * Height2 * Depth2;
        int x = startX;
        // y starts at Depth2 so the first increment wraps it to 0 and advances z.
        int y = Depth2;
        int z = 0;
        for (int i = start; i < end; i++)
        {
            y++;
            if (y >= Depth2)
            {
                y = 0;
                z++;
            }
            if (z >= Height2)
            {
                z = 0;
                x++;
            }
            if (voxelScreen[i] != 0)
            {
                // Corners of the unit cube around the voxel. The left x edge takes sinTable[x-1]
                // and the right takes sinTable[x], matching the edges of neighbouring columns.
                int vertexCountBefore = vertexCount;
                Vector3 leftTopNear = new Vector3(x - 0.5f, z + 0.5f + sinTable[x - 1], y - 0.5f);
                Vector3 leftTopFar = new Vector3(x - 0.5f, z + 0.5f + sinTable[x - 1], y + 0.5f);
                Vector3 rightTopNear = new Vector3(x + 0.5f, z + 0.5f + sinTable[x], y - 0.5f);
                Vector3 rightTopFar = new Vector3(x + 0.5f, z + 0.5f + sinTable[x], y + 0.5f);
                Vector3 leftBottomNear = new Vector3(x - 0.5f, z - 0.5f + sinTable[x - 1], y - 0.5f);
                Vector3 leftBottomFar = new Vector3(x - 0.5f, z - 0.5f + sinTable[x - 1], y + 0.5f);
                Vector3 rightBottomNear = new Vector3(x + 0.5f, z - 0.5f + sinTable[x], y - 0.5f);
                Vector3 rightBottomFar = new Vector3(x + 0.5f, z - 0.5f + sinTable[x], y + 0.5f);
                Color32 color32 = palette[voxelScreen[i]];
                // Near face, shown when the cell one step lower in depth (i-1) is empty. Each face
                // adds four vertices and two triangles, (0,2,1) and (2,3,1) relative to the quad;
                // the vertex order sets the winding, so reordering it flips which side the face
                // points to.
                if (voxelScreen[i - 1] == 0)
                {
                    vertices[k].Add(leftBottomNear);
                    vertices[k].Add(rightBottomNear);
                    vertices[k].Add(leftTopNear);
                    vertices[k].Add(rightTopNear);
                    vertexCount += 4;
                    triangles[k].Add(vertexCount - 4);
                    triangles[k].Add(vertexCount - 2);
                    triangles[k].Add(vertexCount - 3);
                    triangles[k].Add(vertexCount - 2);
                    triangles[k].Add(vertexCount - 1);
                    triangles[k].Add(vertexCount - 3);
                    colors[k].Add(color32);
                    colors[k].Add(color32);
                    colors[k].Add(color32);
                    colors[k].Add(color32);
                }
                // Top face, tested against the cell one layer up.
                if (voxelScreen[i + Depth2] == 0)
                {
                    vertices[k].Add(leftTopNear);
                    vertices[k].Add(rightTopNear);
                    vertices[k].Add(leftTopFar);
                    vertices[k].Add(rightTopFar);
                    vertexCount += 4;
                    triangles[k].Add(vertexCount - 4);
                    triangles[k].Add(vertexCount - 2);
                    triangles[k].Add(vertexCount - 3);
                    triangles[k].Add(vertexCount - 2);
                    triangles[k].Add(vertexCount - 1);
                    triangles[k].Add(vertexCount - 3);
                    colors[k].Add(color32);
                    colors[k].Add(color32);
                    colors[k].Add(color32);
                    colors[k].Add(color32);
                }
                // Left faces are emitted only for columns past the middle, x > Width2 / 2, which
                // is x 18 and up when Width2 is 34.
                if (x > Width2 / 2 && voxelScreen[i - Depth2Height2] == 0)
                {
                    vertices[k].Add(leftBottomFar);
                    vertices[k].Add(leftBottomNear);
                    vertices[k].Add(leftTopFar);
                    vertices[k].Add(leftTopNear);
                    vertexCount += 4;
                    triangles[k].Add(vertexCount - 4);
                    triangles[k].Add(vertexCount - 2);
                    triangles[k].Add(vertexCount - 3);
                    triangles[k].Add(vertexCount - 2);
                    triangles[k].Add(vertexCount - 1);
                    triangles[k].Add(vertexCount - 3);
                    colors[k].Add(color32);
                    colors[k].Add(color32);
                    colors[k].Add(color32);
                    colors[k].Add(color32);
                }
                // Right face toward x+1; the border plane keeps this read inside the buffer for
                // the last slab.
                if (voxelScreen[i + Depth2Height2] == 0)
                {
                    vertices[k].Add(rightBottomNear);
                    vertices[k].Add(rightBottomFar);
                    vertices[k].Add(rightTopNear);
                    vertices[k].Add(rightTopFar);
                    vertexCount += 4;
                    triangles[k].Add(vertexCount - 4);
                    triangles[k].Add(vertexCount - 2);
                    triangles[k].Add(vertexCount - 3);
                    triangles[k].Add(vertexCount - 2);
                    triangles[k].Add(vertexCount - 1);
                    triangles[k].Add(vertexCount - 3);
                    colors[k].Add(color32);
                    colors[k].Add(color32);
                    colors[k].Add(color32);
                    colors[k].Add(color32);
                }
                // Counts the voxel as visible only if at least one face was added.
                if (vertexCountBefore < vertexCount)
                {
                    visibleVoxels++;
                }
            }
        }
        // Each thread adds its own count once; the lock serialises the shared add.
        lock (this)
        {
            voxels = voxels + visibleVoxels;
        }
    }

    /// <summary>
    /// Starts a frame by dropping last frame's dynamic voxels; static voxels persist until cleared.
    /// </summary>
    public void BeginDraw()
    {
        dynamicVoxels.Clear();
    }

    /// <summary>
    /// Starts the background build from voxelScreen as the last ApplyGeom filled it.
    /// </summary>
    public void EndDraw()
    {
        RunGeom();
    }

    /// <summary>
    /// Uploads the finished slab lists to the meshes, then rebuilds voxelScreen for the next build.
    /// It zeroes the buffer, copies the viewport window of levelSpace unless isDynamicOnly is set,
    /// and overlays dynamic voxels. Run it only while no build thread is alive.
    /// </summary>
    private void ApplyGeom()
    {
        lastRenderStat = renderStat;
        renderStat = "";
        for (int k = 0; k < 8; k++)
        {
            // An empty list leaves the mesh cleared, so a slab with no visible voxels shows
            // nothing.
            if (mesh[k].vertexCount > 0) mesh[k].Clear();
            if (vertices[k].Count > 0)
            {
                mesh[k].SetVertices(vertices[k]);
                mesh[k].SetTriangles(triangles[k], 0);
                mesh[k].SetColors(colors[k]);
                mesh[k].RecalculateNormals();
            }
        }
        Array.Clear(voxelScreen, 0, voxelScreen.Length);
        if (!isDynamicOnly)
        {
            // Clamps so the window stays inside the level; Width 32 with scaleWidth 4 allows x
            // from 0 to 96.
            viewPos.x = Mathf.Clamp(viewPos.x, 0, Width * scaleWidth - Width);
            viewPos.z = Mathf.Clamp(viewPos.z, 0, Depth * scaleDepth - Depth);
            int viewX = (int)viewPos.x;
            int viewZ = (int)viewPos.z;
            for (int x = 0; x < Width; x++)
            {
                for (int z = 0; z < Height; z++)
                {
                    // Copies one depth row of Depth bytes per (x, height) pair, from level
                    // position (x+viewX, z, viewZ) to screen position (x+1, z+1, 1), leaving the
                    // border cells zero. Buffer.BlockCopy counts bytes, which equals elements for
                    // byte arrays.
                    Buffer.BlockCopy(levelSpace, viewZ + (x + viewX) * Height * Depth * scaleDepth + z * Depth * scaleDepth, voxelScreen, 1 + (1 + x) * Depth2 * Height2 + (z + 1) * Depth2, Depth);
                }
            }
        }
        // Dynamic voxels are placed after the static copy, so they overwrite static voxels in the
        // same cell, and a later entry overwrites an earlier one.
        foreach (Voxel voxel in dynamicVoxels)
        {
            if (voxel.x >= viewPos.x && voxel.x < viewPos.x + Width && voxel.z >= viewPos.z && voxel.z < viewPos.z + Depth &&
                voxel.y >= 0 && voxel.y < Height)
            {
                // Level y is height and level z is depth, so they swap roles to match the screen
                // layout of y as depth and z as height.
                int x = voxel.x - (int)viewPos.x;
                int z = voxel.y;
                int y = voxel.z - (int)viewPos.z;
                voxelScreen[y + 1 + (z + 1) * Depth2 + (x + 1) * Depth2 * Height2] = voxel.color;
            }
        }

    }

    /// <summary>
    /// Clears everything a screen leaves behind: level, screen buffer, dynamic voxels, particles,
    /// voxel objects and popups, and puts the viewport back at 0.
    /// </summary>
    public void Reset()
    {
        ClearAll();
        debrisList.Clear();
        for (int k = 0; k < Global.levelSize; k++)
        {
            chunks[k].Clear();
        }
        popups.Clear();
        SetViewportPosition(0, 0);
    }

    /// <summary>
    /// Shows text in the dynamic layer for 60 frames, at a position relative to the viewport.
    /// </summary>
    public void AddPopup(Vector3 position, string text)
    {
        popups.Add(new Popup { position = position, text = text });
    }

    /// <summary>
    /// Writes each popup's text as dynamic voxels of color 148 at viewPos plus its offset, so
    /// popups follow the viewport. A character missing from font is skipped but still takes its
    /// 7-voxel slot: in "UP 1" only U at 0 and P at 7 are drawn. Rows are flipped, so the first
    /// string of a glyph is the top row, 4 voxels up.
    /// </summary>
    private void DrawPopups()
    {
        for (int i = 0; i < popups.Count; i++)
        {
            Popup popup = popups[i];
            for (int c = 0; c < popup.text.Length; c++)
            {
                string[] glyph;
                if (!font.TryGetValue(popup.text[c], out glyph))
                {
                    continue;
                }
                for (int row = 0; row < glyph.Length; row++)
                {
                    for (int col = 0; col < glyph[row].Length; col++)
                    {
                        if (glyph[row][col] == 'X')
                        {
                            SetVoxel(viewPos + popup.position + new Vector3(c * 7 + col, glyph.Length - 1 - row, 0), 148, Layer.Dynamic);
                        }
                    }
                }
            }
            // Removing at i-- keeps the loop on the entry that moved into slot i.
            popup.frames--;
            if (popup.frames <= 0)
            {
                popups.RemoveAt(i--);
            }
        }
    }

    /// <summary>
    /// Clears level, screen buffer and dynamic voxels; particles, objects and popups stay.
    /// </summary>
    public void ClearAll()
    {
        Array.Clear(levelSpace, 0, levelSpace.Length);
        Array.Clear(voxelScreen, 0, voxelScreen.Length);
        dynamicVoxels.Clear();
    }

    public void ClearStaticLayer()
    {
        Array.Clear(levelSpace, 0, levelSpace.Length);
    }

    public void ClearDynamicLayer()
    {
        dynamicVoxels.Clear();
    }

    /// <summary>
    /// Truncates to ints and uses only x and z.
    /// </summary>
    public void SetViewportPosition(Vector3 position)
    {
        SetViewportPosition((int)position.x, (int)position.z);
    }

    public void SetViewportPosition(int x, int z)
    {
        viewPos.x = x;
        viewPos.z = z;
    }


    /// <summary>
    /// Keeps fractions; ApplyGeom still truncates them.
    /// </summary>
    public void SetViewportPosition(float x, float z)
    {
        viewPos.x = x;
        viewPos.z = z;
    }

    public void SetVoxel(Vector3 position, byte color, Layer layer)
    {
        SetVoxel((int)position.x, (int)position.y, (int)position.z, color, layer);
    }

    /// <summary>
    /// Dynamic voxels are queued without a bounds check and filtered later in ApplyGeom. Static
    /// writes outside the level are dropped, and color 0 erases a static voxel.
    /// </summary>
    public void SetVoxel(int x, int y, int z, byte color, Layer layer)
    {
        if (layer == Layer.Dynamic)
        {
            dynamicVoxels.Add(new Voxel(x, y, z, color));
        }
        else if (x >= 0 && z >= 0 && y >= 0 && x < Width * scaleWidth && z < Depth * scaleDepth && y < Height)
        {
            levelSpace[z + (y) * Depth * scaleDepth + (x) * Height * Depth * scaleDepth] = color;
        }
    }

    public byte GetVoxel(Vector3 position, Layer layer)
    {
        return GetVoxel((int)position.x, (int)position.y, (int)position.z, layer);
    }

    /// <summary>
    /// Static reads outside the level return 0. Any layer other than Static scans dynamicVoxels
    /// linearly and returns the first match, so the cost grows with the number of dynamic voxels
    /// drawn this frame.
    /// </summary>
    public byte GetVoxel(int x, int y, int z, Layer layer)
    {
        if (layer == Layer.Static)
        {
            byte voxel = 0;
            if (x >= 0 && z >= 0 && y >= 0 && x < Width * scaleWidth && z < Depth * scaleDepth && y < Height)
            {
                voxel = levelSpace[z + (y) * Depth * scaleDepth + (x) * Height * scaleDepth * Depth];
            }
            return voxel;
        }
        else
        {
            foreach (Voxel dyn in dynamicVoxels)
            {
                if (x == dyn.x && z == dyn.z && y == dyn.y)
                {
                    return dyn.color;
                }
            }
            return 0;

        }
    }
    private static void Swap<T>(ref T x, ref T y)
    {
        T temp = y;
        y = x;
        x = temp;
    }

    public void DrawLine(Vector3 start, Vector3 end, byte color, Layer layer)
    {
        DrawLine((int)start.x, (int)start.y, (int)start.z, (int)end.x, (int)end.y,
            (int)end.z, color, layer);
    }

    /// <summary>
    /// A 3D Bresenham line: it swaps axes so x has the largest extent, steps x one voxel at a time,
    /// and moves y and z when their error terms go negative. The end point is not set, so equal
    /// endpoints draw nothing. From (0,0,0) to (4,2,0), deltax is 4, deltay 2 and err1 starts at 2,
    /// giving (0,0,0), (1,0,0), (2,1,0) and (3,1,0).
    /// </summary>
    public void DrawLine(int x0, int y0, int z0, int x1, int y1, int z1, byte color, Layer layer)
    {
        bool steep1 = Mathf.Abs(y1 - y0) > Mathf.Abs(x1 - x0);
        if (steep1)
        {
            Swap(ref x0, ref y0);
            Swap(ref x1, ref y1);
        }
        // Tested after the first swap, so x already holds the larger of the original x and y
        // extents.
        bool steep2 = Mathf.Abs(z1 - z0) > Mathf.Abs(x1 - x0);
        if (steep2)
        {
            Swap(ref x0, ref z0);
            Swap(ref x1, ref z1);
        }
        int deltax = Mathf.Abs(x1 - x0);
        int deltay = Mathf.Abs(y1 - y0);
        int deltaz = Mathf.Abs(z1 - z0);
        int err1 = deltax / 2;
        int err2 = deltax / 2;
        int dirx = x0 > x1 ? -1 : 1;
        int diry = y0 > y1 ? -1 : 1;
        int dirz = z0 > z1 ? -1 : 1;
        int y = y0;
        int z = z0;
        for (int x = x0; x != x1; x += dirx)
        {
            int dx = x;
            int dy = y;
            int dz = z;
            // Undoes the swaps in reverse order to get back to the real axes.
            if (steep2)
            {
                Swap(ref dx, ref dz);
            }
            if (steep1)
            {
                Swap(ref dx, ref dy);
            }
            SetVoxel(dx, dy, dz, color, layer);
            err1 -= deltay;
            err2 -= deltaz;
            if (err1 < 0)
            {
                y += diry;
                err1 += deltax;
            }
            if (err2 < 0)
            {
                z += dirz;
                err2 += deltax;
            }
        }
    }

    public void DrawBox(Vector3 position, Vector3 size, byte color, Layer layer)
    {
        DrawBox((int)position.x, (int)position.y, (int)position.z, (int)size.x, (int)size.y,
            (int)size.z, color, layer);
    }

    /// <summary>
    /// Fills x..x+width-1, y..y+height-1 and z..z+depth-1; zero or negative sizes draw nothing.
    /// </summary>
    public void DrawBox(int x, int y, int z, int width, int height, int depth, byte color, Layer layer)
    {
        for (int i = x; i < x + width; i++)
        {
            for (int j = z; j < z + depth; j++)
            {
                for (int k = y; k < y + height; k++)
                {
                    SetVoxel(i, k, j, color, layer);
                }
            }
        }
    }

    public void DrawSphere(Vector3 position, int radius, byte color, Layer layer)
    {
        DrawSphere((int)position.x, (int)position.y, (int)position.z, radius, color, layer);
    }

    /// <summary>
    /// Recolors only filled cells within radius of center; empty cells stay empty. The loops stop
    /// at radius-1, which loses nothing, because any offset with a coordinate of ±radius is at
    /// distance radius or more. Radius 2 covers the 27 offsets of a 3x3x3 cube, whose farthest
    /// corners are about 1.73 away.
    /// </summary>
    public void PaintSphere(Vector3 center, int radius, byte color, Layer layer)
    {
        for (int x = -radius; x < radius; x++)
        {
            for (int y = -radius; y < radius; y++)
            {
                for (int z = -radius; z < radius; z++)
                {
                    Vector3 local = new Vector3(x, y, z);
                    if (Vector3.Distance(Vector3.zero, local) < radius)
                    {
                        if (GetVoxel(center + local, layer) > 0)
                        {
                            SetVoxel(center + local, color, layer);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// A disc in the y-z plane at center's x, using the same distance test as DrawSphere with the x
    /// offset fixed at 0.
    /// </summary>
    public void DrawSphereFlatWidth(Vector3 center, int radius, byte color, Layer layer)
    {
        int x = 0;
        {
            for (int y = -radius; y < radius; y++)
            {
                for (int z = -radius; z < radius; z++)
                {
                    Vector3 local = new Vector3(x, y, z);
                    if (Vector3.Distance(Vector3.zero, local) < radius)
                    {
                        SetVoxel(center + local, color, layer);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A solid ball of every offset closer than radius, so radius 2 gives a 3x3x3 cube; it writes
    /// through the Vector3 overload of SetVoxel.
    /// </summary>
    public void DrawSphere(int x, int y, int z, int radius, byte color, Layer layer)
    {
        Vector3 center = new Vector3(x, y, z);
        for (int X = -radius; X < radius; X++)
        {
            for (int Y = -radius; Y < radius; Y++)
            {
                for (int Z = -radius; Z < radius; Z++)
                {
                    Vector3 local = new Vector3(X, Y, Z);
                    if (Vector3.Distance(Vector3.zero, local) < radius)
                    {
                        SetVoxel(center + local, color, layer);
                    }
                }
            }
        }
    }

    public void DrawMesh(VoxelMesh voxelMesh, int x, int y, int z, Layer layer)
    {
        DrawMesh(voxelMesh, new Vector3(x, y, z), layer);
    }

    /// <summary>
    /// Centres the mesh on position by subtracting half its size with integer division (width 7
    /// shifts by 3), then writes each voxel in its own color.
    /// </summary>
    public void DrawMesh(VoxelMesh voxelMesh, Vector3 position, Layer layer)
    {
        foreach (Voxel voxel in voxelMesh.voxels)
        {
            Vector3 pos = voxel.position - new Vector3(voxelMesh.width / 2, voxelMesh.height / 2,
                voxelMesh.depth / 2);
            SetVoxel(pos + position, voxel.color, layer);
        }
    }

    /// <summary>
    /// Same placement, but every voxel gets the given color.
    /// </summary>
    public void DrawMesh(VoxelMesh voxelMesh, Vector3 position, Layer layer, byte color)
    {
        foreach (Voxel voxel in voxelMesh.voxels)
        {
            Vector3 pos = voxel.position - new Vector3(voxelMesh.width / 2, voxelMesh.height / 2,
                voxelMesh.depth / 2);
            SetVoxel(pos + position, color, layer);
        }
    }

    /// <summary>
    /// Looks up a mesh stored by AddVoxelMesh; an unloaded slot is null, and the foreach in
    /// DrawMesh throws.
    /// </summary>
    public void DrawMesh(VoxelMeshName enemyMesh, Vector3 position, Layer layer)
    {
        DrawMesh(voxelMeshes[(int)enemyMesh], position, layer);
    }
    public void DrawMesh(VoxelMeshName enemyMesh, Vector3 position, Layer layer, byte color)
    {
        DrawMesh(voxelMeshes[(int)enemyMesh], position, layer,color);
    }

    /// <summary>
    /// A lifetime of int.MaxValue marks a particle that is removed when it lands, leaving its voxel
    /// in the static layer.
    /// </summary>
    public void SpawnParticle(Vector3 position, Vector3 velocity, byte color)
    {
        debrisList.Add(new Particle(position, velocity, int.MaxValue, color));
    }

    public void SpawnParticle(Vector3 position, Vector3 velocity, byte color, int lifeTime)
    {
        debrisList.Add(new Particle(position, velocity, lifeTime, color));
    }

    public void SpawnParticle(Vector3 position, Vector3 velocity, byte color, int lifeTime, float gravity)
    {
        Particle particle = new Particle(position, velocity, lifeTime, color);
        particle.gravity = gravity;
        debrisList.Add(particle);
    }

    /// <summary>
    /// Debris never expires and settles into the static layer where it lands.
    /// </summary>
    public void SpawnDebris(Vector3 position, Vector3 velocity, byte color)
    {
        SpawnParticle(position, velocity, color);
    }

    /// <summary>
    /// Runs one simulation step for every particle. Gravity is added to vertical speed and then
    /// multiplied by 1.4, with both capped at -1. Movement is tried one axis at a time, x then z
    /// then y, and each axis that enters a filled static cell reverts to prePosition on that axis.
    /// A particle still falling is drawn as a dynamic voxel; one that hits on y stops and is
    /// written into the static layer.
    /// </summary>
    private void doDebrises()
    {
        for (int i = 0; i < debrisList.Count; i++)
        {
            Particle debris = debrisList[i];
            // With gravity -0.1, later steps add -0.14, -0.196, -0.274 and so on until the value
            // reaches -1.
            debris.velocity.y += debris.gravity;
            debris.gravity *= 1.4f;
            if (debris.gravity < -1f)
            {
                debris.gravity = -1f;
            }
            if (debris.velocity.y < -1f)
            {
                debris.velocity.y = -1f;
            }
            // At expiry the particle erases the static cell at its position, where it may have
            // landed, and color 132 also erases the cell below. Removal with i-- keeps the loop on
            // the next entry.
            if (debris.lifeTime <= 0)
            {
                SetVoxel(debris.position, 0, Layer.Static);
                if (debris.color == 132)
                {
                    SetVoxel(debris.position + Vector3.down, 0, Layer.Static);
                }
                debrisList.RemoveAt(i--);
            }
            else
            {
                debris.Update();
                debris.position.x += debris.velocity.x;
                if (GetVoxel(debris.position, Layer.Static) > 0)
                {
                    // Color 133 recolors nearby filled voxels within radius 3 when it hits
                    // sideways while still moving on that axis.
                    if(debris.color == 133 && debris.velocity.x != 0)
                    {
                        PaintSphere(debris.position, 3, debris.color, Layer.Static);
                    }
                    debris.position.x = debris.prePosition.x;
                    debris.velocity.x = 0;
                }
                debris.position.z += debris.velocity.z;
                if (GetVoxel(debris.position, Layer.Static) > 0)
                {
                    if (debris.color == 133 && debris.velocity.z != 0)
                    {
                        PaintSphere(debris.position, 3, debris.color, Layer.Static);
                    }
                    debris.position.z = debris.prePosition.z;
                    debris.velocity.z = 0;
                }
                debris.position.y += debris.velocity.y;
                if (GetVoxel(debris.position, Layer.Static) > 0)
                {
                    debris.position.y = debris.prePosition.y;
                    debris.velocity = Vector3.zero;
                    // For color 133, when the cell after reverting is empty, it recolors filled
                    // voxels in four radius-3 spheres at offsets of -1 or 0 in x and z, since
                    // integer Random.Range excludes its maximum.
                    if (debris.color == 133 && GetVoxel(debris.position,Layer.Static) == 0)
                    {
                        for (int j = 0; j < 4; j++)
                        {
                            PaintSphere(
                                debris.position + new Vector3(UnityEngine.Random.Range(-1, 1), 0, UnityEngine.Random.Range(-1, 1)),
                                3, debris.color, Layer.Static);
                        }
                    }
                    SetVoxel(debris.position, debris.color, Layer.Static);
                    // Debris with the never-expiring lifetime leaves the list once it lands; timed
                    // particles stay and are erased at expiry.
                    if (debris.lifeTime == int.MaxValue)
                    {
                        debrisList.RemoveAt(i--);
                    }
                }
                else
                {
                    SetVoxel(debris.position, debris.color, Layer.Dynamic);
                }
            }
        }
    }
    /// <summary>
    /// The overloads taking a VoxelMeshName look up voxelMeshes and need that slot loaded by
    /// AddVoxelMesh.
    /// </summary>
    public void ExplodeMesh(Vector3 position, VoxelMeshName meshName)
    {
        ExplodeMesh(position, voxelMeshes[(int)meshName]);
    }

    public void ExplodeMesh(Vector3 position, VoxelMeshName meshName, float exploeRadius)
    {
        ExplodeMesh(position, voxelMeshes[(int)meshName],exploeRadius);
    }

    public void ExplodeMesh(Vector3 position, VoxelMeshName meshName, Vector3 velocity)
    {
        ExplodeMesh(position, voxelMeshes[(int)meshName], velocity);
    }

    /// <summary>
    /// Spawns one particle per mesh voxel at its centred position. Sideways speed runs from -1.0 to
    /// 0.9, from integer Random.Range(-10, 10) scaled by 0.1, upward speed is 0.3, and lifetime is
    /// 40..199 steps. It does not erase the mesh from the static layer.
    /// </summary>
    public void ExplodeMesh(Vector3 position, VoxelMesh voxelMesh)
    {
        foreach (Voxel voxel in voxelMesh.voxels)
        {
            this.SpawnParticle(position -
                               new Vector3(voxelMesh.width / 2, voxelMesh.height / 2, voxelMesh.depth / 2) +
                               voxel.position,
                new Vector3(UnityEngine.Random.Range(-10, 10) * 0.1f, 0.3f, UnityEngine.Random.Range(-10, 10) * 0.1f), voxel.color,
                UnityEngine.Random.Range(40, 200));
        }
    }
    /// <summary>
    /// Spawns a particle of the given color for every offset inside radius, whether or not a voxel
    /// is there, with sideways speed from -radius to radius-1 tenths.
    /// </summary>
    public void ExplodeSphere(Vector3 center, int radius, byte color)
    {
        for (int x = -radius; x < radius; x++)
        {
            for (int y = -radius; y < radius; y++)
            {
                for (int z = -radius; z < radius; z++)
                {
                    Vector3 local = new Vector3(x, y, z);
                    if (Vector3.Distance(Vector3.zero, local) < radius)
                    {
                        this.SpawnParticle(center + local,
                            new Vector3(UnityEngine.Random.Range(-radius, radius) * 0.1f, 0.3f, UnityEngine.Random.Range(-radius, radius) * 0.1f),
                            color, UnityEngine.Random.Range(40, 200));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same as the plain mesh explosion, with velocity x and z added to the random sideways speed;
    /// velocity.y is ignored.
    /// </summary>
    public void ExplodeMesh(Vector3 position, VoxelMesh voxelMesh, Vector3 velocity)
    {
        foreach (Voxel voxel in voxelMesh.voxels)
        {
            this.SpawnParticle(position -
                               new Vector3(voxelMesh.width / 2, voxelMesh.height / 2, voxelMesh.depth / 2) +
                               voxel.position,
                new Vector3(UnityEngine.Random.Range(-10, 10) * 0.1f + velocity.x, 0.3f, UnityEngine.Random.Range(-10, 10) * 0.1f + velocity.z), voxel.color,
                UnityEngine.Random.Range(40, 200));
        }
    }
    /// <summary>
    /// Float Random.Range includes both ends, so sideways speed lies within ±explodeRadius tenths;
    /// upward speed is 0.2.
    /// </summary>
    public void ExplodeMesh(Vector3 position, VoxelMesh voxelMesh, float explodeRadius)
    {
        foreach (Voxel voxel in voxelMesh.voxels)
        {
            this.SpawnParticle(position -
                               new Vector3(voxelMesh.width / 2, voxelMesh.height / 2, voxelMesh.depth / 2) +
                               voxel.position,
                new Vector3(UnityEngine.Random.Range(-explodeRadius,explodeRadius) * 0.1f, 0.2f, UnityEngine.Random.Range(-explodeRadius, explodeRadius) * 0.1f), voxel.color,
                UnityEngine.Random.Range(40, 200));
        }
    }

    /// <summary>
    /// Loads a mesh from the path into the slot for meshName, replacing any earlier one.
    /// </summary>
    public void AddVoxelMesh(string voxelMeshPath, VoxelMeshName meshName)
    {
        voxelMeshes[(int)meshName] = new VoxelMesh(voxelMeshPath);
    }

    /// <summary>
    /// Draws the mesh into the static layer and registers it for CrushSphere in chunk position.z /
    /// Depth, so Depth 32 and z 70 give chunk 2. The index must fall in 0..Global.levelSize-1.
    /// </summary>
    public void AddVoxelObject(Vector3 position, VoxelMeshName meshName, int energy)
    {
        DrawMesh(meshName, position, Layer.Static);

        chunks[(int)(position.z / Depth)].Add(new VoxelObject(position, voxelMeshes[(int)meshName], energy));
    }

    /// <summary>
    /// Empties every static cell within radius of center and returns what was there, including 0
    /// for cells already empty; the local list hides the voxels field.
    /// </summary>
    public List<Voxel> CutGetVoxels(Vector3 center, int radius)
    {
        List<Voxel> voxels = new List<Voxel>();
        for (int x = -radius; x < radius; x++)
        {
            for (int y = -radius; y < radius; y++)
            {
                for (int z = -radius; z < radius; z++)
                {
                    Vector3 local = new Vector3(x, y, z);
                    if (Vector3.Distance(Vector3.zero, local) < radius)
                    {
                        voxels.Add(new Voxel(local + center, GetVoxel(center + local, Layer.Static)));
                        SetVoxel(center + local, 0, Layer.Static);
                    }
                }
            }
        }
        return voxels;
    }

    /// <summary>
    /// Tests voxel objects first. Each object in center's chunk whose footprint contains center in
    /// x and z and still has energy loses one point, and one that reaches zero explodes above
    /// center.y. If no object was hit, it carves a vertical cylinder of the given radius from
    /// center.y to the top of the level, turning each filled cell into a never-expiring particle
    /// with downward speed that settles again.
    /// </summary>
    public void CrushSphere(Vector3 center, int radius)
    {

        bool objectHit = false;

        // The cast comes before the division, so center.z 70.9 with Depth 32 uses chunk 2.
        foreach (VoxelObject voxObj in chunks[(int)center.z / Depth])
        {
            if (Mathf.Abs(center.x - voxObj.position.x) < voxObj.voxelMesh.width / 2 &&
                Mathf.Abs(center.z - voxObj.position.z) < voxObj.voxelMesh.depth / 2
                && voxObj.energy > 0)
            {
                objectHit = true;
                voxObj.energy--;
                if (voxObj.energy == 0)
                {
                    ExplodeObject(voxObj.position, voxObj.voxelMesh, center.y);
                }
            }
        }

        if (!objectHit)
        {
            // Loops over Height - center.y layers, so nothing is carved when center.y is at or
            // above Height.
            for (int h = 0; h < Height - (int)center.y; h++)
            {

                for (int x = -radius; x < radius; x++)
                {

                    for (int z = -radius; z < radius; z++)
                    {
                        Vector3 local = new Vector3(x, 0, z);
                        if (Vector3.Distance(Vector3.zero, local) < radius)
                        {

                            byte vox = GetVoxel(center + local + Vector3.up * h, Layer.Static);
                            if (vox > 0)
                            {

                                SetVoxel(center + local + Vector3.up * h, 0, Layer.Static);

                                SpawnParticle(center + local + Vector3.up * h,
                               new Vector3(0, -0.3f, 0), vox);
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Treats position as the mesh centre, like DrawMesh, and frees only mesh voxels at or above
    /// height y that are still filled in the static layer, so the part below the hit stays. Each
    /// freed cell becomes a never-expiring particle with small sideways speed and no vertical
    /// speed.
    /// </summary>
    public void ExplodeObject(Vector3 position, VoxelMesh voxelMesh, float y)
    {
        position -= new Vector3(voxelMesh.width / 2,
            voxelMesh.height / 2, voxelMesh.depth / 2);
        foreach (Voxel voxel in voxelMesh.voxels)
        {
            if (position.y + voxel.y >= y)
            {
                byte vox = GetVoxel(position + voxel.position, Layer.Static);
                if (vox > 0)
                {
                    SetVoxel(position + voxel.position, 0, Layer.Static);
                    // Sideways speed runs from -0.3 to 0.2 in x and from -0.1 to 0.4 in z.
                    SpawnParticle(position + voxel.position, new Vector3(UnityEngine.Random.Range(-3, 3) * 0.1f, -0, UnityEngine.Random.Range(-3, 3) * 0.1f+0.2f), vox);
                }
            }
        }
    }
}
