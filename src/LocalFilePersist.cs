/*
 * Appends visitor records and contributions as semicolon-separated lines to two copies of each
 * file: one under a relative StreamingAssets path and one in the user's Documents folder. Each
 * write opens, appends and closes its own file, so no file stays open between calls. The component
 * survives scene loads, and Instance finds it by scene search.
 */
using UnityEngine;
using System.IO;

public class LocalFilePersist : MonoBehaviour
{
    /// <summary>
    /// A relative path, resolved against the process's current working directory.
    /// </summary>
    private string saveFilePath = "./build_Data/StreamingAssets/visitantes.csv";
    private string saveFileContribuicaoPath = "./build_Data/StreamingAssets/contribuicoes.csv";

    /// <summary>
    /// Built once, when the component is created.
    /// </summary>
    private string myDocumentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/visitantes.csv";
    private string myDocumentsContribuicaoPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/contribuicoes.csv";

    private static LocalFilePersist localFilePersist;

    public static LocalFilePersist Instance()
    {
        if (localFilePersist == null)
        {
            localFilePersist = FindObjectOfType(typeof(LocalFilePersist)) as LocalFilePersist;
            if (!localFilePersist)
            {
                Debug.LogError("There needs to be one active LocalFilePersist script on a GameObject in your scene.");
            }
        }

        return localFilePersist;
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }
        
    public void SaveLocal(string nomecompleto, string datanascimento, string profissao, string endereco, string email, string dataHora, string choice)
    {
        // Append creates a missing file and never truncates an existing one, so each call adds one
        // record; no header row is ever written.
        FileMode fileMode = FileMode.Append;

        // Each copy has its own try block, so a failure on the first file, such as a missing
        // folder or a locked file, does not stop the Documents copy. Failures are only logged and
        // never reach the caller.
        try
        {
            using (var fileStream = new FileStream(this.saveFilePath, fileMode, FileAccess.Write))
            {
                using (var streamWriter = new StreamWriter(fileStream, System.Text.Encoding.UTF8))
                {
                    streamWriter.WriteLine(this.LinhaCsv(nomecompleto, datanascimento, profissao, endereco, email, dataHora, choice));
                }
            }
        }
        catch (System.Exception)
        {
            Debug.Log("Erro ao gravar Arquivo Visitantes");
        }

        try
        {
            using (var fileStream = new FileStream(this.myDocumentsPath, fileMode, FileAccess.Write))
            {
                using (var streamWriter = new StreamWriter(fileStream, System.Text.Encoding.UTF8))
                {
                    streamWriter.WriteLine(this.LinhaCsv(nomecompleto, datanascimento, profissao, endereco, email, dataHora, choice));
                }
            }
        }
        catch (System.Exception)
        {
            Debug.Log("Erro ao gravar Arquivo Visitantes");
        }
    }

    /// <summary>
    /// Writes the same two copies as SaveLocal, but with six columns: name, birth date, email,
    /// timestamp, choice and contribution. Profession and address are not written.
    /// </summary>
    public void SaveContribuicaoLocal(string nomecompleto, string datanascimento, string email, string dataHora, string choice, string contribuicao)
    {
        FileMode fileMode = FileMode.Append;

        try
        {
            using (var fileStream = new FileStream(saveFileContribuicaoPath, fileMode, FileAccess.Write))
            {
                using (var streamWriter = new StreamWriter(fileStream, System.Text.Encoding.UTF8))
                {
                    streamWriter.WriteLine(this.LinhaCsv(nomecompleto, datanascimento, email, dataHora, choice, contribuicao));
                }
            }
        }
        catch (System.Exception)
        {
            Debug.Log("Erro ao gravar Arquivo Contribuicoes");
        }

        try
        {
            using (var fileStream = new FileStream(this.myDocumentsContribuicaoPath, fileMode, FileAccess.Write))
            {
                using (var streamWriter = new StreamWriter(fileStream, System.Text.Encoding.UTF8))
                {
                    streamWriter.WriteLine(this.LinhaCsv(nomecompleto, datanascimento, email, dataHora, choice, contribuicao));
                }
            }
        }
        catch (System.Exception)
        {
            Debug.Log("Erro ao gravar Arquivo Contribuicoes");
        } 
    }

    /// <summary>
    /// Joins the fields with ";", quoting a field that holds ";", a quote or a line break, as CSV
    /// does, so free text from the visitor stays in its own column and row.
    /// </summary>
    private string LinhaCsv(params string[] campos)
    {
        return string.Join(";", System.Array.ConvertAll(campos, campo => campo != null && campo.IndexOfAny(new[] { ';', '"', '\r', '\n' }) >= 0 ? "\"" + campo.Replace("\"", "\"\"") + "\"" : campo));
    }
}
