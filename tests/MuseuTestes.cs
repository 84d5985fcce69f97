// One test a job of shared/DESIGN.md, then the branches they rest on: each drives the example's scene
// as the start does, with the web service and mail server stand-ins on free loopback ports.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit builds a new instance for each fact, so the constructor runs before every test and gives
/// it its own folder and Museu. The web service and mail server are static and shared by all tests,
/// as are the current directory, HOME and Console. That is why their records are cleared here and
/// why the assembly attribute turns off parallel runs.
/// </summary>
public class MuseuTestes
{
    /// <summary>
    /// Both ports are chosen once, when the class's statics initialize. The service and mail server
    /// bound to them then serve every test of the run.
    /// </summary>
    static readonly int portaWeb = PortaLivre();
    static readonly int portaSmtp = PortaLivre();
    static readonly ServicoWeb servico = new ServicoWeb(portaWeb, Museu.Token);
    static readonly ServidorCorreio correio = new ServidorCorreio(portaSmtp);

    /// <summary>
    /// Each test gets a fresh temporary subdirectory. Linhas reads the CSV copies under it, and
    /// CopiaEmDocumentosGravadaSemStreamingAssets deletes build_Data inside it.
    /// </summary>
    readonly string pasta = Directory.CreateTempSubdirectory().FullName;
    readonly Museu museu;

    public MuseuTestes()
    {
        // These must come before the Museu is built. Whatever it creates relative to the working
        // directory or HOME then lands in this test's folder; build_Data already exists right
        // after construction, which the deleting test relies on.
        Directory.SetCurrentDirectory(this.pasta);
        Environment.SetEnvironmentVariable("HOME", this.pasta);
        // Emptying the shared lists lets Assert.Single and Assert.Empty see only the requests and
        // mails of the current test.
        servico.Registros.Clear();
        correio.Mensagens.Clear();
        this.museu = new Museu(portaWeb, portaSmtp);
    }

    /// <summary>
    /// Binding to port 0 on loopback lets the OS assign a free port. The listener reads that
    /// number, stops, and returns it.
    /// </summary>
    static int PortaLivre()
    {
        TcpListener escuta = new TcpListener(IPAddress.Loopback, 0);
        escuta.Start();
        int porta = ((IPEndPoint)escuta.LocalEndpoint).Port;
        escuta.Stop();
        return porta;
    }

    /// <summary>
    /// Console.Out points at a StringWriter only while acao runs. The finally restores the previous
    /// writer even when acao throws, in which case the exception propagates and nothing is
    /// returned.
    /// </summary>
    static string Capturar(Action acao)
    {
        TextWriter original = Console.Out;
        StringWriter saida = new StringWriter();
        Console.SetOut(saida);
        try
        {
            acao();
        }
        finally
        {
            Console.SetOut(original);
        }
        return saida.ToString();
    }

    /// <summary>The rows of both copies of a CSV file, StreamingAssets first.</summary>
    string[][] Linhas(string arquivo) => new[] { "build_Data/StreamingAssets", "Documents" }
        .Select(p => Path.Combine(this.pasta, p, arquivo))
        .Select(f => File.Exists(f) ? File.ReadAllLines(f) : new string[0]).ToArray();

    [Fact]
    public void ExposicaoMostraInfoEBotoes()
    {
        string tela = this.museu.Executar("clicar Canoa");
        Assert.Contains("ModalTitleText: Canoa de tronco\n-- ModalContent (altura 110) --\nModalContentText: A canoa foi escavada", tela);
        Assert.Contains("[Referencias]\n[Vocabulario]\n[Contribua]\n[Documentos]\n[Fechar]", tela);
        // Opening an exhibit frees the cursor and turns player control off.
        // FecharModalDevolveControle checks that Fechar reverses both.
        Assert.Contains("Cursor: livre; controle do jogador: desligado", tela);

        // Fechar comes first because, with a modal open, a click on another exhibit leaves the
        // screen unchanged.
        this.museu.Executar("botao Fechar");
        tela = this.museu.Executar("clicar Ceramica");
        Assert.Contains("ModalTitleText: Vaso de cerâmica\n-- ModalContent (altura 70) --", tela);
        Assert.Contains("Vaso de barro queimado, decorado com pigmentos naturais.\n[Fechar]", tela);
    }

