/*
 * Background plane that slides along a fixed line out from centralPosition toward a target
 * distance while its scale pulses. Initialize records the direction and the starting distance.
 * SetTargetDistanceToScreenCenter picks a target as a fraction of that distance,
 * SetSpeedRelativeFactor scales how fast it gets there, and Update steps toward it each frame
 * while not hidden.
 */
using UnityEngine;

/// <summary>
/// Clase encargada de controlar el comportamiento de los fondos del vacio de la cutscene del inicio del juego.
/// </summary>
public class VD_CutSceneScreenVoid : VD_CutSceneScreen 
{
	#region ATTRIBUTES
	/// <summary>
	/// Distancia al centro de la cutscene.
	/// </summary>
	private float distanceToScreenCenter;

	/// <summary>
	/// Distancia inicial al centro de la cutscene.
	/// </summary>
	private float initialDistanceToScreenCenter;

	/// <summary>
	/// Distancia objetivo al centro de la cutscene.
	/// </summary>
	private float targetDistanceToScreenCenter;

	/// <summary>
	/// Dirección de movimiento.
	/// </summary>
	private Vector3 moveDirection;

	/// <summary>
	/// Escala inicial.
	/// </summary>
	private Vector3 initialScale;

	/// <summary>
	/// Velocidad relativa.
	/// </summary>
	private float speedRelativeFactor;

	
	/// <summary>
	/// Velocidad a la que se moverá el plano cuando se muestre.
	/// </summary>
	public float moveSpeedShow = 10f;
	
	/// <summary>
	/// Velocidad a la que se moverá el plano cuando se oculte.
	/// </summary>
	public float moveSpeedHide = 30f;
	
	/// <summary>
	/// Porcentaje de escalado.
	/// </summary>
	public float scaleVariationPerc = 0.2f;
	
	/// <summary>
	/// Velocidad relativa al escalado del plano.
	/// </summary>
	public float scalingSpeed = 0.1f;

	/// <summary>
	/// Posición del centro de la cutscene.
	/// </summary>
	public Vector2 centralPosition = new Vector3(0f, 40f);
	#endregion

	#region METHODS
	public override void Initialize()
	{
		base.Initialize();

		// Unit vector from the centre to the plane in the XY plane; it never changes, so the plane
		// only moves along this line.
		moveDirection = new Vector2(transform.position.x, transform.position.y) - centralPosition;
		moveDirection.z = 0f;
		moveDirection.Normalize();

		initialDistanceToScreenCenter = Vector2.Distance(new Vector2(transform.position.x, transform.position.y), centralPosition);
		// Target and current distance start equal, so the plane stays put until a new target is
		// set.
		targetDistanceToScreenCenter = initialDistanceToScreenCenter;
		distanceToScreenCenter = initialDistanceToScreenCenter;

		initialScale = transform.localScale;
		speedRelativeFactor = 1f;
	}

	public void SetSpeedRelativeFactor(float relativefactor)
	{
		speedRelativeFactor = relativefactor;
	}

	public void SetTargetDistanceToScreenCenter(float perc)
	{
		// With a starting distance of 50, perc 0.5 gives a target of 25 and perc 1 restores 50.
		targetDistanceToScreenCenter = initialDistanceToScreenCenter * perc;
	}

	/// <summary>
	/// Actualiza la posición del fondo según la distancia al centro actual.
	/// </summary>
	private void UpdatePosition()
	{
		transform.position = new Vector3(centralPosition.x + distanceToScreenCenter * moveDirection.x, centralPosition.y + distanceToScreenCenter * moveDirection.y, transform.position.z);
	}

	public void ForceToTargetDistance()
	{
		distanceToScreenCenter = targetDistanceToScreenCenter;
		UpdatePosition();
	}

	/// <summary>
	/// Reinicia los parámetros necesarios para inicializar de nuevo la cutscene del inicio del juego.
	/// </summary>
	public override void Reset()
	{
		base.Reset();

		SetTargetDistanceToScreenCenter(1f);
		ForceToTargetDistance();
		speedRelativeFactor = 1f;
	}
	
	public override void Update()
	{
		if(!IsInitialized())
			return;
		
		base.Update();
		if(!hidden)
		{
			// Moving outward uses moveSpeedHide (30 by default) and inward moveSpeedShow (10),
			// both times speedRelativeFactor; the distance is clamped so it stops exactly on the
			// target.
			if(distanceToScreenCenter < targetDistanceToScreenCenter)
			{
				distanceToScreenCenter += Time.deltaTime * moveSpeedHide * speedRelativeFactor;
				if(distanceToScreenCenter >= targetDistanceToScreenCenter)
					distanceToScreenCenter = targetDistanceToScreenCenter;

				UpdatePosition();
			}
			else if(distanceToScreenCenter > targetDistanceToScreenCenter)
			{
				distanceToScreenCenter -= Time.deltaTime * moveSpeedShow * speedRelativeFactor;
				if(distanceToScreenCenter <= targetDistanceToScreenCenter)
					distanceToScreenCenter = targetDistanceToScreenCenter;

				UpdatePosition();
			}

			// Scale swings between 0.8 and 1.2 of the initial scale at the defaults; with
			// scalingSpeed 0.1 one cycle lasts about 63 seconds, and since Time.time is used,
			// planes with equal settings pulse in step.
			transform.localScale = initialScale + initialScale * scaleVariationPerc * Mathf.Sin(Time.time * scalingSpeed);
		}
	}
	#endregion
}
