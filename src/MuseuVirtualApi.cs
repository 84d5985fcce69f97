/*
 * Posts visitor records and contributions as form data to two web endpoints, appending the token
 * as the last path segment. Each Save method stores the given callback in the shared callback
 * field and starts a coroutine that waits for the request. The coroutine then passes the reply, or
 * the error text, to whatever that field holds when the request completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MuseuVirtualApi : MonoBehaviour
{
    public string url = "https://api.zentenex.example/api/v1/visitantes";
    public string urlContribuicoes = "https://api.zentenex.example/api/v1/contribuicoes";
    public string token = "YOUR_API_TOKEN";
    public RequestCallBack callback;
    public delegate void RequestCallBack(JSONObject result);

    private static MuseuVirtualApi museuVirtualApi;

    public static MuseuVirtualApi Instance()
    {
        if (!museuVirtualApi)
        {
            museuVirtualApi = FindObjectOfType(typeof(MuseuVirtualApi)) as MuseuVirtualApi;
            if (!museuVirtualApi)
            {
                Debug.LogError("There needs to be one active MuseuVirtualApi script on a GameObject in your scene.");
            }
        }

        return museuVirtualApi;
    }
    
    /// <summary>
    /// The callers hand this.callback back to SaveWeb and SaveContribuicaoWeb, so it starts as one
    /// that logs the reply.
    /// </summary>
    void Awake()
    {
        this.callback = result => Debug.Log("MuseuVirtualApi: " + result);
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// The AddField keys are what the server receives, so the parameter names can change but the
    /// keys cannot.
    /// </summary>
    public void SaveWeb(string nomecompleto, string datanascimento, string profissao, string endereco, string email, string dataHora, string choice, RequestCallBack callback)
    {
        this.callback = callback;

        WWWForm form = new WWWForm();
        form.AddField("nomecompleto", nomecompleto);
        form.AddField("datanascimento", datanascimento);
        form.AddField("profissao", profissao);
        form.AddField("endereco", endereco);
        form.AddField("email", email);
        form.AddField("datahora", dataHora);
        form.AddField("choice", choice);

        // With url ending in /visitantes and token abc, the request goes to …/visitantes/abc.
        WWW www = new WWW(url + "/" + token, form);

        StartCoroutine(WaitForRequest(www));
    }
        

    /// <summary>
    /// Like SaveWeb, but it drops profession and address, adds the contribution text and posts to
    /// urlContribuicoes.
    /// </summary>
    public void SaveContribuicaoWeb(string nomecompleto, string datanascimento, string email, string dataHora, string choice, string contribuicao, RequestCallBack callback)
    {
        this.callback = callback;

        WWWForm form = new WWWForm();
        form.AddField("nomecompleto", nomecompleto);
        form.AddField("datanascimento", datanascimento);
        form.AddField("email", email);
        form.AddField("datahora", dataHora);
        form.AddField("choice", choice);
        form.AddField("contribuicao", contribuicao);

        WWW www = new WWW(urlContribuicoes + "/" + token, form);

        StartCoroutine(WaitForRequest(www));
    }

    /// <summary>
    /// On failure the error string, not a response body, is handed to the JSONObject constructor.
    /// </summary>
    IEnumerator WaitForRequest(WWW www)
    {
        // Yielding the WWW object suspends the coroutine until the request finishes.
        yield return www;

        if (www.error == null)
        {
            callback(new JSONObject(www.text));
        }
        else
        {
            callback(new JSONObject(www.error));
        }
    }

}
