using UnityEngine.SceneManagement;

// The scenes of the build, as the Unity player's build settings listed them (GameController makes the
// scene at build index 2, "Play", the active one once it has loaded).
public static class GameScenes
{
    public static void Register()
    {
        SceneManager.RegisterScene("Main", MainScene.Build, 1);
        SceneManager.RegisterScene("Play", PlayScene.Build, 2);
    }
}
