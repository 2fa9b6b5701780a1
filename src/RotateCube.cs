/*
 * Turns this object each frame to face the controller's Ball, finding the controller and ball by
 * tag whenever either is missing.
 */
using UnityEngine;

public class RotateCube : MonoBehaviour {
    public GameController gameController;   //игровой контроллер

    void Start() {
        gameController = GameObject.FindGameObjectWithTag("GameCtrl").GetComponent<GameController>();  //находит игровой контроллер
    }

    void Update() {
        CubeRotation();
    }

    private void CubeRotation() {
        if (gameController != null) {
            if (gameController.Ball != null) {
                transform.LookAt(gameController.Ball.transform);
            } else {
                // The found ball is stored on the controller, so turning starts on the next frame.
                gameController.Ball = GameObject.FindGameObjectWithTag("Ball"); //ищет сферу
            }
        } else {
            gameController = GameObject.FindGameObjectWithTag("GameCtrl").GetComponent<GameController>();   //ищет игровой контроллер
        }
    }
}
