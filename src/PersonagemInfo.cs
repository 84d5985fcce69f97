/*
 * Lets a clicked character open the question panel. On each left click it casts a ray up to 100
 * units. When the hit object has this object's name and no MenuManager panel flag is up, it passes
 * the character's name, question text and sprite to PersonagemManager.AtivarModal.
 */
using UnityEngine;

public class PersonagemInfo : MonoBehaviour
{
    public string nomePersonagem;
    public TextAsset textPersonagemInfoAsset;
    public Sprite personagemSprite;

    private MenuManager menuManager;
    private PersonagemManager personagemManager;

    void Awake()
    {
        this.menuManager = MenuManager.Instance();
        this.personagemManager = PersonagemManager.Instance();
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 100f))
            {
                if (hit.transform.gameObject.name == this.gameObject.name &&
                    !this.menuManager.modalInfoPanel &&
                    !this.menuManager.contributePanel &&
                    !this.menuManager.messagePanel &&
                    !this.menuManager.menuPanelActive &&
                    !this.menuManager.documentPanel)
                {
                    // Unlike InfoText, the asset is read without a null check, so it must be
                    // assigned or the click throws.
                    string text = this.textPersonagemInfoAsset.text;
                    
                    this.personagemManager.AtivarModal(this.nomePersonagem, text, this.personagemSprite);
                }
            }
        }
    }
}
