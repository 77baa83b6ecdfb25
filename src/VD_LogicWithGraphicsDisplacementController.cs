/*
 * Wraps a VD_GraphicsDisplacementController built from the first VD_PhysicsMovable and
 * VD_GraphicsComponent found on this object or its children. The controller is reset along with
 * this logic and updates its displacement after each base logic update. Fx calls are directed at
 * the movable's GameObject.
 */
using UnityEngine;

public class VD_LogicWithGraphicsDisplacementController : VD_Logic
{
    VD_GraphicsDisplacementController graphicsDisplacementController;
    private GameObject fxGameObject;
    
    public override void Initialize()
    {
        VD_PhysicsMovable movable = transform.GetComponentInChildren<VD_PhysicsMovable>();
        fxGameObject = movable.gameObject;
        graphicsDisplacementController = new VD_GraphicsDisplacementController();
        graphicsDisplacementController.Initialize(movable, transform.GetComponentInChildren<VD_GraphicsComponent>());
        base.Initialize();
    }

    public override void Reset()
    {
        graphicsDisplacementController.Reset();
        base.Reset();
    }

    public override void UpdateLogic()
    {
        base.UpdateLogic();
        graphicsDisplacementController.UpdateDisplacement();
    }

    public override GameObject GetFxGameObject()
    {
        return fxGameObject;
    }
}
