/*
 * Handles the complaint form opened from the Escape menu. ShowReclamePanel replaces the menu with
 * an empty form and raises contributePanel, and HideReclamePanel returns to the menu.
 * EnviarReclamacaoUsuario trims and checks the text, shows the wait message in place of the form
 * and emails the complaint one second later. Complaints are only emailed, never written to file or
 * posted to the web API.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReclameManager : MonoBehaviour
{
    public GameObject menuPanel;
    public GameObject messagePanel;
    public GameObject reclamePanel;
    public InputField reclamacao;
    public Text error;
    
    private string reclamacaoPreenchida;
    private string errorMessage;

    private MenuManager menuManager;
    private SendEmail sendEmail;
    private MessageManager messageManager;

    void Awake()
    {
        this.menuManager = MenuManager.Instance();
        this.sendEmail = SendEmail.Instance();
        this.messageManager = MessageManager.Instance();
    }

    private void Start()
    {
        this.reclamePanel.gameObject.SetActive(false);
    }

    public void ShowReclamePanel()
    {
        this.menuPanel.SetActive(false);
        this.reclamacao.text = string.Empty;
        this.error.text = string.Empty;
        this.reclamePanel.SetActive(true);
        // menuPanelActive stays set while the form is open, because only menuPanel's GameObject is
        // hidden here.
        this.menuManager.contributePanel = true;
    }

    public void HideReclamePanel()
    {
        this.menuPanel.SetActive(true);
        this.reclamePanel.SetActive(false);
        this.menuManager.contributePanel = false;
    }

    public void EnviarReclamacaoUsuario()
    {
        this.ColetaDadosPreenchidos();

        bool valido = this.ValidaFormulario();

        if(valido)
        {
            this.messageManager.ShowWaitMessage("Aguarde...", this.reclamePanel);

            // Called by method name after a one-second delay, and it sends the trimmed text
            // checked above.
            this.Invoke("EnviarEmail", 1.0F);                        
        }
        else
        {
            this.error.text = errorMessage;
        }
    }

    private void ColetaDadosPreenchidos()
    {
        // Trimmed, so whitespace-only input is rejected by ValidaFormulario.
        this.reclamacaoPreenchida = this.reclamacao.text.Trim();
    }

    private bool ValidaFormulario()
    {
        this.errorMessage = string.Empty;

        if (this.reclamacaoPreenchida == string.Empty)
        {
            this.errorMessage = "Erro: Escreva uma reclamação.";
            return false;
        }

        return true;
    }

    private void EnviarEmail()
    {
        this.sendEmail.SendEmailReclamacao(this.reclamacaoPreenchida);
    }
}
