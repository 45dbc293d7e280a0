using UnityEngine;

public class CarBounds : MonoBehaviour {
    // 该边界物体属于哪个主体
    public GameObject carObject;
    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// carObject must carry an AICar. A marker leaving the Map is recorded, and one re-entering is
    /// removed.
    /// </summary>
    private void OnTriggerExit(Collider other) {
        if (other.gameObject.CompareTag("Map")) {
            var ai = carObject.GetComponent<AICar>();
            ai.boundExitMap(this.transform);
        }
    }

    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.CompareTag("Map")) {
            var ai = carObject.GetComponent<AICar>();
            ai.boundEnterMap(this.transform);
        }
    }
}