    [Fact]
    public void ReferenciasVocabularioEVoltar()
    {
        this.museu.Executar("clicar Canoa");
        string tela = this.museu.Executar("botao Referencias");
        Assert.Contains("ModalTitleText: Referências\n-- ModalContent (altura 90) --\nModalContentText: SILVA, J.", tela);
        Assert.Contains("peça 0421.\n[Voltar]\n[Fechar]", tela);
        // A click in the modal with the exhibit still under the pointer keeps the chosen view.
        Assert.Equal(tela, this.museu.Executar("clicar Canoa"));
        // In the Referências view the exhibit's buttons are gone, so Vocabulario is refused until
        // Voltar brings them back.
        Assert.StartsWith("Botão não está na tela", this.museu.Executar("botao Vocabulario"));

        this.museu.Executar("botao Voltar");
        tela = this.museu.Executar("botao Vocabulario");
        Assert.Contains("ModalTitleText: Vocabulário\n-- ModalContent (altura 90) --\nModalContentText: Canoa: embarcação", tela);

        // Voltar from Vocabulário returns to the exhibit's main view with all five buttons again.
        tela = this.museu.Executar("botao Voltar");
        Assert.Contains("ModalTitleText: Canoa de tronco", tela);
        Assert.Contains("[Referencias]\n[Vocabulario]\n[Contribua]\n[Documentos]\n[Fechar]", tela);
    }

    [Fact]
    public void ContribuaMostraTextoDaExposicao()
    {
        this.museu.Executar("clicar Canoa");
        string tela = this.museu.Executar("botao Contribua");
        Assert.Contains("-- ContributeContent (altura 90) --\nContributeContentText: Você conhece alguém", tela);
    }

    [Fact]
    public void DocumentosUmDeCadaVez()
    {
        this.museu.Executar("clicar Canoa");
        Assert.Contains("DocumentImage: imagem canoa_documento_1", this.museu.Executar("botao Documentos"));
        // MenuManager's documentPanel flag is true while a document is shown and false after
        // FecharDocumentos.
        Assert.True(MenuManager.Instance().documentPanel);
        // Proximo moves to the second of Canoa's two sprites, and Anterior goes back to the first.
        Assert.Contains("DocumentImage: imagem canoa_documento_2", this.museu.Executar("botao Proximo"));
        Assert.Contains("DocumentImage: imagem canoa_documento_1", this.museu.Executar("botao Anterior"));

        Assert.DoesNotContain("DocumentPanel", this.museu.Executar("botao FecharDocumentos"));
        Assert.False(MenuManager.Instance().documentPanel);
    }

    [Fact]
    public void FecharModalDevolveControle()
    {
        this.museu.Executar("clicar Canoa");
        // While the modal is open, DocumentManager holds the exhibit's two sprites, and closing
        // empties the array. The exact Assert.Equal also shows that closing prints only the cursor
        // line.
        Assert.Equal(2, DocumentManager.Instance().documentsSprites.Length);

        string tela = this.museu.Executar("botao Fechar");
        Assert.Equal("Cursor: preso ao centro; controle do jogador: ligado\n", tela);
        Assert.Empty(DocumentManager.Instance().documentsSprites);
    }

    [Fact]
    public void CaminhoDoVisitanteGravadoEEnviado()
    {
        // Each accepted exhibit click adds one row. Canoa then Ceramica give two rows, each
        // starting with the visitor's registration fields and ending with the chosen exhibit.
        this.museu.Executar("clicar Canoa");
        this.museu.Executar("botao Fechar");
        this.museu.Executar("clicar Ceramica");

        // Linhas returns both copies, StreamingAssets then Documents, so the loop checks them
        // alike.
        foreach (string[] linhas in this.Linhas("visitantes.csv"))
        {
            Assert.Equal(2, linhas.Length);
            Assert.StartsWith("Maria da Silva;12/03/1985;Professora;Rua das Flores, 10, Recife;maria@exemplo.com.br;", linhas[0]);
            Assert.EndsWith(";Canoa", linhas[0]);
            Assert.EndsWith(";Ceramica", linhas[1]);
        }
        // GameController keeps the last choice, and the web service received one visitantes record
        // per click, in click order.
        Assert.Equal("Ceramica", GameController.Instance().choice);
        Assert.Equal(new[] { "Canoa", "Ceramica" }, servico.Registros.Where(r => r.caminho == "visitantes").Select(r => r.campos["choice"]));
    }

