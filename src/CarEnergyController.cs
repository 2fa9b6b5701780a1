/*
 * Shows the car's nitro energy in the on-screen player UI as a number, a fill bar and a colour.
 * Start finds the UI by its "UIPlayer" tag. It takes the first child as the dotted fill image, and
 * the second child as the solid image whose own first child is the label, so the UI hierarchy must
 * keep that order. Online, only the car the local player owns updates the UI.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

public class CarEnergyController : MonoBehaviourPunCallbacks
{

    public CarController CarCtrl;

    private GameObject UIPlayer;
    [SerializeField] private Text EnergyText;

    [SerializeField] private Image EnergyImgDotted;
    [SerializeField] private Image EnergyImg;

    private void Start()
    {
        CarCtrl = GetComponent<CarController>();
        UIPlayer = GameObject.FindGameObjectWithTag(
            "UIPlayer");
        EnergyImgDotted = UIPlayer.transform.GetChild(0).
            GetComponent<Image>();
        EnergyImg = UIPlayer.transform.GetChild(1).
            GetComponent<Image>();
        EnergyText = UIPlayer.transform.GetChild(1).
            GetChild(0).GetComponent<Text>();
    }

    private void FixedUpdate()
    {
        if (CarCtrl.gameController.IsOnlineGame)
        {
            if (photonView.IsMine)
            {
                SetCarEnergy();
            }
        }
        else
        {
            SetCarEnergy();
        }
    }

    /// <summary>
    /// Colour bands: above 75 is green, above 40 up to 75 is yellow, 40 or less is red. Fill is
    /// energy divided by 100, so 25 gives a quarter bar.
    /// </summary>
    private void SetCarEnergy()
    {
        if (CarCtrl.CarEnergy > 75)
        {
            EnergyText.color = Color.green;
            EnergyImgDotted.color = Color.green;
            EnergyImg.color = Color.green;
        }
        else if (CarCtrl.CarEnergy > 40)
        {
            EnergyText.color = Color.yellow;
            EnergyImgDotted.color = Color.yellow;
            EnergyImg.color = Color.yellow;
        }
        else
        {
            EnergyText.color = Color.red;
            EnergyImgDotted.color = Color.red;
            EnergyImg.color = Color.red;
        }

        EnergyText.text = CarCtrl.CarEnergy.ToString();
        EnergyImgDotted.fillAmount = CarCtrl.CarEnergy / 100;
    }
}
