/*
 * A pickup that adds EnergyQuantity to a car touching its trigger, then hides its light and model.
 * Start takes the first two children as the light and the model. While IsRecharging is set,
 * touches are ignored, and UpAgain shows both parts again after TimeToAwaitToRecharge seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Energy : MonoBehaviour
{
    [SerializeField] GameObject EnergyLight;
    [SerializeField] GameObject EnergyGO;

    [SerializeField] private float EnergyQuantity = 25;
    [SerializeField] private float TimeToAwaitToRecharge = 10;

    private bool IsRecharging;


    private void Start()
    {
        EnergyLight = transform.GetChild(0).gameObject;
        EnergyGO = transform.GetChild(1).gameObject;
    }

    IEnumerator UpAgain()
    {
        yield return new WaitForSeconds(TimeToAwaitToRecharge);
        EnergyLight.SetActive(true);
        EnergyGO.SetActive(true);
        IsRecharging = false;
        

    }

    private void OnTriggerEnter(Collider other)
    {
        if (IsRecharging)
        {
            return;
        }
        // Only colliders tagged Car count. CarController is checked first, so an object with both
        // controllers is charged once; a Car-tagged object with neither still uses up the pickup.
        if (other.tag.Equals("Car"))
        {
            if (other.transform.GetComponent<CarController>() != null)
            {
                CarController CarCtrl = other.transform.GetComponent<CarController>();
                CarCtrl.AddEnergy(EnergyQuantity);
            }
            else if (other.transform.GetComponent<CarCPUController>() != null)
            {
                CarCPUController CarCtrl = other.transform.GetComponent<CarCPUController>();
                CarCtrl.AddEnergy(EnergyQuantity);
            }
            EnergyLight.SetActive(false);
            EnergyGO.SetActive(false);

            IsRecharging = true;
            StartCoroutine(UpAgain());
        }

    }
}
