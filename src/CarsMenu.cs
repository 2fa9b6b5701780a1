/*
 * Shows one car of Cars at a time and cycles forward or back with wraparound. It also hides the
 * Buttons panel when a click or touch starts outside the UI, and shows it again once nothing is
 * pressed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Photon.Pun;

public class CarsMenu : MonoBehaviour {
    public GameObject Buttons;
    public GameObject[] Cars;

    private int currentCar = 0;

    private void Start() {
        Cars[0].SetActive(true);
    }

    public void NextCar() {
        Cars[currentCar].SetActive(false);
        currentCar++;
        if (currentCar >= Cars.Length) {
            currentCar = 0;
        }
        Cars[currentCar].SetActive(true);
    }

    public void PreviousCar() {
        Cars[currentCar].SetActive(false);
        currentCar--;
        if (currentCar < 0) {
            // Stepping back from index 0 wraps to the last car, for example index 2 of three.
            currentCar = (Cars.Length - 1);
        }
        Cars[currentCar].SetActive(true);
    }

    private void Update() {
        if (((Input.GetMouseButtonDown(0)) && (!EventSystem.current.IsPointerOverGameObject()))
            || ((Input.touchCount > 0)
                && (Input.GetTouch(0).phase == TouchPhase.Began)
                && (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)))) {
            Buttons.SetActive(false);
        } else if ((Input.touchCount == 0) && (!Input.GetMouseButton(0))) {
            Buttons.SetActive(true);
        }
    }
}
