using UnityEngine;

/// <summary>
/// VD_SocialNetworkManager.
/// Manager of the social networks. The loaders create it with the other managers, find it with
/// FindObjectOfType, initialize it and start it; nothing else asks it for anything, so it only keeps
/// the manager life cycle.
/// </summary>
public class VD_SocialNetworkManager : VD_Manager
{
}
