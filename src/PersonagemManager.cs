/*
 * Runs the character question panel. AtivarModal stores the name, question and sprite, clears the
 * answer and error fields, fills the panel, freezes the player and raises
 * MenuManager.contributePanel. GravarContribuicaoUsuario trims and checks the answer. An empty
 * answer shows an error in the panel. Otherwise the panel gives way to the wait message, the
 * answer is appended locally and posted to the web API with GameController's visitor data, and one
 * second later it is emailed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;

public class PersonagemManager : MonoBehaviour
{

    public GameObject personagemPanel;
    public Text PersonagemTitleText;
    public Text PersonagemPerguntaText;
    public Image PersonagemImage;

    public InputField resposta;
    public Text error;
    
    public FirstPersonController controller;

    private string nomePersonagem;
    private string pergunta;
    private Sprite sprite;

    private string respostaPreenchida;
    private string errorMessage;

    private static PersonagemManager personagemManager;

    private MenuManager menuManager;
    private MessageManager messageManager;
    private GameController gameController;
    private LocalFilePersist localFilePersist;
    private MuseuVirtualApi museuVirtualApi;
    private SendEmail sendEmail;

    public static PersonagemManager Instance()
    {
        if (!personagemManager)
        {
            personagemManager = FindObjectOfType(typeof(PersonagemManager)) as PersonagemManager;
            if (!personagemManager)
            {
                Debug.LogError("There needs to be one active PersonagemManager script on a GameObject in your scene.");
            }
        }

        return personagemManager;
    }

    /// <summary>
    /// All six references are resolved in Awake, so every one of those components must already be
    /// active in the scene.
    /// </summary>
    void Awake()
    {
        this.menuManager = MenuManager.Instance();
        this.messageManager = MessageManager.Instance();
        this.gameController = GameController.Instance();
        this.localFilePersist = LocalFilePersist.Instance();
        this.museuVirtualApi = MuseuVirtualApi.Instance();
        this.sendEmail = SendEmail.Instance();
    }

    private void Start()
    {
        this.personagemPanel.gameObject.SetActive(false);
    }
    
    public void AtivarModal(string nomePersonagemElemento, string perguntaElemento, Sprite spriteElemento)
    {
        this.nomePersonagem = nomePersonagemElemento;
        this.pergunta = perguntaElemento;
        this.sprite = spriteElemento;

        this.resposta.text = string.Empty;
        this.error.text = string.Empty;

        this.SetarValoresModal();
        
        this.personagemPanel.gameObject.SetActive(true);
    }

    void SetarValoresModal()
    {
        this.PersonagemTitleText.text = this.nomePersonagem;
        this.PersonagemPerguntaText.text = this.pergunta;
        this.PersonagemImage.sprite = this.sprite;

        this.controller.enabled = false;
        this.controller.GetComponent<CenterCursor>().modalActive = true;
        // contributePanel is the flag used for this panel; while it is up, other click handlers
        // and the Escape menu stay closed.
        this.menuManager.contributePanel = true;
    }

    /// <summary>
    /// Cancels without saving; the stored name and question remain until the next AtivarModal.
    /// </summary>
    public void DesativarModal()
    {        
        this.personagemPanel.gameObject.SetActive(false);
        this.menuManager.contributePanel = false;
        this.controller.enabled = true;
        this.controller.GetComponent<CenterCursor>().modalActive = false;
        this.controller.GetComponent<CenterCursor>().escaped = false;        
    }

    /// <summary>
    /// The order matters: ColetaDadosPreenchidos fills respostaPreenchida, which ValidaFormulario
    /// checks and SalvarRespostaUsuario saves.
    /// </summary>
    public void GravarContribuicaoUsuario()
    {
        this.ColetaDadosPreenchidos();

        bool valido = this.ValidaFormulario();

        if (valido)
        {
            this.SalvarRespostaUsuario();
        }
        else
        {
            this.error.text = errorMessage;
        }
    }

    private void ColetaDadosPreenchidos()
    {
        // Trimmed, so an answer of only spaces counts as empty and fails validation.
        this.respostaPreenchida = this.resposta.text.Trim();
    }

    private bool ValidaFormulario()
    {
        this.errorMessage = string.Empty;

        if (this.respostaPreenchida == string.Empty)
        {
            this.errorMessage = "Erro: Escreva uma resposta antes de enviar!";
            return false;
        }

        return true;
    }

    private void SalvarRespostaUsuario()
    {
        // Hides this panel and raises messagePanel before saving. This method never reveals the
        // message's close button itself.
        this.messageManager.ShowWaitMessage("Aguarde", this.personagemPanel);

        // The character name fills the choice column, and the answer, prefixed with "Resposta: ",
        // fills the contribution column, in both the CSV files and the web form.
        this.localFilePersist.SaveContribuicaoLocal(this.gameController.nomecompleto, this.gameController.datanascimento, this.gameController.email, this.gameController.dataHora, this.nomePersonagem, "Resposta: " + this.respostaPreenchida);
        this.museuVirtualApi.SaveContribuicaoWeb(this.gameController.nomecompleto, this.gameController.datanascimento, this.gameController.email, this.gameController.dataHora, this.nomePersonagem, "Resposta: " + this.respostaPreenchida, this.museuVirtualApi.callback);

        // The email goes out one second later through a string method name, so renaming
        // EnviarEmail breaks this call. It reads the fields as they are at that moment, which
        // still hold this submission unless AtivarModal ran in between.
        this.Invoke("EnviarEmail", 1.0F);
    }

    private void EnviarEmail()
    {
        this.sendEmail.SendEmailRespostaPersonagem(this.nomePersonagem, this.pergunta, this.respostaPreenchida);
    }

}
