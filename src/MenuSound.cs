using UnityEngine;

public class MenuSound : MonoBehaviour
{
    [SerializeField]
    private AudioSource[] Musics;

    private int value;

    // Start is called before the first frame update
    void Start()
    {
        // Plays one track chosen at random; the upper bound is exclusive, and an empty array
        // throws.
        value = Random.Range(0, Musics.Length);
        Musics[value].Play();   
    }
}
