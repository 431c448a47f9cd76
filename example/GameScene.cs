// The start's MainScene: builds the game scene and registers the prefabs the game loads.
public static class GameScene
{
    public static void Register()
    {
    }
}
