using UnityEngine;

/// <summary>
/// A falling particle. A lifeTime of int.MaxValue never counts down.
/// </summary>
public class Particle
{
    public Vector3 position;
    public Vector3 prePosition;
    public Vector3 velocity;
    public float gravity = -0.02f;
    public int lifeTime;
    public byte color;

    public Particle(Vector3 position, Vector3 velocity, int lifeTime, byte color)
    {
        this.position = position;
        this.prePosition = position;
        this.velocity = velocity;
        this.lifeTime = lifeTime;
        this.color = color;
    }

    public void Update()
    {
        prePosition = position;
        if (lifeTime != int.MaxValue)
        {
            lifeTime--;
        }
    }
}
