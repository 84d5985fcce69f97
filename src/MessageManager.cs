/*
 * Shows a status panel in place of a form. ShowWaitMessage hides the calling panel and shows a
 * wait message without a close button. ShowConfirmationMessage swaps in the confirmation sprite
 * and reveals the close button. HideContribuicaoMessage closes the panel, resets every MenuManager
 * flag and gives control back to the player.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;

public class MessageManager : MonoBehaviour
{
    public GameObject messagePanel;
    public Image statusImage;
    public Text messageText;
    public GameObject messageButtonClose;

    public FirstPersonController controller;

    public Sprite confirmationSprite;
    public Sprite waitSprite;

    MenuManager menuManager;
    
    private static MessageManager messageManager;

    void Awake()
    {
        this.menuManager = MenuManager.Instance();
    }

	void Start()
    {
        this.messagePanel.gameObject.SetActive(false);
    }
    

    public static MessageManager Instance()
    {
        if (!messageManager)
        {
            messageManager = FindObjectOfType(typeof(MessageManager)) as MessageManager;
            if (!messageManager)
            {
                Debug.LogError("There needs to be one active MessageManager script on a GameObject in your scene.");
            }
        }

        return messageManager;
    }


    /// <summary>
    /// The flags change hands from contributePanel to messagePanel, so clicks and Escape stay
    /// blocked while the caller's panel is hidden. With the close button hidden, the visitor cannot
    /// dismiss this message until ShowConfirmationMessage runs.
    /// </summary>
    public void ShowWaitMessage(string message, GameObject panelCaller)
    {
        this.messageText.text = message;
        this.statusImage.sprite = waitSprite;

        panelCaller.SetActive(false);

        this.messagePanel.SetActive(true);
        this.messageButtonClose.SetActive(false);
        
        this.menuManager.contributePanel = false;
        this.menuManager.messagePanel = true;
    }

    /// <summary>
    /// Leaves the flags as they are, so messagePanel stays raised until HideContribuicaoMessage.
    /// </summary>
    public void ShowConfirmationMessage(string message)
    {
        this.messageText.text = message;
        this.statusImage.sprite = confirmationSprite;
        this.messageButtonClose.SetActive(true);
    }


    /// <summary>
    /// Clears all five flags, not just messagePanel, so whichever flow led here ends in a fully
    /// idle state.
    /// </summary>
    public void HideContribuicaoMessage()
    {
        this.messagePanel.SetActive(false);
        this.messageText.text = string.Empty;

        this.menuManager.messagePanel = false;
        this.menuManager.modalInfoPanel = false;
        this.menuManager.contributePanel = false;
        this.menuManager.documentPanel = false;
        this.menuManager.menuPanelActive = false;

        this.controller.enabled = true;
        this.controller.GetComponent<CenterCursor>().modalActive = false;
        this.controller.GetComponent<CenterCursor>().escaped = false;
    }
}
