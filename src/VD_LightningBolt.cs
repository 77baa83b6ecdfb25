/*
 * Random lightning over the scene. ActivateLightning puts the bolt at a random spot near the
 * camera at depth rayZ, centers the flash on the camera at flashZ, plays thunder and starts a
 * fade. UpdateState fades both until the bolt's alpha reaches zero, then counts down
 * timeBetweenRays while enabled before the next strike. A looping rain sound runs alongside: Reset
 * and Unpause start it, Disable stops it.
 */
using UnityEngine;

public class VD_LightningBolt : VD_Logic {
    /// <summary>
    /// Countdown to the next strike. It runs only after a fade ends, so with defaults strikes come
    /// about every 12 seconds: 2 seconds of fade plus 10 of waiting.
    /// </summary>
    private float timeBetweenRaysTot;
    public float timeBetweenRays = 10f;
    private bool disapearing;
    /// <summary>
    /// Base colours are read once in Initialize; after that only their alpha changes.
    /// </summary>
    private Color proofColor, flashColor;
    private bool disapeared = true;
    public float rayZ = 7f;
    public float flashZ = -8f;
    public GameObject flash = null;
    private VD_GameCamera gameCamera;
    private bool isActive;

    public override void Initialize()
    {
        base.Initialize();
        proofColor = renderer.material.GetColor("_Color");
        flashColor = flash.renderer.material.GetColor("_Color");
        timeBetweenRaysTot = timeBetweenRays;
        gameCamera = VD_GameCamera.Instance;
        // The first strike happens right on initialization, whether or not Enable has been called.
        ActivateLightning();
    }

    public void Enable()
    {
        isActive = true;
    }
   
    public override void Unpause()
    {
        base.Unpause();
        if (!gameWorldManager.IsFxPlaying("Rain", GetFxGameObject()))
            gameWorldManager.PlayFx("Rain", GetFxGameObject(), true, true);
    }

    public void Disable()
    {
        // Si le dices que pare el rayo y no está activo, va a intentar pararle el sonido también, pero no lo va a poder
        // hacer porque está todo parado. Por eso analizo antes si está activo para pararle el sonido.
        if (isActive)
            gameWorldManager.StopFx("Rain", GetFxGameObject(), true);
        isActive = false;
    }
    
    public override void Reset()
    {        
        //Desactivamos el rayo de agua
        renderer.enabled = false;

        flash.renderer.enabled = false;
        gameWorldManager.StopFx("Rain", GetFxGameObject(), false);
        gameWorldManager.PlayFx("Rain", GetFxGameObject(), true, true);
        Enable();        
        base.Reset();
    }

    protected override LogicState UpdateState()
    {
        // Si esta haciendo rayito, cada vez baja el brillo/opacidad
        if (disapearing)
        {
            // Hacemos fade del rayo de agua
            proofColor.a -= Time.deltaTime * 0.5f;
            if (proofColor.a < 0.9f)
            {
                flashColor.a -= Time.deltaTime;
                renderer.sharedMaterial.SetColor("_Color", proofColor);
                flash.renderer.sharedMaterial.SetColor("_Color", flashColor);

                renderer.enabled = true;
                flash.renderer.enabled = true;
            }
            if (proofColor.a <= 0)
            {
                disapearing = false;
                disapeared = true;
                
                // Lo desactivamos, bueno lo desactivamos para los meshRenderers, que es donde se notaran cambios (el padre del rayo_de_agua no se desactiva)
                renderer.enabled = false;
                flash.renderer.enabled = false;

                // Returning here skips the countdown for the frame in which the fade ends.
                return currentState;
            }
        }

        // Si ha desaparecido pasa el tiempo..
        if (disapeared && isActive)
        {
            timeBetweenRaysTot -= Time.deltaTime;
            // Y lo muestra cuando se cumple el tiempo
            if (timeBetweenRaysTot < 0)
            {
                timeBetweenRaysTot = timeBetweenRays;
                ActivateLightning();
            }
        }

        return currentState;
    }

    // Colocamos un rayo al azar en el eje X, y luego lo mostramos
    public void ActivateLightning()
    {
        // Colocamos aleatoriamente el rayo de agua
        Vector3 auxPos = transform.position;
        auxPos.z = rayZ;
        // The int overload of Random.Range excludes its upper bound, so x lands in [-240, 239]
        // around the camera and y in [-10, 9].
        auxPos.x = gameCamera.transform.position.x + Random.Range(-240, 240);
        auxPos.y = gameCamera.transform.position.y + Random.Range(-10, 10);
        transform.position = auxPos;

        // Le decimos que haya desaparecido
        disapeared = false;
        disapearing = true;
        // Both alphas go back to full so every fade starts from opaque.
        proofColor.a = 1;
        flashColor.a = 1;

        // Hacemos visible el rayo
        renderer.sharedMaterial.SetColor("_Color", proofColor);
        auxPos.z = flashZ;
        auxPos.x = gameCamera.transform.position.x;
        auxPos.y = gameCamera.transform.position.y;
        flash.transform.position = auxPos;
        if (gameWorldManager.PlayFx("Thunder", GetFxGameObject(), true))
        { }

        renderer.enabled = true;
        flash.renderer.enabled = true;
    }
}
