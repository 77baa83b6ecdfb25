/*
 * Base for cutscenes: takes control from the player the first time the scene starts, whether
 * because Born enters the required physics trigger, the game leaves the Playing state, or Born is
 * disabled at reset. Subclasses call EndCutScene to give control back and read skip after Skip is
 * called.
 */
using UnityEngine;

[RequireComponent(typeof(VD_PhysicsTrigger))]
public class VD_CutScene : VD_Logic {

    public static VD_CutScene Instance;
    private bool startCutScene;
    protected VD_InputManager inputManager;
    protected VD_MenuManager menuManager;

    protected bool skip;

    void Awake()
    {
        // The most recently awakened cutscene becomes the static instance.
        Instance = this;
    }

    public override void Initialize()
    {
        base.Initialize();
        inputManager = VD_InputManager.Instance;
        menuManager = VD_MenuManager.Instance;
        skip = false;
    }

    protected bool CutSceneStarted()
    {
        return startCutScene;
    }

    protected virtual void StartCutScene()
    {
        // Only the first start disables input; the flag stays set until Reset.
        if (!startCutScene)
        {
            inputManager.DisableControl();
        }
		startCutScene = true;
    }

    protected virtual void EndCutScene()
    {
        inputManager.EnableControl();
    }

    public override void Reset()
    {
        base.Reset();
        startCutScene = false;
        if (!gameWorldManager.IsBornEnabled())
        {
            StartCutScene();
        }
    }

    public override void UpdateLogic()
    {
        base.UpdateLogic();

        // Checked on every logic update, so any state other than Playing starts the cutscene.
        if(menuManager.GetGameState() != GameState.Playing)
        {
            StartCutScene();
        }
    }

    protected bool IsBorn(VD_Physics p)
    {
        // Compares instance IDs, so only Born's own physics object starts the scene.
        return p.gameObject.GetInstanceID() == gameWorldManager.GetBorn().GetBornPhysics().gameObject.GetInstanceID();
    }

    /* PHYSICS CALLBACKS */

    protected void PhysicsTriggerEnter(VD_Physics col)
    {
        if (IsBorn(col))
        {
            StartCutScene();
        }
    }

    public virtual void Skip()
    {
        skip = true;
    }
}
