/*
 * Goal trigger: when an object tagged Ball enters, the GameController found by tag at start scores
 * one point for team A, then resets the ball and the cars.
 */
using UnityEngine;

public class GoalA : MonoBehaviour
{
    public GameController GameCTRL;

    // Use this for initialization
    void Start()
    {
        GameCTRL = GameObject.FindGameObjectWithTag("GameCtrl").GetComponent<GameController>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag.Equals("Ball"))
        {
            GameCTRL.AddPointToTeamA(1);
            GameCTRL.ResetBallPosition();
            GameCTRL.ResetCarsPosition();
        }
    }
}
