using UnityEngine;

public class CarExit : MonoBehaviour
{
    // 该边界物体属于哪个主体
    public GameObject carObject;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Leaving the Map starts the car's fall. CarWillExit ignores repeat calls.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Map"))
        {
            var car = carObject.GetComponent<Car>();
            car.CarWillExit();
        }
    }
}
