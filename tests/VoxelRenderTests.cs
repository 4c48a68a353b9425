/*
 * Exercises VoxelRender on its own through small renders from Game.NewRender: voxel storage in the
 * static and dynamic layers, meshing of the view into eight chunk meshes, falling debris and timed
 * particles, crushing objects and ground, .vox loading, popups and Reset. Each WaitGeometry
 * advances falling voxels one step, as the debris test counts, and BeginDraw empties the dynamic
 * layer.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class VoxelRenderTests
{
    [Fact]
    public void StaticAndDynamicLayersKeepTheirVoxelsInsideTheirBounds()
    {
        VoxelRender render = Game.NewRender();
        render.SetVoxel(new Vector3(3, 4, 100), 7, Layer.Static);
        render.SetVoxel(40, 4, 5, 9, Layer.Static);
        render.SetVoxel(3, 16, 5, 9, Layer.Static);
        render.SetVoxel(3, 4, 5, 11, Layer.Dynamic);

        Assert.Equal(7, render.GetVoxel(3, 4, 100, Layer.Static));
        // With this render's sizes, x 40 and y 16 lie outside and are dropped, while z 100 is
        // kept.
        Assert.Equal(0, render.GetVoxel(40, 4, 5, Layer.Static));
        Assert.Equal(0, render.GetVoxel(3, 16, 5, Layer.Static));
        Assert.Equal(11, render.GetVoxel(3, 4, 5, Layer.Dynamic));
        // The layers are separate: the dynamic 11 leaves the static cell empty.
        Assert.Equal(0, render.GetVoxel(3, 4, 5, Layer.Static));

        render.BeginDraw();
        Assert.Equal(0, render.GetVoxel(3, 4, 5, Layer.Dynamic));
    }

    [Fact]
    public void ALevelVoxelInViewBecomesFacesAndScrollsWithTheViewport()
    {
        VoxelRender render = Game.NewRender();
        render.SetVoxel(10, 5, 40, 7, Layer.Static);
        // A view from z 30 shows the voxel at z 40; the later one from 41 has passed it.
        render.SetViewportPosition(0, 30);
        render.WaitGeometry();
        render.EndDraw();
        render.WaitGeometry();
        int[] counts = Game.VertexCounts();
        // x 10 lies in the third of the eight slabs of 4 columns.
        Assert.True(counts[2] > 0);
        // All vertices come from that one slab.
        Assert.Equal(counts[2], counts.Sum());

        render.SetViewportPosition(0, 41);
        render.EndDraw();
        render.WaitGeometry();
        render.EndDraw();
        render.WaitGeometry();
        Assert.Equal(0, Game.VertexCounts().Sum());
    }

    [Fact]
    public void DebrisFallsAndSettlesWhileATimedParticleClearsItsCellWhenItExpires()
    {
        VoxelRender render = Game.NewRender();
        render.SetVoxel(5, 0, 5, 1, Layer.Static);
        render.SetVoxel(8, 0, 5, 1, Layer.Static);
        render.SpawnDebris(new Vector3(5, 8, 5), Vector3.zero, 77);
        render.SpawnParticle(new Vector3(8, 8, 5), Vector3.zero, 90, 30);
        // Without gravity a particle flies straight, as the title's do.
        render.SpawnParticle(new Vector3(12, 8, 5), Vector3.forward, 50, 40, -0f);

        render.WaitGeometry();
        // One step: the debris drops from y 8 to 7, and the gravity-free particle moves from z 5
        // to 7 without falling.
        Assert.Equal(77, render.GetVoxel(5, 7, 5, Layer.Dynamic));
        Assert.Equal(50, render.GetVoxel(12, 8, 7, Layer.Dynamic));
        for (int i = 0; i < 10; i++)
        {
            render.WaitGeometry();
        }
        // Eleven steps in, both have landed on the ground voxels at y 0 and become static at y 1.
        Assert.Equal(77, render.GetVoxel(5, 1, 5, Layer.Static));
        Assert.Equal(90, render.GetVoxel(8, 1, 5, Layer.Static));

        for (int i = 0; i < 10; i++)
        {
            render.WaitGeometry();
        }
        Assert.Equal(77, render.GetVoxel(5, 1, 5, Layer.Static));
        // Ten steps more, the debris stays, the particle's cell is cleared as it expires, and the
        // ground under it is untouched.
        Assert.Equal(0, render.GetVoxel(8, 1, 5, Layer.Static));
        Assert.Equal(1, render.GetVoxel(8, 0, 5, Layer.Static));
    }

    [Fact]
    public void CrushSphereWearsAnObjectDownAndCollapsesBareGround()
    {
        VoxelRender render = Game.NewRender();
        // A 4 x 4 footprint, 6 high, with one column of voxels in its middle.
        byte[][] column = Enumerable.Range(0, 6).Select(z => new byte[] { 2, 2, (byte)z, 5 }).ToArray();
        render.AddVoxelMesh(Game.WriteVox(4, 4, 6, column), VoxelMeshName.Tree);
        render.AddVoxelObject(new Vector3(10, 3, 10), VoxelMeshName.Tree, 2);
        Assert.Equal(5, render.GetVoxel(10, 2, 10, Layer.Static));

        render.CrushSphere(new Vector3(10, 2, 10), 2);
        // The first crush only wears the object, and the voxel survives.
        Assert.Equal(5, render.GetVoxel(10, 2, 10, Layer.Static));
        render.CrushSphere(new Vector3(10, 2, 10), 2);
        Assert.Equal(5, render.GetVoxel(10, 1, 10, Layer.Static));
        Assert.Equal(0, render.GetVoxel(10, 2, 10, Layer.Static));
        // The second removes the object's voxels from y 2 up, keeping y 1.
        Assert.Equal(0, render.GetVoxel(10, 5, 10, Layer.Static));

        render.DrawBox(20, 0, 20, 1, 6, 1, 3, Layer.Static);
        render.CrushSphere(new Vector3(20, 2, 20), 2);
        Assert.Equal(3, render.GetVoxel(20, 1, 20, Layer.Static));
        Assert.Equal(0, render.GetVoxel(20, 2, 20, Layer.Static));
        // Bare ground is cut at once, with y 2 and 5 emptied and y 1 kept.
        Assert.Equal(0, render.GetVoxel(20, 5, 20, Layer.Static));
        // The column falls back down as debris.
        for (int i = 0; i < 20; i++)
        {
            render.WaitGeometry();
        }
        // Twenty steps let the fallen voxels settle, so y 2 holds colour 3 again.
        Assert.Equal(3, render.GetVoxel(20, 2, 20, Layer.Static));
    }

    [Fact]
    public void VoxMeshTurnsTheFileUprightAndReadsItsPalette()
    {
        string file = Game.WriteVox(3, 4, 5, new[] { new byte[] { 1, 2, 3, 1 }, new byte[] { 0, 3, 4, 2 } },
            new[] { new byte[] { 10, 20, 30, 255 }, new byte[] { 40, 50, 60, 255 } });
        VoxelMesh mesh = new VoxelMesh(file);

        // The file's y and z swap, so size 3, 4, 5 becomes width 3, height 5, depth 4.
        Assert.Equal(new[] { 3, 5, 4 }, new[] { mesh.width, mesh.height, mesh.depth });
        // Each voxel follows, so (1, 2, 3) becomes (1, 3, 2) with its colour index kept.
        Assert.Equal(new[] { (1, 3, 2, 1), (0, 4, 3, 2) }, mesh.voxels.Select(v => (v.x, v.y, v.z, (int)v.color)));
        VoxelRender render = Game.NewRender();
        render.LoadPaletteFromMesh(mesh);
        // Index 2 reads the second RGBA entry, 40, 50, 60: entry i of the chunk lands at index i +
        // 1, so index 1 gets blue 30 from the first.
        Assert.Equal((byte)40, render.palette[mesh.voxels[1].color].r);
        Assert.Equal((byte)30, render.palette[1].b);
    }

    [Fact]
    public void APopupShowsRelativeToTheViewportForASecond()
    {
        VoxelRender render = Game.NewRender();
        render.SetViewportPosition(0, 16);
        render.AddPopup(new Vector3(2, 4, 10), " UPGRADE ");
        render.WaitGeometry();
        Assert.True(render.dynamicVoxels.Count > 50);
        // Popups sit relative to the view, so every voxel is at z 16 + 10 = 26.
        Assert.All(render.dynamicVoxels, voxel => Assert.Equal(26, voxel.z));
        // The U starts one character in, at x 2 + 7.
        Assert.Equal(9, render.dynamicVoxels.Min(voxel => voxel.x));

        for (int i = 0; i < 60; i++)
        {
            render.BeginDraw();
            render.WaitGeometry();
        }
        // Within 60 rounds of BeginDraw and WaitGeometry the popup expires and is no longer drawn.
        Assert.Empty(render.dynamicVoxels);
    }

    [Fact]
    public void ResetLeavesNothingOfTheLastScreen()
    {
        VoxelRender render = Game.NewRender();
        render.AddVoxelMesh(Game.WriteVox(4, 4, 4, new[] { new byte[] { 2, 2, 0, 5 } }), VoxelMeshName.Tree);
        render.AddVoxelObject(new Vector3(10, 2, 10), VoxelMeshName.Tree, 5);
        render.SetVoxel(4, 4, 4, 7, Layer.Static);
        render.SpawnParticle(new Vector3(6, 8, 6), Vector3.zero, 9, 100);
        render.AddPopup(new Vector3(0, 4, 4), "UP");
        render.SetViewportPosition(0, 20);

        render.Reset();
        render.WaitGeometry();
        Assert.Equal(0, render.GetVoxel(4, 4, 4, Layer.Static));
        Assert.Equal(0, render.GetVoxel(10, 0, 10, Layer.Static));
        // Reset also brings the view back to z 0.
        Assert.Equal(0f, render.viewPos.z);
        Assert.Empty(render.dynamicVoxels);
        // With the object gone, a crush there collapses the ground instead of wearing it down.
        render.DrawBox(10, 0, 10, 1, 4, 1, 3, Layer.Static);
        render.CrushSphere(new Vector3(10, 1, 10), 2);
        Assert.Equal(0, render.GetVoxel(10, 2, 10, Layer.Static));
    }
}
