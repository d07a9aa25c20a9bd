/*
 * Keeps the menu camera object alive across scene loads, and disabling it destroys the whole
 * GameObject.
 */
using UnityEngine;


public class MenuCameraManager : MonoBehaviour {
    public static MenuCameraManager Instance { get; private set; }

    void Awake() {
        Instance = this;
        DontDestroyOnLoad(this);
    }

    void OnDisable() {
        Destroy(gameObject);
    }
}
