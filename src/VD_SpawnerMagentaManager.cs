/*
 * Collects every VD_SpawnerMagentaEffect in the loaded scene into an array when InitializeLevel is
 * called.
 */
using UnityEngine;

public class VD_SpawnerMagentaManager
{
	private VD_SpawnerMagentaEffect[] levelMagentaSpawner;

	public void Initialize()
	{
	
	}
	
	public void InitializeLevel()
	{
		// FindObjectsOfType returns only active loaded objects, so disabled spawners are not
		// collected.
		Object[] objectsMagentaEffectSpawner = Object.FindObjectsOfType(typeof(VD_SpawnerMagentaEffect));

		levelMagentaSpawner = new VD_SpawnerMagentaEffect[objectsMagentaEffectSpawner.Length];

		int cursor = 0;
		foreach(VD_SpawnerMagentaEffect magentaEffectSpawner in objectsMagentaEffectSpawner)
		{
			levelMagentaSpawner[cursor] = magentaEffectSpawner;
			cursor++;
		}
	}

	public void Reset()
	{

	}
}
