/// <summary>
/// Settings of the second city scene.
/// </summary>
public static class GameConfigNew
{
    //当前场景 1或2
    public static int CurSceneIndex = 1;
}
