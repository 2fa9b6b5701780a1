/*
 * At start, switches to full screen at Width by Height pixels, 704 by 448 unless set in the
 * Inspector.
 */
using UnityEngine;

public class GameOptions : MonoBehaviour
{
    [SerializeField]
    private int Width = 704;
    [SerializeField]
    private int Height = 448;

    // Use this for initialization
    void Start()
    {
        Screen.SetResolution(Width, Height, true);
    }
}
