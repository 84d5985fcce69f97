/*
 * Runs the shared info modal for a clicked exhibit. AtivarModal stores the title, four texts and
 * two button flags, and SetarValoresModal fills the panel, showing the reference and vocabulary
 * buttons only when their text is non-empty. ShowReferences and ShowVocabulary swap the body text,
 * and BackToInfoText rebuilds the main view from the stored fields. Each content change goes
 * through DelaySetarAltura, which freezes the player and, 0.05 s later, resizes the scroll content
 * to the height of the laid-out text. MenuManager.modalInfoPanel is raised only on that delayed
 * call and is cleared by DesativarModal.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;

public class InfoManager : MonoBehaviour
{
    public GameObject ModalPanel;
    public Text ModalTitleText;    
    public RectTransform ModalContent;
    public GameObject ModalContentText;
    
    public FirstPersonController controller;

    public Button referenceButton;
    public Button vocabularyButton;
    public Button goBackButton;
    public Button contribuaButton;
    public Button documentoButton;

    public RectTransform contributeContent;
    public GameObject contributeContentText;
    
    private bool mostrarContribuaButton;
    private bool mostrarDocumentoButton;
    
    private string titulo;
    private string textInfoAsset;
    private string textReferenceAsset;
    private string textVocabularyAsset;
    private string textContributeAsset;

    MenuManager menuManager;
    DocumentManager documentManager;

    /// <summary>
    /// Cached by Instance after the first scene search and reused until the object is destroyed.
    /// </summary>
    private static InfoManager infoManager;
    
    void Awake()
    {
        this.menuManager = MenuManager.Instance();
        this.documentManager = DocumentManager.Instance();
    }

    /// <summary>
    /// The check uses Unity's object truthiness, so a destroyed instance is searched for again; if
    /// no active instance exists, the error is logged and null is returned.
    /// </summary>
    public static InfoManager Instance()
    {
        if (!infoManager)
        {
            infoManager = FindObjectOfType(typeof(InfoManager)) as InfoManager;
            if (!infoManager)
            {
                Debug.LogError("There needs to be one active GameController script on a GameObject in your scene.");
            }
        }

        return infoManager;
    }

    /// <summary>
    /// Movement and the cursor flag change at once, but the resize waits 0.05 s so the text's
    /// RectTransform has been laid out for the new content before its height is read.
    /// </summary>
    public void DelaySetarAltura()
    {
        this.controller.enabled = false;
        this.controller.GetComponent<CenterCursor>().modalActive = true;
        Invoke("SetarAltura", 0.05f);
    }

    /// <summary>
    /// Until this delayed call runs, modalInfoPanel is still false, even though the panel is
    /// already visible.
    /// </summary>
    void SetarAltura()
    {
        this.menuManager.modalInfoPanel = true;
        RectTransform textRect = this.ModalContentText.GetComponent<RectTransform>();
        // Moving the content back to its origin means a new text does not open at the previous
        // scroll offset.
        this.ModalContent.localPosition = new Vector3(0, 0, 0);
        // The content is 50 units taller than the text as margin, so a text 600 units high gives
        // content 650 units high.
        this.SetHeight(ModalContent, textRect.rect.height + 50);
    }

    void SetHeight(RectTransform trans, float newSize)
    {
        this.SetSize(trans, new Vector2(trans.rect.size.x, newSize));
    }

    /// <summary>
    /// Splits the size change between the two offsets by the pivot, so the pivot point stays put.
    /// For example, growing the height by 100 with pivot.y 1 lowers offsetMin.y by 100 and leaves
    /// offsetMax.y alone, so the rect grows downward.
    /// </summary>
    void SetSize(RectTransform trans, Vector2 newSize)
    {
        Vector2 oldSize = trans.rect.size;

        Vector2 deltaSize = newSize - oldSize;
        trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x, deltaSize.y * trans.pivot.y);
        trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1 - trans.pivot.x), deltaSize.y * (1 - trans.pivot.y));
    }

    /// <summary>
    /// Undoes everything DelaySetarAltura and AtivarModal set up. It also empties DocumentManager's
    /// sprite array, which InfoText fills only for exhibits with a document button.
    /// </summary>
    public void DesativarModal()
    {        
        this.ModalPanel.gameObject.SetActive(false);
        this.menuManager.modalInfoPanel = false;
        this.controller.enabled = true;
        this.controller.GetComponent<CenterCursor>().modalActive = false;
        this.controller.GetComponent<CenterCursor>().escaped = false;
        this.documentManager.documentsSprites = new Sprite[0];
    }

    /// <summary>
    /// Every argument is kept in a field because ShowReferences, ShowVocabulary, BackToInfoText and
    /// SetarValoresContribute read these fields later. An empty string means the exhibit has no
    /// such text.
    /// </summary>
    public void AtivarModal(bool mostrarContribuaButtonElemento, bool mostrarDocumentoButtonElemento, string tituloElemento, string textInfoAssetElemento, string textReferenceAssetElemento, string textVocabularyAssetElemento, string textContributeAssetElemento)
    {
        this.mostrarContribuaButton = mostrarContribuaButtonElemento;
        this.mostrarDocumentoButton = mostrarDocumentoButtonElemento;
        this.titulo = tituloElemento;
        this.textInfoAsset = textInfoAssetElemento;
        this.textReferenceAsset = textReferenceAssetElemento;
        this.textVocabularyAsset = textVocabularyAssetElemento;
        this.textContributeAsset = textContributeAssetElemento;

        this.SetarValoresModal();
        this.ModalPanel.gameObject.SetActive(true);
    }

    void SetarValoresModal()
    {
        // The back button belongs only to the reference and vocabulary views, so the main view
        // always hides it.
        this.goBackButton.gameObject.SetActive(false);

        // Compared with string.Empty rather than null, because InfoText passes empty strings for
        // unassigned assets.
        if(textReferenceAsset == string.Empty)
        {
            this.referenceButton.gameObject.SetActive(false);
        }
        else
        {
            this.referenceButton.gameObject.SetActive(true);
        }

        if (textVocabularyAsset == string.Empty)
        {
            this.vocabularyButton.gameObject.SetActive(false);
        }
        else
        {
            this.vocabularyButton.gameObject.SetActive(true);
        }

        if (this.mostrarContribuaButton)
        {
            this.AtivarBotaoContribuicao();
        }
        else
        {
            this.DesativarBotaoContribuicao();
        }

        if (this.mostrarDocumentoButton)
        {
            this.AtivarBotaoDocumento();
        }
        else
        {
            this.DesativarBotaoDocumento();
        }

        this.ModalTitleText.text = titulo;
        Text textModal = this.ModalContentText.GetComponent<Text>();
        textModal.text = this.textInfoAsset;
                
        // Also runs when BackToInfoText rebuilds the view, so the height always follows whichever
        // text is shown now.
        this.DelaySetarAltura();        
    }

    void AtivarBotaoContribuicao()
    {
        this.contribuaButton.gameObject.SetActive(true);
    }

    void DesativarBotaoContribuicao()
    {
        this.contribuaButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills the contribute pane from the text stored by the last AtivarModal. It resizes with the
    /// same 0.05 s delay, but leaves the controller and modalInfoPanel untouched.
    /// </summary>
    public void SetarValoresContribute()
    {
        Text textModal = this.contributeContentText.GetComponent<Text>();
        textModal.text = this.textContributeAsset;

        this.DelaySetarAlturaContribute();
    }

    public void DelaySetarAlturaContribute()
    {
        Invoke("SetarAlturaContribute", 0.05f);
    }

    void SetarAlturaContribute()
    {   
        RectTransform textRect = this.contributeContentText.GetComponent<RectTransform>();
        this.contributeContent.localPosition = new Vector3(0, 0, 0);
        this.SetHeight(contributeContent, textRect.rect.height + 50);
    }

    /// <summary>
    /// Hides all four content buttons, leaving only the back button. The main view's texts stay in
    /// the fields, so BackToInfoText can restore that view.
    /// </summary>
    public void ShowReferences()
    {                
        this.ModalTitleText.text = "Referências";        
        Text textModal = this.ModalContentText.GetComponent<Text>();
        textModal.text = this.textReferenceAsset;
        this.DelaySetarAltura();

        this.contribuaButton.gameObject.SetActive(false);
        this.referenceButton.gameObject.SetActive(false);
        this.vocabularyButton.gameObject.SetActive(false);
        this.documentoButton.gameObject.SetActive(false);
        this.goBackButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Same as ShowReferences, but with the vocabulary text and title.
    /// </summary>
    public void ShowVocabulary()
    {   
        this.ModalTitleText.text = "Vocabulário";        
        Text textModal = this.ModalContentText.GetComponent<Text>();
        textModal.text = this.textVocabularyAsset;        
        this.DelaySetarAltura();

        this.contribuaButton.gameObject.SetActive(false);
        this.referenceButton.gameObject.SetActive(false);
        this.vocabularyButton.gameObject.SetActive(false);
        this.documentoButton.gameObject.SetActive(false);
        this.goBackButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Re-decides every button's visibility from the stored flags and texts instead of remembering
    /// the previous button states.
    /// </summary>
    public void BackToInfoText()
    {
        this.SetarValoresModal();
    }

    void AtivarBotaoDocumento()
    {
        this.documentoButton.gameObject.SetActive(true);
    }

    void DesativarBotaoDocumento()
    {
        this.documentoButton.gameObject.SetActive(false);
    }
}
