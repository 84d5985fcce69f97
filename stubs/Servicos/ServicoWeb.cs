// Stand-in for the museum's web service, on 127.0.0.1: it takes the visitor and contribution forms
// at the paths that MuseuVirtualApi posts to, with the token as last segment, refuses a wrong token,
// keeps and prints each record, and answers JSON built from what it received.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

public class ServicoWeb : IDisposable
{
    static readonly string[] Caminhos = { "visitantes", "contribuicoes" };

    readonly HttpListener listener = new HttpListener();
    readonly string token;

    /// <summary>Each record: the path it came on and its form fields.</summary>
    public readonly ConcurrentQueue<(string caminho, Dictionary<string, string> campos)> Registros = new ConcurrentQueue<(string, Dictionary<string, string>)>();

    public ServicoWeb(int porta, string token)
    {
        this.token = token;
        this.listener.Prefixes.Add("http://127.0.0.1:" + porta + "/");
        this.listener.Start();
        Task.Run(this.Atender);
    }

    async Task Atender()
    {
        while (this.listener.IsListening)
        {
            HttpListenerContext contexto;
            try
            {
                contexto = await this.listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }

            // api/v1/<caminho>/<token>
            string[] partes = contexto.Request.Url.AbsolutePath.Trim('/').Split('/');
            object resposta;
            if (contexto.Request.HttpMethod != "POST" || partes.Length != 4 || partes[0] != "api" || partes[1] != "v1" || !Caminhos.Contains(partes[2]))
            {
                contexto.Response.StatusCode = 404;
                resposta = new { erro = "caminho desconhecido" };
            }
            else if (partes[3] != this.token)
            {
                contexto.Response.StatusCode = 401;
                resposta = new { erro = "token inválido" };
            }
            else
            {
                string corpo = new StreamReader(contexto.Request.InputStream).ReadToEnd();
                var formulario = HttpUtility.ParseQueryString(corpo);
                var campos = formulario.AllKeys.ToDictionary(k => k, k => formulario[k]);
                this.Registros.Enqueue((partes[2], campos));
                Console.WriteLine("[servico web] " + partes[2] + ": " + string.Join("; ", campos.Select(c => c.Key + "=" + c.Value)));
                resposta = new { status = "ok", registro = partes[2], dados = campos };
            }

            byte[] json = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(resposta));
            contexto.Response.ContentType = "application/json";
            contexto.Response.OutputStream.Write(json);
            contexto.Response.Close();
        }
    }

    public void Dispose() => this.listener.Close();
}
