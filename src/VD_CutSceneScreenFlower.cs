/*
 * While not hidden, moves the plane each frame by an offset found by rotating its own position
 * through a steadily growing angle and scaling it by radiumFactor, on top of the base fade
 * behaviour.
 */
using UnityEngine;

/// <summary>
/// Clase encargada de controlar el comportamiento de las pantallas de los fondos de la cutscene del inicio del juego.
/// </summary>
public class VD_CutSceneScreenFlower : VD_CutSceneScreen 
{
	#region ATTRIBUTES
	/// <summary>
	/// Angulo actual de rotación.
	/// </summary>
	private float currentAngle;

	/// <summary>
	/// Velocidad de rotación de los planos.
	/// </summary>
	public float rotationSpeed = 1f;

	/// <summary>
	/// Factor multiplicador de la distancia de los planos al centro de la cutscene.
	/// </summary>
	public float radiumFactor = 0.006f;
	#endregion

	#region METHODS
	public override void Initialize()
	{
		base.Initialize();
	}

	/// <summary>
	/// Reinicia los parámetros necesarios para inicializar de nuevo la cutscene del inicio del juego.
	/// </summary>
	public override void Reset()
	{
		base.Reset();

		// The angle restarts at 0 and one step is applied at once.
		currentAngle = 0f;
		UpdatePosition();
	}

	/// <summary>
	/// Actualiza la posición de la flor según el ángulo actual.
	/// </summary>
	private void UpdatePosition()
	{
		// 2D rotation of the current position about the origin, used as an offset rather than a
		// new position: at angle 0 and position (100, 0) the offset is (100, 0) × 0.006, so the
		// plane moves to (100.6, 0).
		float newX = Mathf.Cos(currentAngle) * transform.position.x - Mathf.Sin(currentAngle) * transform.position.y;
		float newY = Mathf.Cos(currentAngle) * transform.position.y + Mathf.Sin(currentAngle) * transform.position.x;
		transform.position = new Vector3(transform.position.x + newX * radiumFactor, transform.position.y + newY * radiumFactor, transform.position.z);
	}

	public override void Update()
	{
		if(!IsInitialized())
			return;

		base.Update();
		if(!hidden)
		{
			currentAngle += Time.deltaTime * rotationSpeed;
			// Keeps the angle within 0 to 2π; at rotationSpeed 1, one turn takes about 6.28
			// seconds.
			if(currentAngle >= Mathf.PI * 2f)
				currentAngle -= Mathf.PI * 2f;
			UpdatePosition();
		}
	}
	#endregion
}
