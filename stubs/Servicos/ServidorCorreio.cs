// Stand-in for the museum's mail server, on 127.0.0.1, through the netDumbster package: it takes
// SendEmail's mails, prints each one as it arrives and keeps its subject and text.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using MimeKit;
using netDumbster.smtp;

public class ServidorCorreio : IDisposable
{
    readonly SimpleSmtpServer servidor;

    /// <summary>Each mail as its subject, a line break and its text.</summary>
    public readonly ConcurrentQueue<string> Mensagens = new ConcurrentQueue<string>();

    public ServidorCorreio(int porta)
    {
        this.servidor = Configuration.Configure().WithAddress(IPAddress.Loopback).WithPort(porta).Build();
        this.servidor.MessageReceived += (origem, args) =>
        {
            MimeMessage mensagem = MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(args.Message.Data)));
            string texto = mensagem.Subject + "\n" + mensagem.TextBody;
            this.Mensagens.Enqueue(texto);
            Console.WriteLine("[correio] para " + mensagem.To + ": " + texto);
        };
    }

    public void Dispose() => this.servidor.Stop();
}
