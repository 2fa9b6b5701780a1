/*
 * Component holding Inspector-assigned references to a MainMenuController and an InputField.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

public class InputController : MonoBehaviour
{
    [SerializeField]
    private MainMenuController MainMenuCtrl;
    [SerializeField]
    private InputField TextInput;

    // Update is called once per frame
    void Update()
    {
        
    }
    private void RaiseKeyboard()
    {
    }
}
