/*
 * Toggles a shared flipped flag when the "Perspective" input action fires, but only if the scene's
 * PlayerController reports it can flip, and broadcasts the new value through OnPerspectiveChanged.
 * Every frame the map is turned toward -90 degrees about X when flipped, or back to 0, so the
 * switch is animated rather than instant.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

public class FlipManager : MonoBehaviour {
    private PlayerInput playerInput;
    private InputAction perspectiveAction;
    private Action<InputAction.CallbackContext> onPerspective;

    [SerializeField] private GameObject map;

    public static Action<bool> OnPerspectiveChanged;
    public static bool flipped = false;

    private void Awake() {
        playerInput = GetComponent<PlayerInput>();
        perspectiveAction = playerInput.actions["Perspective"];
    }

    private void OnEnable() {
        perspectiveAction.Enable();
    }

    private void OnDisable() {
        perspectiveAction.Disable();
    }

    private void OnDestroy() {
        perspectiveAction.performed -= onPerspective;
    }

    private void Start() {
        // The lambda is stored in onPerspective so OnDestroy can remove the same delegate
        // instance, since a new lambda there would not match the subscribed one.
        perspectiveAction.performed += onPerspective = _ => Flip();
    }

    public static void Flip() {
        if(FindAnyObjectByType<PlayerController>().CanFlip()) {
            flipped = !flipped;
            OnPerspectiveChanged?.Invoke(flipped);
        }
        else {
            Debug.Log("Cant flip perspective.");
        }
    }

    private void Update() {
        float x = flipped ? -90 : 0;
        // Turns at most 10 degrees per frame, so a full 90-degree change takes nine frames
        // whatever the frame time.
        map.transform.rotation = Quaternion.RotateTowards(map.transform.rotation, Quaternion.Euler(x, 0, 0), 10f);
    }
}
