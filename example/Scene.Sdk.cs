/// <summary>The partner SDK's test scene: MainScript, whose public methods are its buttons.</summary>
public static partial class Scene
{
    public static void AddSdk()
    {
        Add<MainScript>("SDK Test");
    }
}
