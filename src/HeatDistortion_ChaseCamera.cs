/*
 * Keeps this graphic scaled to the configured game size and centred on the game camera every
 * frame, and hides its renderer while paused; Initialize must run before Update, which reads the
 * camera captured there.
 */
using UnityEngine;

public class HeatDistortion_ChaseCamera : VD_GraphicsComponent
{
    public static HeatDistortion_ChaseCamera       Instance;
    private     VD_GameCamera       gameCamera;

    void Awake()
    {
        Instance = this;
    }

    public override void Initialize()
    {
        base.Initialize();
        gameCamera = VD_GameCamera.Instance;
    }

    public override void Pause()
    {
        base.Pause();
        renderer.enabled = false;
    }

    public override void Unpause()
    {
        base.Unpause();
        renderer.enabled = true;
    }

    public void Update()
    {

        transform.localScale = new Vector3(VD_ConfigurationManager.GetInstance().GetGameSize().x, VD_ConfigurationManager.GetInstance().GetGameSize().y, 1.0f);

        Vector3 lNewPosition = gameCamera.transform.position;
        // Keep this object's own depth.
        lNewPosition.z = transform.position.z;

        transform.position = lNewPosition;


    }

}
