/*
 * Destroys this popup object when Escape is pressed.
 */
using UnityEngine;

public class ExitGamePopup : MonoBehaviour {

    void Update () {
        if(Input.GetKeyDown(KeyCode.Escape) && gameObject != null ) {
            Destroy(gameObject);
        }
    }
}
