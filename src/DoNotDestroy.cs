/*
 * Keeps the first instance alive across scene loads. Whenever the scene named "Play" unloads, it
 * raises OnDisconnectPhoton with "scene_load" and shows the MainMenu screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Photon.Chat;
using System;
using DG.Tweening;
using Photon.Realtime;

public class DoNotDestroy : MonoBehaviour
{
    private static DoNotDestroy instance;

    public static event Action<string> OnDisconnectPhoton;



    private void Awake()
    {
        // A later copy is not destroyed and still subscribes below, so each live copy reacts to
        // the Play unload.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }


        SceneManager.sceneUnloaded += OnSceneUnloaded;
    }



    private void OnDestroy()
    {
        SceneManager.sceneUnloaded -= OnSceneUnloaded;
    }



    private void OnSceneUnloaded(Scene scene)
    {        
        if(scene.name == "Play")
        {            
            // Listeners receive "scene_load" as the reason string.
            OnDisconnectPhoton("scene_load");
            Utils.ShowScreen("MainMenu");
        }
    }



    // Start is called before the first frame update
    void Start()
    {
    }



    // Update is called once per frame
    void Update()
    {

    }
}
