using UnityEngine;

/// <summary>
/// Holds the visitor's registration data, filled by the museum's registration, and the exhibit the
/// visitor chose last; visits and answers are saved with these fields.
/// </summary>
public class GameController : MonoBehaviour
{
    public string nomecompleto;
    public string datanascimento;
    public string profissao;
    public string endereco;
    public string email;
    public string dataHora;
    public string choice;

    private static GameController gameController;

    public static GameController Instance()
    {
        if (!gameController)
        {
            gameController = FindObjectOfType(typeof(GameController)) as GameController;
            if (!gameController)
            {
                Debug.LogError("There needs to be one active GameController script on a GameObject in your scene.");
            }
        }

        return gameController;
    }
}
