/*
 * Singleton HUD element whose mesh shows one of five arcade games, chosen by name through
 * SetArcadeGame.
 */
using UnityEngine;
public class VD_HudButtonArcadeExtras : VD_HudElementTextured
{
	public static VD_HudButtonArcadeExtras Instance;
	
	//---------------------- Public Attributes ----------------------//
	public Mesh CrawlaggarMesh;
	public Mesh VaccumoreMesh;
	public Mesh ShyphonithMesh;
	public Mesh KlimethMesh;
	public Mesh CustodissMesh;
	//---------------------- Privates Attributes ----------------------//
	protected MeshFilter meshFilter;
	//---------------------- Public Methods ----------------------//
	void Awake()
	{
		Instance = this;
	}
	public override void Initialize()
	{
		meshFilter = GetComponent<MeshFilter>();
		base.Initialize();
	}
	
	public override void Reset()
	{
		base.Reset();
	}
	
	public void SetArcadeGame(string aName){
		// Names match exactly and case-sensitively; any other name, including null, falls through
		// every case and leaves the current mesh in place.
		switch(aName){
		case ("Crawlaggar"):
			// Only the shared mesh is swapped here; the mesh dimensions and HUD quad are not
			// recalculated.
			meshFilter.sharedMesh = CrawlaggarMesh;
			break;
		case("Vaccumore"):
			meshFilter.sharedMesh = VaccumoreMesh;
			break;
		case("Shyphonith"):
			meshFilter.sharedMesh = ShyphonithMesh;
			break;
		case("Klimeth"):
			meshFilter.sharedMesh = KlimethMesh;
			break;
		case("Custodiss"):
			meshFilter.sharedMesh = CustodissMesh;
			break;
		}
	}
}
