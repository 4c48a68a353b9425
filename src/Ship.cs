/*
 * Player ship logic called by the gameplay screen. Update reads input, moves and clamps the ship,
 * advances upgrade progress and adds a level-dependent volley of shots to the caller's list. Draw
 * renders the mesh, the hit flash, the blinking and the orbiting shield. Hit and GetPrize change
 * energy, the shield and upgrades. Update recomputes realPosition, which the shield, VelocityHit
 * and the death explosion read, so those use the value from the latest Update. The count field is
 * set from outside and acts as a timer: Draw counts it down and blinks, isImmunity is true while
 * it is positive, and Update ignores input movement while it is 40 or more.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ship {
    private VoxelMesh voxelMesh;
    /// <summary>
    /// Offset from the level position; input movement, knockback and clamping all act on this
    /// value.
    /// </summary>
    public Vector3 position;
    /// <summary>
    /// World position, rebuilt in each live Update as levelPosition plus position.
    /// </summary>
    public Vector3 realPosition;
    private Vector3 velocity;
    /// <summary>
    /// Knockback set by VelocityHit, added to position every Update and shrunk by a factor of 0.88
    /// each time.
    /// </summary>
    private Vector3 hitVelocity;
    private int shotDelayCount;
    public int level;
    public int count;
    /// <summary>
    /// Shown upgrade progress, which climbs one unit per Update toward upgradeEnergy.
    /// </summary>
    public int preUpgradeEnergy;
    public int upgradeEnergy;
    /// <summary>
    /// Frames of shield left: EnableShield sets it to activeShieldMax and Draw lowers it by one per
    /// call.
    /// </summary>
    private int activeShieldCount;
    private int localCount;
    /// <summary>
    /// With 3, holding fire shoots on every third Update: the delay counts 3, 2, 1 and fires again
    /// at 0.
    /// </summary>
    private int shotDelay=3;
    public int energy=250;
    /// <summary>
    /// Shown energy, which Draw moves toward energy by up to two units per call.
    /// </summary>
    public int preEnergy=10;
    public int maxEnergy=250;
    public float shieldReadyEnergy=250;
    private int maxUpgradeEnergy=250;
    private int activeShieldMax=350;
    private GameplayScreen screen;
    private int drawCount;
    public bool isDead;
    private bool hitted;
    private VoxelRender voxelRender;

    /// <summary>
    /// realPosition stays zero until the first Update.
    /// </summary>
    public Ship(Vector3 position, VoxelMesh shipMesh,GameplayScreen screen) {
        this.screen=screen;
        this.voxelRender=screen.gameController.voxelRender;
        this.position=position;
        this.velocity=Vector3.zero;
        this.voxelMesh=shipMesh;
    }

    /// <summary>
    /// Upgrade adds 25 toward the 250 a level-up needs. Energy adds 10, capped at maxEnergy. Shield
    /// restarts the full shield. Any other type does nothing.
    /// </summary>
    public void GetPrize(PrizeType prizeType){
        switch(prizeType){
            case PrizeType.Upgrade:
            this.upgradeEnergy +=25;
            break;
            case PrizeType.Energy:
            this.energy+=10;
            if(energy>maxEnergy)energy=maxEnergy;
            break;
             case PrizeType.Shield:
             EnableShield();
            break;
            default:
            break;
        }
    }

    public void Draw(Vector3 levelPosition){
        // Each step rechecks against energy, so the shown value stops once it lands on energy and
        // never passes it.
        for(int i=0;i<2;i++){
        if(preEnergy<energy)preEnergy++;
        if(preEnergy>energy)preEnergy--;
        }

        drawCount++;
        // Runs before the dead check, so drawCount keeps rising after death.
        if(isDead)return;

        if(activeShieldCount>0 )
        activeShieldCount--;
        // Plays once when 12 frames remain, which is when the ring starts shrinking.
        if(activeShieldCount==12){
             screen.gameController.PlayClip(screen.gameController.ShieldSound, 1.0f, 0.4f);
        }

        // The ship blinks while count is positive. The new value hides the frame when it is a
        // multiple of 4 or 5; from 20 down, 20, 16, 15, 12, 10, 8, 5, 4 and 0 are hidden. A hidden
        // frame also skips the shield.
        if(this.count>0){
            this.count--;
            if(this.count%4==0 || this.count%5==0){
                return;
            }
        }

        // Hit sets hitted. It is cleared only after one mesh draw with the extra 132 argument, so
        // a hit that lands on a hidden blink frame still shows on the next drawn frame.
        if(hitted){
            voxelRender.DrawMesh(voxelMesh,this.position+levelPosition,Layer.Dynamic,132);
            hitted=false;
        }else{
           voxelRender.DrawMesh(voxelMesh,this.position+levelPosition,Layer.Dynamic);
        }

        if(activeShieldCount>0 ){
            // The radius ramps up by one per frame for the first 12 frames and down to 0 over the
            // last 12. For example, 345 frames left gives 5 and 7 left gives 7. Anything in
            // between gives 12.
            float shieldMax=12;
             if(activeShieldCount>activeShieldMax -12){
                 shieldMax=activeShieldMax -activeShieldCount;
             }
             if(activeShieldCount<12){
                 shieldMax=activeShieldCount;
             }


            float shieldRotationSpeed=0.24f;
            localCount++;
            byte color=(byte)(162+localCount%4);
        // Eight spheres are spaced 45 degrees apart (0.0174 approximates radians per degree). The
        // ring turns 0.24 radians per drawn frame, two units below realPosition.
        for(int i=0;i<8;i++){
            float shieldPosX=shieldMax * Mathf.Sin(localCount*shieldRotationSpeed+i*45*0.0174f);
            float shieldPosZ =shieldMax * Mathf.Cos(localCount*shieldRotationSpeed+i*45*0.0174f);
            float shieldPosY=-2;

            Vector3 shieldPosition=new Vector3(this.realPosition.x+shieldPosX,this.realPosition.y+shieldPosY,this.realPosition.z+shieldPosZ);
            voxelRender.DrawSphere(shieldPosition,2,color ,Layer.Dynamic);
        }
        }

    }

    /// <summary>
    /// Resets to the full length even if a shield is already running.
    /// </summary>
    public void EnableShield(){
        activeShieldCount=this.activeShieldMax;
        screen.gameController.PlayClip(screen.gameController.ShieldSound, 1.0f, 0.7f);
    }

    public bool isImmunity(){
        if(this.count>0 || this.activeShieldCount>0){
            return true;
        }
        return false;
    }

    /// <summary>
    /// y is zeroed after normalizing, so a hit from above or below gives a push shorter than 3.
    /// That push then decays in Update.
    /// </summary>
    public void VelocityHit(Vector3 hitPosition){
        var hitDirection=this.realPosition -hitPosition;
        hitDirection.Normalize();
        hitDirection.y=0;
        this.hitVelocity= 3 *hitDirection;
        this.velocity=Vector3.zero;
    }

    /// <summary>
    /// Marks the shot disabled, then applies a fixed 5 damage.
    /// </summary>
    public void Hit(Shot shot){
        shot.disabled=true;
        Hit(5);
    }
    
    public void Hit(int power){
        // Energy only drops while the level is unfinished, but the flash and the death check run
        // either way. Death needs energy below zero, so 5 energy hit for 5 leaves the ship alive
        // at 0.
        if(!screen.levelFinished)
        this.energy-=power;
        hitted=true;
        if(energy<0){
            screen.gameController.addMegaShake(64); 
            screen.gameController.PlayClip(screen.gameController.DeadSound, 1.0f, 0.8f);       
            voxelRender.ExplodeMesh(this.realPosition,voxelMesh);
            float radiusPart=6;
            float localPartsRotationSpeed=1.2f;
        // Places four points 90 degrees apart on a radius-6 ring. Each point throws four particles
        // offset one unit along x or z. Their horizontal speed is 0.6 to 1.2 on that axis, and
        // their upward speed is 0.4 to 1.
        for(int i=0;i<4;i++){
            float particlePosX=radiusPart * Mathf.Sin(localCount*localPartsRotationSpeed+i*90*0.0174f);
            float particlePosZ =radiusPart * Mathf.Cos(localCount*localPartsRotationSpeed+i*90*0.0174f);
            float particlePosY=-1.5f+radiusPart/2*Mathf.Cos(localCount*0.5f*localPartsRotationSpeed+i*90*0.0174f);
            Vector3 partPosition=new Vector3(this.realPosition.x+particlePosX,this.realPosition.y+particlePosY,this.realPosition.z+particlePosZ);
            voxelRender.SpawnParticle(partPosition+Vector3.left,new Vector3(Random.Range(0.1f,0.2f)*radiusPart,Random.Range(0.4f,1f),Random.Range(-0.1f,0.1f)),242);
            voxelRender.SpawnParticle(partPosition+Vector3.right,new Vector3(Random.Range(-0.1f,-0.2f)*radiusPart,Random.Range(0.4f,1f),Random.Range(-0.1f,0.1f)),242);
            voxelRender.SpawnParticle(partPosition+Vector3.forward,new Vector3(Random.Range(-0.1f,0.1f),Random.Range(0.4f,1f),Random.Range(0.1f,0.2f)*radiusPart),242);
            voxelRender.SpawnParticle(partPosition+Vector3.back,new Vector3(Random.Range(-0.1f,0.1f),Random.Range(0.4f,1f),Random.Range(-0.1f,-0.2f)*radiusPart),242);
            }
            screen.gameController.PlayCrushSound();
            // Set last. From then on Update returns at once, and Draw only moves the shown energy
            // and counts frames.
            isDead=true;
            
        }
    }

    public void Update(Vector3 levelPosition, List<Shot> shots,GameplayScreen screen){
        if(isDead)return;

        // The level-up fires when the shown value reaches 250: ten Upgrade prizes, then 250 calls.
        // Both counters reset to 0, so any upgradeEnergy above 250 is dropped.
        if(preUpgradeEnergy<upgradeEnergy){       
        preUpgradeEnergy++;
        if(preUpgradeEnergy==maxUpgradeEnergy){
        upgradeEnergy=0;
        preUpgradeEnergy=0;
        screen.gameController.PlayClip(screen.gameController.PrizeSound, 0.4f, 2.6f);
        voxelRender.AddPopup(new Vector3(44,32,80)," UPGRADE ");
        level++;
        }
        }
        // Refreshed after the dead check, so after death it keeps the last live position.
        this.realPosition=levelPosition+this.position;

        
        //ХВОСТИК
        for(int i=0;i<4;i++){
            voxelRender.SpawnParticle(this.position+levelPosition+
            new Vector3(
            UnityEngine.Random.Range(-5,5),
            0,
            -5),
            Vector3.back*UnityEngine.Random.Range(1,5)*0.1f+
            Vector3.down*0.1f,
            132,UnityEngine.Random.Range(10,65));

              voxelRender.SpawnParticle(this.position+levelPosition+
            new Vector3(
            UnityEngine.Random.Range(-2,2),
            0,
            -5),
            Vector3.back*UnityEngine.Random.Range(1,7)*0.1f+
            Vector3.down*0.1f,
            148,UnityEngine.Random.Range(10,20));
        }

        float h = Input.GetAxis("Horizontal");
        float v = Input.GetAxis("Vertical");
        var moveDirection = new Vector2 (h,v);
        // Clamping to length 1 keeps diagonal input from moving faster than straight input. Full
        // tilt moves 2.1 units per Update, with the vertical axis mapped to z.
        moveDirection = Vector2.ClampMagnitude(moveDirection,1);
        this.velocity.x=moveDirection.x*2.1f;
        this.velocity.z=moveDirection.y*2.1f;

        // Input movement stops while count is 40 or more, but knockback still applies.
        if(count<40)
        this.position+=this.velocity;
        this.position+=this.hitVelocity;
        this.hitVelocity*=0.88f;

        // Limits the offset to x from 16 to Width minus 17 and z from 8 to Depth minus 17 of the
        // renderer.
        this.position.x=Mathf.Clamp(this.position.x,16,voxelRender.Width-17);
        this.position.z=Mathf.Clamp(this.position.z,8,voxelRender.Depth-17);

        if(shotDelayCount>0) shotDelayCount--;
        bool isFire=false;
        if (Input.GetAxis("FireTrigger") > 0.5f || Input.GetButton("Fire1")){
            isFire=true;
        }
        if(isFire && shotDelayCount==0){
            shotDelayCount=shotDelay;
            // Level 0 fires two straight shots from 5 units to each side. Level 1 adds a centre
            // shot and angles the side shots outward. Level 2 adds two 45-degree shots from behind
            // the wings. Higher levels reuse the level 2 pattern.
            switch(level){
                case 0:
                shots.Add(new Shot(this.position+levelPosition+Vector3.left*5,
                Vector3.forward*1f,false));
                shots.Add(new Shot(this.position+levelPosition+Vector3.right*5,
                Vector3.forward*1f,false));               
                 break;
                 case 1:
                shots.Add(new Shot(this.position+levelPosition+Vector3.left*5,
                new Vector3(-0.1f,0,0.9f),false));
                shots.Add(new Shot(this.position+levelPosition+Vector3.right*5,
                new Vector3(0.1f,0,0.9f),false)); 
                shots.Add(new Shot(this.position+levelPosition+Vector3.forward*5,
                new Vector3(0,0,1f),false));              
                 break;
                 case 2:
                shots.Add(new Shot(this.position+levelPosition+Vector3.left*5,
                new Vector3(-0.2f,0,0.8f),false));
                shots.Add(new Shot(this.position+levelPosition+Vector3.right*5,
                new Vector3(0.2f,0,0.8f),false)); 
                shots.Add(new Shot(this.position+levelPosition+Vector3.forward*5,
                new Vector3(0,0,1f),false));   
                shots.Add(new Shot(this.position+levelPosition+Vector3.right*6+Vector3.back*4,
                new Vector3(0.5f,0,0.5f),false)); 
                 shots.Add(new Shot(this.position+levelPosition+Vector3.left*6+Vector3.back*4,
                new Vector3(-0.5f,0,0.5f),false));          
                 break;
                 default:
                shots.Add(new Shot(this.position+levelPosition+Vector3.left*5,
                new Vector3(-0.2f,0,0.8f),false));
                shots.Add(new Shot(this.position+levelPosition+Vector3.right*5,
                new Vector3(0.2f,0,0.8f),false)); 
                shots.Add(new Shot(this.position+levelPosition+Vector3.forward*5,
                new Vector3(0,0,1f),false));   
                shots.Add(new Shot(this.position+levelPosition+Vector3.right*6+Vector3.back*4,
                new Vector3(0.5f,0,0.5f),false)); 
                 shots.Add(new Shot(this.position+levelPosition+Vector3.left*6+Vector3.back*4,
                new Vector3(-0.5f,0,0.5f),false));          
                 break;
            }
                // Muzzle particles and the sound go with every volley, whatever its pattern.
                voxelRender.SpawnParticle(this.position+levelPosition+Vector3.left*3,Vector3.left*1+Vector3.back,77,35);
                voxelRender.SpawnParticle(this.position+levelPosition+Vector3.left*4,Vector3.left*0.5f+Vector3.up*0.2f+Vector3.back,74,20);
                voxelRender.SpawnParticle(this.position+levelPosition+Vector3.right*3,Vector3.right*1+Vector3.back,77,35);
                voxelRender.SpawnParticle(this.position+levelPosition+Vector3.right*4,Vector3.right*0.5f+Vector3.up*0.2f+Vector3.back,74,20);
                screen.gameController.PlayClip(screen.gameController.shootSound, 0.7f, 1.0f);
            }

           
    }


}
