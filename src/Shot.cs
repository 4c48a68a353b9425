/*
 * Moves a projectile by its velocity each Update and disables it once it is 256 units past the
 * level's z, or on its 361st Update. Draw paints a four-voxel streak.
 */
using UnityEngine;

public class Shot {
    public Vector3 position;
    public Vector3 velocity;
    public bool disabled;
    public bool isEnemy;
    private int flip=1;
    private int lifeTime=360;

    public Shot(Vector3 position,Vector3 velocity,bool isEnemy){
        this.position=position;
        this.velocity=velocity;
        this.isEnemy=isEnemy;
    }

    public void Update(Vector3 levelPosition){
        this.lifeTime--;
        this.position+=velocity;
        if(this.position.z>levelPosition.z+256 || this.lifeTime<0){
            this.disabled=true;
        }
    }
    public void Draw(VoxelRender voxelRender){
        
        // Enemy streaks space voxels two velocity steps apart. flip alternates between 1 and -1,
        // giving 165/163 for enemies and 149/147 otherwise.
        if(isEnemy==true){
        for(int i=0;i<4;i++){
             voxelRender.SetVoxel(this.position+this.velocity*i*2,(byte)(164+this.flip),Layer.Dynamic);   
              }
        }else{
        for(int i=0;i<4;i++){
             voxelRender.SetVoxel(this.position+this.velocity*i,(byte)(148+this.flip),Layer.Dynamic);   
              }
        }
         this.flip*=-1;
    }
}
