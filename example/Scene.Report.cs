using UnityEngine;

public static partial class Scene
{
    /// <summary>The report uploader, as the game's first scene holds it (kept across scenes).</summary>
    public static void AddReport()
    {
        Add<NetworkUtil>("NetWorkUtil");
    }
}
