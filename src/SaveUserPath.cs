/*
 * Records each exhibit the visitor clicks. On a left click that hits an object with this object's
 * name, while no MenuManager panel flag is up, it writes the name into GameController.choice. It
 * then saves the visitor's GameController data with that name, both to the local CSV files and to
 * the web API. The name is captured in Start, so a later rename changes the hit test but not the
 * saved value.
 */
using UnityEngine;

public class SaveUserPath : MonoBehaviour
{   
    private LocalFilePersist localFilePersist;
    private GameController gameController;
    private MuseuVirtualApi museuVirtualApi;

    private MenuManager menuManager;

    private string nomeObjeto;

    void Awake()
    {
        this.localFilePersist = LocalFilePersist.Instance();
        this.gameController = GameController.Instance();
        this.museuVirtualApi = MuseuVirtualApi.Instance();
        this.menuManager = MenuManager.Instance();
    }

    void Start()
    {
        this.nomeObjeto = this.gameObject.name;    
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, 100f))
            {
                // As in InfoText, clicks made while an info modal is open are not recorded.
                if (hit.transform.gameObject.name == this.gameObject.name && 
                    !this.menuManager.modalInfoPanel && 
                    !this.menuManager.contributePanel &&
                    !this.menuManager.messagePanel &&
                    !this.menuManager.menuPanelActive &&
                    !this.menuManager.documentPanel)
                {                                        
                    SaveOnGameController();
                    SalvarCaminhoUsuario();                     
                }                
            }
        }
    }

    /// <summary>
    /// GameController.choice keeps only the most recently clicked object's name.
    /// </summary>
    private void SaveOnGameController()
    {
        this.gameController.choice = nomeObjeto;
    }


    private void SalvarCaminhoUsuario()
    {
        // The object name fills the choice column in both saves. SaveWeb receives the API's own
        // current callback, so the callback field keeps its value.
        this.localFilePersist.SaveLocal(this.gameController.nomecompleto, this.gameController.datanascimento, this.gameController.profissao, this.gameController.endereco, this.gameController.email, this.gameController.dataHora, this.nomeObjeto);
        this.museuVirtualApi.SaveWeb(this.gameController.nomecompleto, this.gameController.datanascimento, this.gameController.profissao, this.gameController.endereco, this.gameController.email, this.gameController.dataHora, this.nomeObjeto, this.museuVirtualApi.callback);
    }
}
