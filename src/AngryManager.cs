using UnityEngine;

/// <summary>
/// Which angry expression shows over agents at each node: picNames[i] for the node named nodeNames[i].
/// </summary>
public class AngryManager : MonoBehaviour
{
    public static AngryManager instance;

    public string[] nodeNames;
    public string[] picNames;

    void Awake()
    {
        instance = this;
    }

    public string GetPicNameByNodeName(string nodeName)
    {
        for (int i = 0; i < nodeNames.Length; i++)
        {
            if (nodeNames[i] == nodeName)
            {
                return picNames[i];
            }
        }
        return null;
    }
}
