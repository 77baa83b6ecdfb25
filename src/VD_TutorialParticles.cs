/*
 * Drives one colour-trail emitter through a repeating cycle: wait, appear at the first node,
 * travel from node to node, then wait and snap back to the first node to start again. UpdateState
 * picks the phase from the enabling and disabling flags on each tick, but only while the guide is
 * shown. Show and Hide switch that on and off and clear painted marks. Initialize gathers the
 * child VD_ColorChecker components and sets the colour they expect, so it must run before Show,
 * Reset or any checker call. IsPaintedOfRightColor then reports whether every checker sees that
 * colour.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_TutorialParticles : VD_Logic
{
    public TerrainColor terrainColor = TerrainColor.Blue;
    public List<VD_Node> nodes;
    /// <summary>
    /// Index of the node each emitter is heading to, kept parallel to particles and
    /// currentDirection by list position.
    /// </summary>
    private List<int> currentNode;
    private List<VD_ColorChecker> colorCheckers;

    /// <summary>
    /// Plain average of all node positions; e.g. nodes at (0,0,0) and (4,2,0) give (2,1,0).
    /// </summary>
    public Vector3 GetCenterNodesPosition() 
    {
        int i = 0;

        Vector3 ret = Vector3.zero;
        for (i = 0; i < nodes.Count; i++) 
        {
            ret += nodes[i].transform.position;
        }

        return ret / ((float)nodes.Count);
    }

    private int particlesFaded;
    private int particlesEnabled;
    public List<Vector3> currentDirection;
    public GameObject prefabSpawner;
    public List<VD_Creator> particles;
    /// <summary>
    /// Seconds for each timed phase step: the wait before the emitter appears, and the wait after
    /// it finishes the path before it restarts.
    /// </summary>
    private float timeToFadeParticles = 1.5f;
    private bool disabling;
    private bool enabling;
    private float currentTimeToFadeParticles;
    /// <summary>
    /// Travel speed in world units per second; at 60 frames per second that is about 4.2 units a
    /// frame.
    /// </summary>
    private int spd = 250;

    public void Show()
    {
        if (isHided)
        {
            // Clears the emitter's paintings and restarts the checkers before the appearance
            // countdown begins, so the new run starts from a cleared trail.
            particles[0].DeletePaintings();
            StartCheckingColorCheckers();
            this.isHided = false;
            EnableParticles();
        }
    }

    public void Hide() 
    {
        if (!isHided)
        {
            particles[0].DeletePaintings();
            // Zeroing the timer makes the FadeParticles call below complete its step at once. That
            // puts the emitter back at the first node with enabling set, ready for the next Show.
            this.currentTimeToFadeParticles = 0.0f;
            FadeParticles();
            this.isHided = true;
        }
    }

    public override void Reset() 
    {
        // Rewinds the path index first; Hide then moves the emitter back and resets the flags, and
        // the checkers stop last.
        SetFirstNode();
        Hide();
        StopCheckingColorCheckers();
        base.Reset();
    }

    #region gameplay
    private bool isHided = true;
    public override void Initialize()
    {
        base.Initialize();

        int i = 0;
        particles = new List<VD_Creator>();
        currentDirection = new List<Vector3>();
        currentNode = new List<int>();

        //Instantiate particles;
        for (i = 0; i < 1; i++)
        {
            // Builds exactly one emitter, inactive at the first node and aimed at the second, so
            // nodes needs at least two entries.
            GameObject spawn = gameWorldManager.CreateGameObject(prefabSpawner, transform.position, Quaternion.Euler(new Vector3(0, 180, 0)));
            spawn.transform.position = nodes[0].transform.position;
            particles.Add(spawn.GetComponent<VD_Creator>());
            spawn.active = false;
            spawn.GetComponent<VD_Creator>().initPos = nodes[0].transform.position;
            currentNode.Add(0);
            currentDirection.Add(CalculateNewDir(spawn.transform.position, nodes[currentNode[0] + 1].transform.position));
        }

        // The first appearance waits a full timeToFadeParticles of shown time before the emitter
        // turns on.
        currentTimeToFadeParticles = timeToFadeParticles;
        enabling = true;

        //Son los hijos del mesh que tienen el colorChecker.
        colorCheckers = new List<VD_ColorChecker>();
        colorCheckers.Clear();
        for (i = 0; i < transform.childCount; i++)
        {
            VD_ColorChecker cc = transform.GetChild(i).GetComponent<VD_ColorChecker>();
            if (cc != null)
            {
                colorCheckers.Add(cc);
            }
        }

        for (i = 0; i < colorCheckers.Count; i++)
        {
            colorCheckers[i].colorToCheck = terrainColor;
        }
    }


    public void StartCheckingColorCheckers()
    {
        for (int i = 0; i < colorCheckers.Count; i++)
        {
            colorCheckers[i].StartChecking();
        }
    }

    public void StopCheckingColorCheckers()
    {
        for (int i = 0; i < colorCheckers.Count; i++)
        {
            colorCheckers[i].StopChecking();
        }
    }

    /// <summary>
    /// Fails on the first checker that disagrees; with no checkers it returns true.
    /// </summary>
    public bool IsPaintedOfRightColor()
    {
        for (int i = 0; i < colorCheckers.Count; i++)
        {
            if (!colorCheckers[i].IsPaintedOfRightColor())
            {
                return false;
            }
        }
       
        return true;
    }

    /// <summary>
    /// Phases run one at a time: nothing moves while enabling, and movement stops once disabling is
    /// set until the fade step restarts the cycle.
    /// </summary>
    protected override LogicState UpdateState()
    {
        if (!isHided)
        {
            if (enabling)
            {
                EnableParticles();
            }
            if (particles[0] != null && !disabling && !enabling)
            {
                MoveAllParticles();
            }
            if (disabling)
            {
                FadeParticles();
            }
        }
        return currentState;
    }

     public Vector3 GetNode(int node) 
    {
        return this.nodes[node].transform.position;
    }

    public int GetNumberOfNodes() 
    {
        return this.nodes.Count;
    }

    /// <summary>
    /// While disabling, reports the last emitter that was enabled; otherwise the first one.
    /// </summary>
    public Vector3 GetCurrentCreator() 
    {
        if (this.particles != null && disabling)
        {
            return this.particles[particlesEnabled - 1].transform.position;
        }
        else 
        {
            return this.particles[0].transform.position;
        }
    }

    /// <summary>
    /// Counts the timer down on each call. At zero it activates the creator, gives it terrainColor,
    /// rearms the timer and places the next emitter. At 60 fps, 1.5 seconds is about 90 calls.
    /// </summary>
    private void EnableParticles() 
    {
        if(currentTimeToFadeParticles <= 0.0f)
        {
            particles[0].Enable();
            particles[0].tc = terrainColor;
            currentTimeToFadeParticles = timeToFadeParticles;
            EnableNextParticle();
        }
        currentTimeToFadeParticles -= Time.deltaTime;
    }

    private void EnableNextParticle() 
    {
        particles[particlesEnabled].gameObject.active = true;
        particles[particlesEnabled].transform.position = nodes[currentNode[particlesEnabled]].transform.position;
        particlesEnabled++;


        // With one emitter this is reached on the first call, so enabling ends at once and
        // movement begins on the next tick.
        if (particlesEnabled >= particles.Count)
        {
            enabling = false;
            particlesFaded = 0;
        }
    }


    private void FadeParticles() 
    {
        if (currentTimeToFadeParticles <= 0.0f)
        {
            currentTimeToFadeParticles = timeToFadeParticles;
            FadeNextParticle();
        }
        currentTimeToFadeParticles -= Time.deltaTime;
    }

    /// <summary>
    /// Once every emitter has been counted, the cycle rewinds. Node indices, the enabled count and
    /// positions return to the first node, and enabling starts the next appearance countdown.
    /// </summary>
    private void FadeNextParticle()
    {
        particlesFaded++;
        if (particlesFaded >= particles.Count) 
        {
            disabling = false;
            enabling = true;
            for (int i = 0; i < currentNode.Count; i++) 
            {
                currentNode[i] = 0;
            }
            particlesEnabled = 0;
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].transform.position = nodes[0].transform.position;
            }
        }
    }

    private void MoveAllParticles()
    {
        for (int i = 0; i < particles.Count; i++)
        {
            if (particles[i].gameObject.active) 
            {
                Vector3 vectorito = particles[i].transform.position;
                vectorito += (currentDirection[i] * Time.deltaTime * (float)spd);
                particles[i].transform.position = vectorito;
            }
        }

        // Moves first and tests arrival afterwards, so the index advances in the same frame the
        // emitter crosses a node.
        for (int i = 0; i < particles.Count; i++)
        {
            if (particles[i].gameObject.active && ReachedNode(particles[i].transform.position, nodes[currentNode[i]].transform.position, currentDirection[i]))
            {
                currentNode[i] = currentNode[i] + 1;
                if (currentNode[i] < nodes.Count)
                {
                    currentDirection[i] = CalculateNewDir(particles[i].transform.position, nodes[currentNode[i]].transform.position);
                }
                else
                {
                    // Past the last node the index is left at nodes.Count; the disabling flag
                    // keeps MoveAllParticles from running again until the rewind.
                    StartMakingDisappearParticles();
                }
            }
        }
    }

    private void SetFirstNode() 
    {
        for (int i = 0; i < currentNode.Count; i++) 
        {
            currentNode[i] = 0;
        }
    }

    /// <summary>
    /// Unit vector in the XY plane toward the node, with z always zero; e.g. from (0,0) to (3,4)
    /// the length is 5, giving (0.6, 0.8, 0).
    /// </summary>
    private Vector3 CalculateNewDir(Vector3 partPos, Vector3 node)
    {
        Vector3 dir;
        dir.x = (node.x - partPos.x) / Mathf.Sqrt((node.x - partPos.x) * (node.x - partPos.x) + (node.y - partPos.y) * (node.y - partPos.y));
        dir.y = (node.y - partPos.y) / Mathf.Sqrt((node.x - partPos.x) * (node.x - partPos.x) + (node.y - partPos.y) * (node.y - partPos.y));
        dir.z = 0;

        Vector2 rotation;
        rotation.x = dir.x;
        rotation.y = dir.y;

        return dir;
    }

    private void StartMakingDisappearParticles() 
    {
        // Tells the creator to start disabling and switches UpdateState to the fade countdown.
        particles[0].startDisabling = true;
        disabling = true;// turnoffcreadorpocket
    }

    /// <summary>
    /// Arrival is judged on x: true once the emitter has passed the node's x in the direction
    /// of travel, or its y when the travel has no x part. E.g. moving right toward x = 10, a position of 10.2 counts.
    /// </summary>
    private bool ReachedNode(Vector3 part, Vector3 node, Vector3 dir)
    {
        if (dir.x > 0 && part.x > node.x)
            return true;
        else if (dir.x < 0 && part.x < node.x)
            return true;
        else if (dir.x == 0 && dir.y > 0 && part.y > node.y)
            return true;
        else if (dir.x == 0 && dir.y < 0 && part.y < node.y)
            return true;
        else
            return false;
    }
    #endregion
}