    [Fact]
    public void PerguntaDoPersonagem()
    {
        // Pescador opens the character panel with title, question and image, not an exhibit modal.
        string tela = this.museu.Executar("clicar Pescador");
        Assert.Contains("PersonagemTitleText: Seu Zé, o pescador\nPersonagemPerguntaText: O que você costuma pescar no rio da sua cidade?\nPersonagemImage: imagem pescador", tela);
        // An empty answer is refused before anything is stored. Both contribuicoes.csv copies stay
        // empty, and a missing file counts as empty through Linhas.
        Assert.Contains("Erro: Erro: Escreva uma resposta antes de enviar!", this.museu.Executar("botao Enviar"));
        Assert.All(this.Linhas("contribuicoes.csv"), Assert.Empty);

        this.museu.Executar("escrever Resposta Tucunaré e traíra");
        // espera is set before Enviar. The screen right after shows the Aguarde status, and the
        // confirmation appears only once PlayerLoop.Run(1.5) has run.
        this.museu.espera = 0.3;
        tela = this.museu.Executar("botao Enviar");
        Assert.Contains("== MessagePanel ==\nStatusImage: imagem aguarde\nMessageText: Aguarde\nCursor", tela);

        PlayerLoop.Run(1.5);
        tela = this.museu.Tela();
        Assert.Contains("StatusImage: imagem confirmacao\nMessageText: Obrigado! Sua mensagem foi enviada ao museu.\n[FecharMensagem]", tela);
        // The one answer ends up in a single row of each CSV copy, a single contribuicoes record
        // and a single mail carrying character, question and answer.
        Assert.All(this.Linhas("contribuicoes.csv"), linhas => Assert.EndsWith(";Seu Zé, o pescador;Resposta: Tucunaré e traíra", Assert.Single(linhas)));
        Assert.Equal("Resposta: Tucunaré e traíra", Assert.Single(servico.Registros, r => r.caminho == "contribuicoes").campos["contribuicao"]);
        Assert.Contains("Personagem: Seu Zé, o pescador\nPergunta: O que você costuma pescar no rio da sua cidade?\nResposta: Tucunaré e traíra", Assert.Single(correio.Mensagens));

        // Closing the message locks the cursor again and gives control back to the player.
        Assert.Equal("Cursor: preso ao centro; controle do jogador: ligado\n", this.museu.Executar("botao FecharMensagem"));
    }

    [Fact]
    public void ReclamacaoPeloMenu()
    {
        this.museu.Executar("esc");
        // Reclamar opens the complaint panel with an empty Reclamacao field.
        Assert.Contains("== ReclamePanel ==\nReclamacao: []", this.museu.Executar("botao Reclamar"));
        // An empty complaint shows an inline error and keeps the panel open; Cancelar goes back to
        // the menu.
        Assert.Contains("ErroReclamacao: Erro: Escreva uma reclamação.", this.museu.Executar("botao EnviarReclamacao"));
        Assert.Contains("== MenuPanel ==", this.museu.Executar("botao Cancelar"));

        this.museu.Executar("botao Reclamar");
        this.museu.Executar("escrever Reclamacao O elevador estava parado.");
        // Unlike the character's Enviar, no PlayerLoop.Run is needed here: the confirmation is
        // already in this output. The mail names the visitor and address from the registration.
        string tela = this.museu.Executar("botao EnviarReclamacao");
        Assert.Contains("MessageText: Obrigado! Sua mensagem foi enviada ao museu.\n[FecharMensagem]", tela);
        string mensagem = Assert.Single(correio.Mensagens);
        Assert.Contains("Visitante: Maria da Silva <maria@exemplo.com.br>", mensagem);
        Assert.Contains("Reclamação: O elevador estava parado.", mensagem);
    }

    [Fact]
    public void MenuECursor()
    {
        string tela = this.museu.Executar("esc");
        // esc from free play opens the menu with four buttons and frees the cursor; Continuar
        // closes it and locks the cursor again.
        Assert.Contains("== MenuPanel ==\n[Continuar]\n[Reclamar]\n[Cadastro]\n[Sair]\nCursor: livre", tela);
        Assert.Equal("Cursor: preso ao centro; controle do jogador: ligado\n", this.museu.Executar("botao Continuar"));

        this.museu.Executar("clicar Canoa");
        // With an exhibit modal open, esc shows no menu and the cursor stays free.
        tela = this.museu.Executar("esc");
        Assert.DoesNotContain("MenuPanel", tela);
        Assert.Contains("Cursor: livre", tela);
    }

