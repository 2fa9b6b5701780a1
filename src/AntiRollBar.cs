/*
 * Each physics step, compares left and right suspension extension and pushes the body up at the
 * more compressed wheel and down at the other, resisting roll.
 */
using UnityEngine;

public class AntiRollBar : MonoBehaviour {
    public WheelCollider WheelL;    //левое колесо
    public WheelCollider WheelR;    //правое колесо
    private Rigidbody car;   //физическое тело
    public float AntiRoll = 5000f;  //стабилизатор поперечной устойчивости

    private void Start() {
        car = GetComponent<Rigidbody>();    //получает физическое тело
    }

    private void FixedUpdate() {
        WheelHit hit;
        float travelL = 1.0f;
        float travelR = 1.0f;
        bool groundedL = WheelL.GetGroundHit(out hit);

        if (groundedL)
            travelL = (-WheelL.transform.InverseTransformPoint(hit.point).y - WheelL.radius) / WheelL.suspensionDistance;

        bool groundedR = WheelR.GetGroundHit(out hit);

        if (groundedR)
            travelR = (-WheelR.transform.InverseTransformPoint(hit.point).y - WheelR.radius) / WheelR.suspensionDistance;

        // Example: travelL 0.5 and travelR 1 give -2500, lifting the left side and pressing the
        // right down.
        var antiRollForce = (travelL - travelR) * AntiRoll;

        if (groundedL)
            car.AddForceAtPosition(WheelL.transform.up * -antiRollForce,
                   WheelL.transform.position);

        if (groundedR)
            car.AddForceAtPosition(WheelR.transform.up * antiRollForce,
                   WheelR.transform.position);
    }
}
