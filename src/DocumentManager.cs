using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the current exhibit's document sprites in their own panel, one at a time. MenuManager's
/// documentPanel is set while the panel is open, so clicks on exhibits and Escape are ignored.
/// </summary>
public class DocumentManager : MonoBehaviour
{
    public GameObject documentPanel;
    public Image documentImage;

    public Sprite[] documentsSprites = new Sprite[0];

    private int indice;

    private MenuManager menuManager;

    private static DocumentManager documentManager;

    void Awake()
    {
        this.menuManager = MenuManager.Instance();
    }

    void Start()
    {
        this.documentPanel.SetActive(false);
    }

    public static DocumentManager Instance()
    {
        if (!documentManager)
        {
            documentManager = FindObjectOfType(typeof(DocumentManager)) as DocumentManager;
            if (!documentManager)
            {
                Debug.LogError("There needs to be one active DocumentManager script on a GameObject in your scene.");
            }
        }

        return documentManager;
    }

    public void AbrirDocumentos()
    {
        this.indice = 0;
        this.MostrarDocumento();
        this.documentPanel.SetActive(true);
        this.menuManager.documentPanel = true;
    }

    /// <summary>
    /// Stepping stops at the first and the last document.
    /// </summary>
    public void ProximoDocumento()
    {
        if (this.indice < this.documentsSprites.Length - 1)
        {
            this.indice++;
            this.MostrarDocumento();
        }
    }

    public void DocumentoAnterior()
    {
        if (this.indice > 0)
        {
            this.indice--;
            this.MostrarDocumento();
        }
    }

    public void FecharDocumentos()
    {
        this.documentPanel.SetActive(false);
        this.menuManager.documentPanel = false;
    }

    void MostrarDocumento()
    {
        this.documentImage.sprite = this.documentsSprites.Length > 0 ? this.documentsSprites[this.indice] : null;
    }
}
