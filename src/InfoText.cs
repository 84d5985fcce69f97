/*
 * Lets a clicked scene object open the info modal with its own title, texts, documents and button
 * flags. On each left click every instance casts a ray up to 100 units. It reacts only when the
 * hit object's name matches its own name and no MenuManager panel flag is raised. It then converts
 * its TextAssets to strings and hands everything to InfoManager.AtivarModal.
 */
using UnityEngine;

public class InfoText : MonoBehaviour
{
    public string titulo;
    public TextAsset textInfoAsset;
    public TextAsset textReferenceAsset;
    public TextAsset textVocabularyAsset;
    public TextAsset textContributeAsset;

    public bool mostrarContribuaButton;
    public bool mostrarDocumentoButton;

    public Sprite[] documentsSprites;
    
    private MenuManager menuManager;
    private InfoManager infoManager;
    private DocumentManager documentManager;

    void Awake()
    {
        this.menuManager = MenuManager.Instance();
        this.infoManager = InfoManager.Instance();
        this.documentManager = DocumentManager.Instance();
    }

    private void Start()
    {
        // Every instance hides the shared modal at start, so the panel begins hidden whatever its
        // editor state.
        infoManager.ModalPanel.SetActive(false);
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 100f))
            {
                // The match is by name, not by reference, so any object sharing this name also
                // triggers this instance.
                if (hit.transform.gameObject.name == this.gameObject.name && 
                    !this.menuManager.modalInfoPanel && 
                    !this.menuManager.contributePanel && 
                    !this.menuManager.messagePanel &&
                    !this.menuManager.menuPanelActive &&
                    !this.menuManager.documentPanel)
                {
                    // Unassigned assets leave these as empty strings, which InfoManager reads as a
                    // signal to hide the matching button.
                    string text = string.Empty;
                    string textRef = string.Empty;
                    string textVocab = string.Empty;
                    string textContributeAsset = string.Empty;
                    
                    if(this.textInfoAsset){
                        text = this.textInfoAsset.text;
                    }

                    if(this.textReferenceAsset){
                        textRef = this.textReferenceAsset.text;
                    }

                    if(this.textVocabularyAsset){
                        textVocab = this.textVocabularyAsset.text;
                    }

                    if(this.textContributeAsset){
                        textContributeAsset = this.textContributeAsset.text;
                    }

                    // Sprites go to DocumentManager only when the document button will show;
                    // InfoManager.DesativarModal clears them when the modal closes.
                    if(this.mostrarDocumentoButton)
                    {
                        this.documentManager.documentsSprites = this.documentsSprites;
                    }

                    this.infoManager.AtivarModal(this.mostrarContribuaButton, this.mostrarDocumentoButton, this.titulo, text, textRef, textVocab, textContributeAsset);
                }
            }
        }
    }
}
