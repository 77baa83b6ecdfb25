/*
 * Records, once at initialization, which terrain and terrain pixel lie under the object's
 * position, and exposes them along with a connection flag that subclasses set and clear. Reset
 * always goes through the virtual Disconnect, so each subclass decides what a disconnection
 * undoes.
 */
using UnityEngine;

public class VD_EnergyPoint : VD_Logic
{
    protected VD_PhysicsManager physicsManager;
    Vector2 connectionPixel;
    VD_Terrain connectionTerrain;
    protected bool isConnected;

    public override void Initialize()
    {
        base.Initialize();
        // Must be set before the pixel lookup below, which calls into it.
        physicsManager = VD_PhysicsManager.Instance;

        connectionPixel = CalculateConnectionPixelAndTerrain(out connectionTerrain);
    }
	
	public override void Reset()
    {
        base.Reset();
        Disconnect();
    }

    Vector2 CalculateConnectionPixelAndTerrain(out VD_Terrain pixelTerrain)
    {
        Vector2 connectionPixel = Vector2.zero;
        pixelTerrain = physicsManager.CalculateCurrentTerrain(transform.position, null, ref connectionPixel);

        return connectionPixel;
    }
    public Vector2 GetEnergyConnectionPixel()
    {
        return connectionPixel;
    }
    public VD_Terrain GetEnergyConnectionTerrain()
    {
        return connectionTerrain;
    }

    public bool IsConnected()
    {
        return isConnected;
    }

    public virtual void Disconnect() { }
}
