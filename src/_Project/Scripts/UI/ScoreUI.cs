using UnityEngine;
using UnityEngine.UI;

public class ScoreUI : MonoBehaviour
{
    [Header("杀敌数")] public GameObject scoreGameObject;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // Rewritten every frame, so the count stays current without needing change events.
        scoreGameObject.GetComponent<Text>().text = "kill: " + GameManager.Instance.GetKillNum();
    }
}
