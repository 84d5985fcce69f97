/*
 * Holds the shared panel flags that click and key handlers check before opening anything, and
 * opens or closes the Escape menu. Escape opens the menu only while no info, contribute, message
 * or document panel is up. Opening the menu freezes the first-person controller until
 * DesativarModal restores it.
 */
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;

public class MenuManager : MonoBehaviour
{
    public GameObject menuPanel;
    public FirstPersonController controller;

    public bool modalInfoPanel;
    public bool contributePanel;
    public bool messagePanel;
    public bool documentPanel;
    public bool menuPanelActive;

    private static MenuManager menuManager;

    public static MenuManager Instance()
    {
        if (!menuManager)
        {
            menuManager = FindObjectOfType(typeof(MenuManager)) as MenuManager;
            if (!menuManager)
            {
                Debug.LogError("There needs to be one active MenuManager script on a GameObject in your scene.");
            }
        }

        return menuManager;
    }

    /// <summary>
    /// Clears every flag at start, so inspector values cannot leave a panel marked as open.
    /// </summary>
    void Start()
    {
        this.menuPanel.SetActive(false);
        this.modalInfoPanel = false;
        this.contributePanel = false;
        this.messagePanel = false;
        this.documentPanel = false;
        this.menuPanelActive = false;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // menuPanelActive is not checked, so pressing Escape while the menu is open just calls
            // AtivarMenuModal again.
            if (
                !this.modalInfoPanel &&
                !this.contributePanel &&
                !this.messagePanel &&
                !this.documentPanel)
            {
                this.AtivarMenuModal();
            }            
        }
    }

    public void AtivarMenuModal()
    {
        this.menuPanelActive = true;
        this.controller.enabled = false;
        this.controller.GetComponent<CenterCursor>().modalActive = true;
        this.menuPanel.SetActive(true);
    }

    /// <summary>
    /// Also clears CenterCursor.escaped, as the other panel-closing methods do.
    /// </summary>
    public void DesativarModal()
    {
        this.menuPanelActive = false;
        this.menuPanel.SetActive(false);
        this.controller.enabled = true;
        this.controller.GetComponent<CenterCursor>().modalActive = false;
        this.controller.GetComponent<CenterCursor>().escaped = false;
    }

}