    [Fact]
    public void TrocaDeCenaESairEncerram()
    {
        // Main reads commands from Console.In. Cadastro asks for a scene change and Sair quits.
        // The trailing clicar Canoa never produces the exhibit, which shows the run stops once
        // Sair is pressed.
        Console.SetIn(new StringReader("esc\nbotao Cadastro\nbotao Sair\nclicar Canoa\n"));
        string saida = Capturar(() => Museu.Main(new[] { PortaLivre().ToString(), PortaLivre().ToString() }));
        Assert.Contains("Cena pedida ao motor: Cadastro", saida);
        Assert.Contains("Application.Quit: fim da visita", saida);
        Assert.DoesNotContain("Canoa de tronco", saida);
    }

    [Fact]
    public void PainelAbertoIgnoraCliquesEEsc()
    {
        // Ignorados takes the current screen and checks that clicks on Ceramica and Pescador and
        // an esc each return it unchanged.
        void Ignorados()
        {
            string tela = this.museu.Tela();
            foreach (string comando in new[] { "clicar Ceramica", "clicar Pescador", "esc" })
            {
                Assert.Equal(tela, this.museu.Executar(comando));
            }
        }

        // The check runs in each open state in turn: menu, complaint panel, message, character
        // panel, document view, and the exhibit modal after its documents close.
        this.museu.Executar("esc");
        Ignorados();
        this.museu.Executar("botao Reclamar");
        Ignorados();
        this.museu.Executar("escrever Reclamacao Sem luz.");
        this.museu.Executar("botao EnviarReclamacao");
        Ignorados();
        this.museu.Executar("botao FecharMensagem");
        this.museu.Executar("clicar Pescador");
        Ignorados();
        this.museu.Executar("botao FecharPersonagem");
        this.museu.Executar("clicar Canoa");
        this.museu.Executar("botao Documentos");
        Ignorados();
        this.museu.Executar("botao FecharDocumentos");
        Ignorados();
        // Only the first Canoa click was recorded: none of the ignored clicks on Ceramica added a
        // row.
        Assert.All(this.Linhas("visitantes.csv"), linhas => Assert.EndsWith(";Canoa", Assert.Single(linhas)));
    }

    [Fact]
    public void RespostaOuReclamacaoSoDeEspacosRecusada()
    {
        this.museu.Executar("clicar Pescador");
        // An answer of only spaces and a tab gets the same refusal as an empty one.
        this.museu.Executar("escrever Resposta  \t ");
        Assert.Contains("Erro: Erro: Escreva uma resposta antes de enviar!", this.museu.Executar("botao Enviar"));
        this.museu.Executar("botao FecharPersonagem");

        this.museu.Executar("esc");
        this.museu.Executar("botao Reclamar");
        this.museu.Executar("escrever Reclamacao    ");
        Assert.Contains("ErroReclamacao: Erro: Escreva uma reclamação.", this.museu.Executar("botao EnviarReclamacao"));
        // The all-spaces complaint is refused too, so no mail reaches the server.
        Assert.Empty(correio.Mensagens);
    }

    [Fact]
    public void CopiaEmDocumentosGravadaSemStreamingAssets()
    {
        // Deleting build_Data after the Museu is built leaves the StreamingAssets copy unwritten.
        // The Documents copy still gets its row, so one copy failing does not stop the other.
        Directory.Delete(Path.Combine(this.pasta, "build_Data"), true);
        this.museu.Executar("clicar Canoa");
        Assert.Empty(this.Linhas("visitantes.csv")[0]);
        Assert.EndsWith(";Canoa", Assert.Single(this.Linhas("visitantes.csv")[1]));
    }

    [Fact]
    public void ServicosForaDoArAvisamOVisitante()
    {
        // The contribution URL and the SMTP port point at freshly freed ports with no listener, so
        // both sends meet a refused connection.
        MuseuVirtualApi.Instance().urlContribuicoes = "http://127.0.0.1:" + PortaLivre() + "/api/v1/contribuicoes";
        SendEmail.Instance().smtpPort = PortaLivre();

        this.museu.Executar("clicar Pescador");
        this.museu.Executar("escrever Resposta Traíra");
        string tela = null;
        // Capturar collects the log while tela gets the screen. The log shows both failures, the
        // visitor sees the error message, and no record reaches the shared service.
        string log = Capturar(() => tela = this.museu.Executar("botao Enviar"));

        Assert.Contains("MuseuVirtualApi: \"Connection refused", log);
        Assert.Contains("Erro ao enviar Email", log);
        Assert.Contains("MessageText: Erro: não foi possível enviar sua mensagem.\n[FecharMensagem]", tela);
        Assert.Empty(servico.Registros);
    }
}
