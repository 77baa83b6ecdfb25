/*
 * Spreads a grid of paint particles over a rectangle centered on this object, each with random
 * jitter, rotation, scale and spin, and lets other code change their animation or finish them.
 * Initialize sizes the slot array from the partition counts. ActivateAllParticles fills every
 * slot, and Reset finishes them all.
 */
using UnityEngine;

public class VD_ChallengeWorldWithVoid : VD_Logic {

    public float rotationSpeedForParticles = 1.0f;
    public float rotationVariation = 0.2f;
    public float particlesScale = 20.0f;
    public float particlesScaleVariation = 5.0f;
    /// <summary>
    /// Grid columns and rows; the slot array is sized from them in Initialize, so changing them
    /// later breaks the index mapping.
    /// </summary>
    public int numXPartitions = 5;
    public int numYPartitions = 5;
    public float positionVariation = 5.0f;
    public float quadWidth = 50;
    public float quadHeight = 50;
    protected VD_LogicParticle[] voidParticles;
    [System.NonSerialized]
    public VD_Quad quad;
    public override void Initialize()
    {
        voidParticles = new VD_LogicParticle[numXPartitions * numYPartitions];

        base.Initialize();
    }

    public override void Reset()
    {
        base.Reset();
        DisactivateAllParticles();
    }

    private Vector3 GetQuadDistributedPosition(int particleVectorPosition)
    {
        float partitionWidth = quadWidth / numXPartitions;
        float partitionHeight = quadHeight / numYPartitions;

        // Slots run column by column. With a 5x5 grid over 50x50, index 7 is column 1, row 2,
        // giving offset (5+10-25, 5+20-25) = (-10, 0) from the center.
        int xPosition = particleVectorPosition / numYPartitions;
        int yPosition = particleVectorPosition % numYPartitions;

        Vector3 pos = new Vector3(partitionWidth * 0.5f + partitionWidth * xPosition - quadWidth * 0.5f,
            partitionHeight * 0.5f + partitionHeight * yPosition - quadHeight * 0.5f, 0) + transform.position;
        pos.z = 0; //Move always in z=0

        return pos;
    }

    private void SpawnOneParticle(int particleVectorPosition, string particleAnimation)
    {
        Quaternion rot = Quaternion.Euler(new Vector3(0, 0, Random.value * 360));


        // We distribute the particles all over the quad.
        Vector3 pos = GetQuadDistributedPosition(particleVectorPosition);
        // Jitter is up to half of positionVariation each way (±2.5 at 5), and z is placed 0.01 in
        // front of this object.
        pos = new Vector3(pos.x + positionVariation * (0.5f - Random.value), pos.y + positionVariation * (0.5f - Random.value),
            transform.position.z - 0.010f);

        // Scale falls in (particlesScale - variation, particlesScale], e.g. (15, 20] with the
        // defaults.
        float scale = particlesScale - Random.value * particlesScaleVariation;
        voidParticles[particleVectorPosition] = gameWorldManager.InitParticle(ParticleType.Paint, TextAnchor.MiddleCenter,
            pos, rot, scale, particleAnimation);
        // InitParticle may return null; that slot then stays null and gets no animation or spin.
        if (voidParticles[particleVectorPosition] != null)
        {
            if (particleAnimation.CompareTo("BlackIdle") == 0 || particleAnimation.CompareTo("EraseWhiteIdle") == 0)
            { // These are animations with three frames, we will randomize this one
                voidParticles[particleVectorPosition].SetRandomFrame();
            }
            // Spin speed lies in (0.8, 1.0] with the defaults, and its sign alternates by slot
            // index.
            float voidRotationSpeed = rotationSpeedForParticles - rotationVariation * Random.value;
            if (particleVectorPosition % 2 == 0) 
            { // Even ones move in one way and odd ones in the other
                voidRotationSpeed = -voidRotationSpeed;
            }
            voidParticles[particleVectorPosition].AutoRotate(voidRotationSpeed);
        }

        // Rebuilt with the same values on every spawn and stays null until the first spawn.
        quad = new VD_Quad(new Vector3(quadWidth * 0.5f, quadHeight * 0.5f, 0) + transform.position, quadWidth, quadHeight);
    }

    public void SetAnimation(int particleVectorPosition, string particleAnimation)
    {
        // Assumes the slot already holds a particle.
        voidParticles[particleVectorPosition].SetAnimation(particleAnimation);
    }

    public void SetAnimationToAllParticles(string particleAnimation)
    {
        for (int i = 0; i < voidParticles.Length; i++)
        {
            if (voidParticles[i] != null)
            {
                voidParticles[i].SetAnimation(particleAnimation);
            }
        }
    }

    public int GetNumParticles()
    {
        return voidParticles.Length;
    }

    public void DisactivateParticles(int numParticles)
    {
        // Finishes at most numParticles particles whose state is not Disactivated, taking the
        // lowest indices first; null slots are not counted.
        for (int i = 0, j = 0; j < voidParticles.Length && i < numParticles; j++)
        {
            if (voidParticles[j] != null && voidParticles[j].GetCurrentState() != LogicState.Disactivated)
            {
                voidParticles[j].FinishParticle();
                i++;
            }
        }
    }

    public void DisactivateAllParticles()
    {
        for (int i = 0; i < voidParticles.Length; i++)
        {
            if (voidParticles[i] != null)
            {
                voidParticles[i].FinishParticle();
            }
        }
    }

    public void ActivateAllParticles(string particleAnimation)
    {
        for (int i = 0; i < voidParticles.Length; i++)
        {
            // Replaces each slot's reference with a newly spawned particle.
            SpawnOneParticle(i, particleAnimation);
        }
    }
}
