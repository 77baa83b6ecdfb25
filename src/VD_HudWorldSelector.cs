/*
 * Swaps the MeshFilter's shared mesh between the selected and non-selected meshes, then
 * re-measures and rebuilds the click quad; Initialize must run first to fetch the filter.
 */
using UnityEngine;

public class VD_HudWorldSelector : VD_HudElementTextured {

    public Mesh selectedMesh;
    public Mesh nonSelectedMesh;

    private MeshFilter m;

    public int world;

	public override void Initialize () {
		base.Initialize();
        m = this.GetComponent<MeshFilter>();
	}
	
    public void SetSelected(bool selected)
    {
        if(selected)
        {
            m.sharedMesh = this.selectedMesh;
        }
        else
        {
            m.sharedMesh = this.nonSelectedMesh;
        }

        this.CalculateMeshDimensions();

        this.RecalculateHudQuad();
    }
}
