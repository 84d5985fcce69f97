using System.Net.Mail;
using UnityEngine;

/// <summary>
/// Mails the visitor's answers and complaints to the museum over SMTP, naming the visitor, then
/// gives the wait message its confirmation and close button, or says that the mail was not sent.
/// </summary>
public class SendEmail : MonoBehaviour
{
    public string smtpHost = "smtp.museuvirtual.example";
    public int smtpPort = 25;
    public string remetente = "museu@museuvirtual.example";
    public string destinatario = "contato@museuvirtual.example";

    private GameController gameController;
    private MessageManager messageManager;

    private static SendEmail sendEmail;

    void Awake()
    {
        this.gameController = GameController.Instance();
        this.messageManager = MessageManager.Instance();
    }

    public static SendEmail Instance()
    {
        if (!sendEmail)
        {
            sendEmail = FindObjectOfType(typeof(SendEmail)) as SendEmail;
            if (!sendEmail)
            {
                Debug.LogError("There needs to be one active SendEmail script on a GameObject in your scene.");
            }
        }

        return sendEmail;
    }

    public void SendEmailRespostaPersonagem(string nomePersonagem, string pergunta, string resposta)
    {
        this.Enviar("Resposta ao personagem " + nomePersonagem, "Personagem: " + nomePersonagem + "\nPergunta: " + pergunta + "\nResposta: " + resposta);
    }

    public void SendEmailReclamacao(string reclamacao)
    {
        this.Enviar("Reclamação", "Reclamação: " + reclamacao);
    }

    /// <summary>
    /// A failed send is only logged, as LocalFilePersist logs its errors; the message still gets its
    /// close button.
    /// </summary>
    private void Enviar(string assunto, string texto)
    {
        string visitante = "Visitante: " + this.gameController.nomecompleto + " <" + this.gameController.email + ">\n";

        try
        {
            using (var smtpClient = new SmtpClient(this.smtpHost, this.smtpPort))
            {
                smtpClient.Send(new MailMessage(this.remetente, this.destinatario, assunto, visitante + texto));
            }
            this.messageManager.ShowConfirmationMessage("Obrigado! Sua mensagem foi enviada ao museu.");
        }
        catch (System.Exception)
        {
            Debug.Log("Erro ao enviar Email");
            this.messageManager.ShowConfirmationMessage("Erro: não foi possível enviar sua mensagem.");
        }
    }
}
