/*
 * Activates preset particle objects by key when Utils raises OnPlayParticleFx, and keeps one
 * instance as a singleton. Each entry in particleFX pairs a key with a scene object.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.UI;

[Serializable]
public class ParticleFx
{
    public string key;
    public GameObject particleObj;
}

public class ParticleController : MonoBehaviour {

    public List<ParticleFx> particleFX;

    public static ParticleController instance;
    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
            instance = this;
    }


    // Use this for initialization
    void Start () {
        Utils.OnPlayParticleFx += ShowParticle;
	}

    void OnDestroy()
    {
        Utils.OnPlayParticleFx -= ShowParticle;
    }

    public void ShowParticle(string particleName)
    {
        Debug.Log("ShowParticle=" + particleName);
        GameObject particle = FindObject(particleName);
        if (particle != null)
        {
            // The object is only activated here. Nothing in this class deactivates it again.
            particle.SetActive(true);
        }
    }

    public GameObject FindObject(string name)
    {
        // The first entry with a matching key wins. An unknown key returns null, and then nothing
        // is shown.
        ParticleFx fx = particleFX.Find(x => x.key == name);
        return fx != null ? fx.particleObj : null;
    }
}
