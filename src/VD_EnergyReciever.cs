/*
 * Receiving end of an electricity link. It spawns its own electricity painter, remembers which
 * generator it is joined to, and drops the link when a removed quad cuts the painted path.
 * ConnectToGenerator sets the shared connected flag and Disconnect clears it; Disconnect also asks
 * the physics manager to refresh the generator it was tied to.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(VD_PaintElectricity))]
public class VD_EnergyReciever : VD_EnergyPoint
{
    public int widthQuadReciever = 30;
    public int heightQuadReciever = 30;
    
    VD_PaintElectricity paintElectricity;
    int currentConnectedGeneratorId;
    public bool lightManaged;

    public override void Initialize()
    {
        VD_GameWorldManager managerGW = VD_GameWorldManager.Instance;
        
        // Disconnect, which Reset reaches, dereferences paintElectricity, so the painter is
        // created and registered before the base initialization runs.
        GameObject paintElectricityObj = (GameObject)Instantiate(managerGW.paintElectricityPrefab, Vector3.zero, Quaternion.identity);
        paintElectricity = paintElectricityObj.GetComponent<VD_PaintElectricity>();
        paintElectricity.PreInitialize();
        paintElectricityObj.SendMessage("Initialize", null, SendMessageOptions.DontRequireReceiver);
		
        managerGW.AddLogicObject(paintElectricity.GetComponent<VD_Logic>(), true);

        base.Initialize();
    }
    
    public void CheckIfElectricityPathHasBeenCut(VD_Quad electricityRemoved)
    {
        if(IsConnected() && paintElectricity.CheckIfPathHasBeenDisconnected(electricityRemoved))
        {
            Disconnect();
        }
    }

    public void CheckIfElectricityPathHasBeenCutOutside(VD_Quad electricityRemoved)
    {
        if (IsConnected() && paintElectricity.CheckIfPathHasBeenDisconnectedOutside(electricityRemoved))
        {
            Disconnect();
        }
    }
	
	public override void Reset()
    {
        base.Reset();
        // -1 serves as the no-generator value for IsConnected(generatorId).
        currentConnectedGeneratorId = -1;
    }

    public void ConnectToGenerator(int generatorId, ref List<TerrainPosition> path, Vector3 generatorPos)
    {
        currentConnectedGeneratorId = generatorId;
        // The path is drawn just in front of the generator at its z minus 0.01; for example, a
        // generator at z = -5 gets the line at -5.01.
        paintElectricity.SetElectricityPath(ref path, transform.position, generatorPos, generatorPos.z - 0.01f);
        isConnected = true;
    }

    public bool IsConnected(int generatorId)
    {
        return isConnected && generatorId == currentConnectedGeneratorId;
    }
	
	public void SetSignalLight(bool on)
	{
	}

    public override void Disconnect()
    {
        // Only a live link triggers the refresh, so repeated Disconnect calls notify the generator
        // once.
        if (isConnected)
        {
            physicsManager.ActivateRefreshYellow(currentConnectedGeneratorId);
        }
        isConnected = false;
        paintElectricity.ClearGeometry();
    }
	
	public override void UpdateLogic()
	{
		base.UpdateLogic();
	}
}
