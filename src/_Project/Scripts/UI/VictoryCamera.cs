using UnityEngine;

public class VictoryCamera : MonoBehaviour
{
    [Header("胜利粒子")] public GameObject victoryEF;

    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void OnEnable()
    {
        // Particles play each time the camera is switched on.
        victoryEF.GetComponent<ParticleSystem>().Play();
    }
}
