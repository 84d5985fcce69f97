using UnityEngine;

/// <summary>
/// Keeps the cursor locked and hidden at the centre of the screen while the visitor walks, and frees
/// it while a panel is open (modalActive) or after Escape (escaped).
/// </summary>
public class CenterCursor : MonoBehaviour
{
    public bool modalActive;
    public bool escaped;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this.escaped = true;
        }

        bool livre = this.modalActive || this.escaped;
        Cursor.lockState = livre ? CursorLockMode.None : CursorLockMode.Locked;
        Cursor.visible = livre;
    }
}
