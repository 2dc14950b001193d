using UnityEngine.SceneManagement;

// The scenes of the build, as the Unity player's build settings listed them.
public static class GameScenes
{
    public static void Register()
    {
        SceneManager.RegisterScene("Main", MainScene.Build);
        SceneManager.RegisterScene("Play", PlayScene.Build);
    }
}
