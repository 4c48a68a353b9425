using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stack of spheres that shrink by 10% per part. It rises out of the ground and then sways.
/// </summary>
public class Tentacle {
    public Vector3 position;
    private float localCount=0;
    private float startAngle;
    private float tentacleRadius;    
    private List<Vector3> parts= new List<Vector3>();

    public Tentacle(Vector3 position,int partsCount){
        this.position=position;
        // Both the vertical spacing and the sphere size start at partsCount and shrink by 0.9 per
        // part, so with 3 parts the heights are 0, 3 and 5.4.
        float localRadius=partsCount;
        for(int i=0;i<partsCount;i++){
            parts.Add(new Vector3(0,i*localRadius,0));
            localRadius*=0.9f;          
        }
    }

    public void Draw(VoxelRender voxelRender){
        float localScale=parts.Count;
        Vector3 sway=Sway();
        for(int i=0;i<parts.Count;i++){
        // The sway amplitude grows with the part index, so the base stays put and the tip swings
        // the widest.
        Vector3 part=parts[i]+i*sway;
        voxelRender.DrawSphere(position+part,(int)localScale,(byte)(98-8*i%32),Layer.Dynamic);
        localScale*=0.9f;
        }
    }

    public bool CheckCollision(Vector3 hitPosition,float hitRadius){
        // Uses the same radius series and sway as Draw so hits line up with the spheres that are
        // drawn. Returns on the first part that overlaps.
        float shotScale=parts.Count;
        Vector3 sway=Sway();
        int i=0;
        foreach (var part in parts) {
            if(Vector3.Distance(part+i*sway+position,hitPosition)<shotScale+hitRadius)
            {
               return true; 
            }
            shotScale*=0.9f;
            i++;
        }
        return false;

    }
    
    // The sideways sway of one part step; the x-based phase keeps tentacles from moving in step.
    private Vector3 Sway(){
        return new Vector3(tentacleRadius*Mathf.Sin(localCount-0.0174f*16*position.x/4),0,
            tentacleRadius*Mathf.Sin(localCount-0.0174f*4f*4*position.x));
    }

    public void Update(VoxelRender voxelRender){
        // While below height 4 it climbs 0.5 per frame, cutting holes in the static ground and
        // throwing debris. tentacleRadius drops here, so the sway stays small during the rise.
        if(position.y<4){
            position.y+=0.5f;    
            voxelRender.DrawSphere(new Vector3
            (position.x+UnityEngine.Random.Range(-8,8),
            4,
            position.z+UnityEngine.Random.Range(-4,12))
            ,5,0,Layer.Static);
            voxelRender.DrawSphere(new Vector3
            (position.x+UnityEngine.Random.Range(-8,8),
            4,
            position.z+UnityEngine.Random.Range(-4,12))
            ,5,0,Layer.Static);

            voxelRender.SpawnParticle(new Vector3
            (position.x+UnityEngine.Random.Range(-8,8),
            4,
            position.z+UnityEngine.Random.Range(-4,12))
            ,Vector3.up*0.3f
            ,98);
             voxelRender.SpawnParticle(new Vector3
            (position.x+UnityEngine.Random.Range(-8,8),
            4,
            position.z+UnityEngine.Random.Range(-4,12))
            ,Vector3.up*0.3f
            ,97);
            tentacleRadius-=0.05f;
        }
        // The sway phase advances faster the higher the tentacle sits. The radius then grows
        // toward about 5.5.
        localCount+=0.0024f*(position.y+22);
        if(tentacleRadius<5.5f)tentacleRadius+=0.1f;
    }
}
