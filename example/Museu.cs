// The start: builds the museum scene as the Unity editor would hold it, with the real scripts of src/,
// plays it on the engine stand-in from one typed command a line, and prints the screen as text.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;

/// <summary>
/// Builds one scene before any frame runs: a player carrying FirstPersonController and
/// CenterCursor, a single "Gerenciadores" object holding the manager scripts, six top-level UI
/// panels whose buttons call manager methods, and exhibit and character objects whose texts come
/// from files. Executar turns one command into a click, an Escape press, a field edit or a button
/// invoke, then plays `espera` seconds of frames and returns Tela. Tela prints the active panels
/// and their active children recursively, plus the cursor, controller, scene and quit state. Main
/// keeps the web and mail services open while commands are read.
/// </summary>
public class Museu
{
    /// <summary>
    /// Given both to the api component and to ServicoWeb in Main; ServicoWeb answers 401 when the
    /// last path segment differs from it.
    /// </summary>
    public const string Token = "token-do-museu";
    /// <summary>
    /// Printed once at start and returned by Executar for any unknown first word; "sair" is caught
    /// by Main's loop before it reaches Executar.
    /// </summary>
    public const string Ajuda = "Comandos: clicar OBJETO | esc | escrever CAMPO TEXTO | botao NOME | sair";

    /// <summary>Seconds played after each command, so that Invoke'd calls and requests finish.</summary>
    public double espera = 1.5;

    /// <summary>
    /// Handed to InfoManager, PersonagemManager, MessageManager and MenuManager; Tela reports its
    /// enabled flag.
    /// </summary>
    readonly FirstPersonController controller;
    /// <summary>
    /// The only objects Tela starts from, in this print order; their children are found by
    /// Descrever.
    /// </summary>
    readonly GameObject[] paineis;

    public Museu(int portaWeb, int portaSmtp)
    {
        // The folders that LocalFilePersist writes to: the build's StreamingAssets and Documents.
        Directory.CreateDirectory("build_Data/StreamingAssets");
        Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents"));
        // Marks the objects of any earlier scene as destroyed and empties the object, invoke and
        // coroutine lists, so Objeto finds only objects made below.
        PlayerLoop.Reset();

        GameObject jogador = new GameObject("Jogador");
        this.controller = jogador.AddComponent<FirstPersonController>();
        jogador.AddComponent<CenterCursor>();
        // No field holds the camera; Camera.main finds it by type.
        new GameObject("Main Camera").AddComponent<Camera>();

        // Each manager's Instance() looks its script up with FindObjectOfType, which finds it here
        // because this object stays active.
        GameObject gerenciadores = new GameObject("Gerenciadores");
        MenuManager menu = gerenciadores.AddComponent<MenuManager>();
        InfoManager info = gerenciadores.AddComponent<InfoManager>();
        MessageManager mensagem = gerenciadores.AddComponent<MessageManager>();
        PersonagemManager personagem = gerenciadores.AddComponent<PersonagemManager>();
        ReclameManager reclame = gerenciadores.AddComponent<ReclameManager>();
        DocumentManager documentos = gerenciadores.AddComponent<DocumentManager>();
        LoadSceneManager cena = gerenciadores.AddComponent<LoadSceneManager>();
        gerenciadores.AddComponent<LocalFilePersist>();
        MuseuVirtualApi api = gerenciadores.AddComponent<MuseuVirtualApi>();
        GameController visitante = gerenciadores.AddComponent<GameController>();
        SendEmail email = gerenciadores.AddComponent<SendEmail>();

        // Same port as the ServicoWeb that Main opens; it accepts only POSTs to api/v1/visitantes
        // or api/v1/contribuicoes with the token as last segment.
        api.url = "http://127.0.0.1:" + portaWeb + "/api/v1/visitantes";
        api.urlContribuicoes = "http://127.0.0.1:" + portaWeb + "/api/v1/contribuicoes";
        api.token = Token;
        // Overrides SendEmail's default host and port so mail reaches the ServidorCorreio that
        // Main opens.
        email.smtpHost = "127.0.0.1";
        email.smtpPort = portaSmtp;

        // As the museum's registration would have filled them.
        visitante.nomecompleto = "Maria da Silva";
        visitante.datanascimento = "12/03/1985";
        visitante.profissao = "Professora";
        visitante.endereco = "Rua das Flores, 10, Recife";
        visitante.email = "maria@exemplo.com.br";
        // Current local time, day first, 24-hour clock.
        visitante.dataHora = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");

        // Top-level panels get a null parent, so their visibility depends only on their own active
        // flag.
        GameObject modal = Novo("ModalPanel", null);
        info.ModalPanel = modal;
        info.controller = this.controller;
        info.ModalTitleText = Texto("ModalTitleText", modal);
        GameObject conteudo = Novo("ModalContent", modal);
        // The cast holds because Novo gives every object a RectTransform in place of its
        // Transform.
        info.ModalContent = (RectTransform)conteudo.transform;
        info.ModalContentText = Texto("ModalContentText", conteudo).gameObject;
        info.referenceButton = Botao("Referencias", modal, info.ShowReferences);
        info.vocabularyButton = Botao("Vocabulario", modal, info.ShowVocabulary);
        info.goBackButton = Botao("Voltar", modal, info.BackToInfoText);
        // Made inactive and a child of the modal, so it is listed only after "Contribua" is
        // pressed and only while the modal is open.
        GameObject contribua = Novo("ContributePanel", modal);
        contribua.SetActive(false);
        // The lambda both shows the subpanel and asks InfoManager to fill its content.
        info.contribuaButton = Botao("Contribua", modal, () => { contribua.SetActive(true); info.SetarValoresContribute(); });
        info.documentoButton = Botao("Documentos", modal, documentos.AbrirDocumentos);
        // Kept by no field; only its listener matters.
        Botao("Fechar", modal, info.DesativarModal);
        GameObject conteudoContribua = Novo("ContributeContent", contribua);
        info.contributeContent = (RectTransform)conteudoContribua.transform;
        info.contributeContentText = Texto("ContributeContentText", conteudoContribua).gameObject;
        // Hides only the subpanel; the modal stays open.
        Botao("FecharContribuicao", contribua, () => contribua.SetActive(false));

        GameObject painelDocumentos = Novo("DocumentPanel", null);
        documentos.documentPanel = painelDocumentos;
        documentos.documentImage = Novo("DocumentImage", painelDocumentos).AddComponent<Image>();
        Botao("Anterior", painelDocumentos, documentos.DocumentoAnterior);
        Botao("Proximo", painelDocumentos, documentos.ProximoDocumento);
        Botao("FecharDocumentos", painelDocumentos, documentos.FecharDocumentos);

        GameObject painelPersonagem = Novo("PersonagemPanel", null);
        personagem.personagemPanel = painelPersonagem;
        personagem.controller = this.controller;
        personagem.PersonagemTitleText = Texto("PersonagemTitleText", painelPersonagem);
        personagem.PersonagemPerguntaText = Texto("PersonagemPerguntaText", painelPersonagem);
        personagem.PersonagemImage = Novo("PersonagemImage", painelPersonagem).AddComponent<Image>();
        // Reached by "escrever Resposta TEXTO", since Objeto finds fields by object name.
        personagem.resposta = Novo("Resposta", painelPersonagem).AddComponent<InputField>();
        personagem.error = Texto("Erro", painelPersonagem);
        Botao("Enviar", painelPersonagem, personagem.GravarContribuicaoUsuario);
        Botao("FecharPersonagem", painelPersonagem, personagem.DesativarModal);

        GameObject painelMensagem = Novo("MessagePanel", null);
        mensagem.messagePanel = painelMensagem;
        mensagem.controller = this.controller;
        mensagem.statusImage = Novo("StatusImage", painelMensagem).AddComponent<Image>();
        mensagem.messageText = Texto("MessageText", painelMensagem);
        // MessageManager keeps the close button as a GameObject, hence the .gameObject.
        mensagem.messageButtonClose = Botao("FecharMensagem", painelMensagem, mensagem.HideContribuicaoMessage).gameObject;
        // Named sprites let Tela show which one statusImage holds.
        mensagem.waitSprite = new Sprite { name = "aguarde" };
        mensagem.confirmationSprite = new Sprite { name = "confirmacao" };

        GameObject painelMenu = Novo("MenuPanel", null);
        menu.menuPanel = painelMenu;
        menu.controller = this.controller;
        Botao("Continuar", painelMenu, menu.DesativarModal);
        Botao("Reclamar", painelMenu, reclame.ShowReclamePanel);
        Botao("Cadastro", painelMenu, () => cena.CarregaNovaCena("Cadastro"));
        Botao("Sair", painelMenu, cena.QuitGame);

        GameObject painelReclame = Novo("ReclamePanel", null);
        // ReclameManager gets the menu and message panels too, besides its own.
        reclame.menuPanel = painelMenu;
        reclame.messagePanel = painelMensagem;
        reclame.reclamePanel = painelReclame;
        reclame.reclamacao = Novo("Reclamacao", painelReclame).AddComponent<InputField>();
        reclame.error = Texto("ErroReclamacao", painelReclame);
        Botao("EnviarReclamacao", painelReclame, reclame.EnviarReclamacaoUsuario);
        Botao("Cancelar", painelReclame, reclame.HideReclamePanel);

        this.paineis = new[] { modal, painelDocumentos, painelPersonagem, painelMensagem, painelMenu, painelReclame };

        // Only the canoe gets reference, vocabulary and contribution texts and two document
        // sprites; the vase has just its info text.
        InfoText canoa = Exposicao("Canoa", "Canoa de tronco", "canoa_info");
        canoa.textReferenceAsset = Arquivo("canoa_referencias");
        canoa.textVocabularyAsset = Arquivo("canoa_vocabulario");
        canoa.textContributeAsset = Arquivo("canoa_contribua");
        canoa.mostrarContribuaButton = true;
        canoa.mostrarDocumentoButton = true;
        canoa.documentsSprites = new[] { new Sprite { name = "canoa_documento_1" }, new Sprite { name = "canoa_documento_2" } };
        Exposicao("Ceramica", "Vaso de cerâmica", "ceramica_info");

        // Not a panel: it is reached with "clicar Pescador".
        PersonagemInfo pescador = new GameObject("Pescador").AddComponent<PersonagemInfo>();
        pescador.nomePersonagem = "Seu Zé, o pescador";
        pescador.textPersonagemInfoAsset = Arquivo("pescador_pergunta");
        pescador.personagemSprite = new Sprite { name = "pescador" };

        // Plays frames for 0.1 s so every behaviour on an active object gets Awake and then Start
        // before the first command.
        PlayerLoop.Run(0.1);
    }

    /// <summary>
    /// Every GameObject adds itself to PlayerLoop.Objects, which is how Objeto and Descrever find
    /// it; the parent is set on the RectTransform just added.
    /// </summary>
    static GameObject Novo(string nome, GameObject pai)
    {
        GameObject objeto = new GameObject(nome);
        objeto.AddComponent<RectTransform>();
        if (pai != null) objeto.transform.SetParent(pai.transform);
        return objeto;
    }

    static Text Texto(string nome, GameObject pai)
    {
        return Novo(nome, pai).AddComponent<Text>();
    }

    /// <summary>
    /// Returns the button so callers can store it in a manager field.
    /// </summary>
    static Button Botao(string nome, GameObject pai, Action acao)
    {
        Button botao = Novo(nome, pai).AddComponent<Button>();
        botao.onClick.AddListener(acao);
        return botao;
    }

    /// <summary>
    /// Reads textos/NOME.txt beside the program, not in the working folder; a missing file makes
    /// File.ReadAllText throw and ends the constructor.
    /// </summary>
    static TextAsset Arquivo(string nome)
    {
        return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "textos", nome + ".txt"))) { name = nome };
    }

    /// <summary>
    /// SaveUserPath and InfoText share one parentless object, clicked by its name.
    /// </summary>
    static InfoText Exposicao(string nome, string titulo, string arquivo)
    {
        GameObject objeto = new GameObject(nome);
        objeto.AddComponent<SaveUserPath>();
        InfoText exposicao = objeto.AddComponent<InfoText>();
        exposicao.titulo = titulo;
        exposicao.textInfoAsset = Arquivo(arquivo);
        return exposicao;
    }

    /// <summary>
    /// First object with that name in creation order, or null; so names must be unique for commands
    /// to reach the right object.
    /// </summary>
    public static GameObject Objeto(string nome) => PlayerLoop.Objects.FirstOrDefault(g => g.name == nome);

    /// <summary>Runs one command, plays the next second and a half and returns the screen.</summary>
    public string Executar(string linha)
    {
        // At most three parts, so a field's text keeps its spaces: "escrever Resposta uma canoa
        // antiga" gives "escrever", "Resposta", "uma canoa antiga". An empty line gives one empty
        // part and falls to Ajuda.
        string[] partes = linha.Split(' ', 3);
        string nome = partes.Length > 1 ? partes[1] : string.Empty;
        switch (partes[0])
        {
            case "clicar":
                // An unknown name passes null, so the frame plays with nothing under the
                // crosshair.
                PlayerLoop.Click(Objeto(nome));
                break;
            case "esc":
                PlayerLoop.Press(KeyCode.Escape);
                break;
            case "escrever":
                InputField campo = Objeto(nome)?.GetComponent<InputField>();
                if (campo == null) return "Campo desconhecido: " + nome;
                // With no text given the field is cleared.
                campo.text = partes.Length > 2 ? partes[2] : string.Empty;
                break;
            case "botao":
                Button botao = Objeto(nome)?.GetComponent<Button>();
                // A button on a hidden panel is refused, as it would be off screen.
                if (botao == null || !botao.gameObject.activeInHierarchy) return "Botão não está na tela: " + nome;
                botao.onClick.Invoke();
                break;
            default:
                return Ajuda;
        }

        // Only commands that reached the scene play frames; the early returns give their message
        // without the screen.
        PlayerLoop.Run(this.espera);
        return this.Tela();
    }

    public string Tela()
    {
        StringBuilder tela = new StringBuilder();
        foreach (GameObject painel in this.paineis.Where(p => p.activeInHierarchy))
        {
            tela.AppendLine("== " + painel.name + " ==");
            Descrever(painel, tela);
        }
        // Cursor.lockState is whatever CenterCursor.Update set in the last frame.
        tela.AppendLine("Cursor: " + (Cursor.lockState == CursorLockMode.Locked ? "preso ao centro" : "livre") + "; controle do jogador: " + (this.controller.enabled ? "ligado" : "desligado"));
        if (PlayerLoop.RequestedScene != null) tela.AppendLine("Cena pedida ao motor: " + PlayerLoop.RequestedScene);
        if (PlayerLoop.QuitRequested) tela.AppendLine("Application.Quit: fim da visita");
        return tela.ToString();
    }

    static void Descrever(GameObject pai, StringBuilder tela)
    {
        // Scans every object for each level, so children come in creation order; an inactive child
        // is skipped together with its subtree, because the recursion is inside the loop.
        foreach (GameObject filho in PlayerLoop.Objects.Where(g => g.transform.parent == pai.transform && g.activeSelf))
        {
            Text texto = filho.GetComponent<Text>();
            InputField campo = filho.GetComponent<InputField>();
            Image imagem = filho.GetComponent<Image>();
            // The first matching component wins; an object with none of them is a container and
            // prints its rect height, which is offsetMax.y minus offsetMin.y, so 0 when the
            // offsets were never set.
            if (texto) tela.AppendLine(filho.name + ": " + texto.text);
            else if (campo) tela.AppendLine(filho.name + ": [" + campo.text + "]");
            else if (imagem) tela.AppendLine(filho.name + ": imagem " + (imagem.sprite ? imagem.sprite.name : "vazia"));
            else if (filho.GetComponent<Button>()) tela.AppendLine("[" + filho.name + "]");
            else tela.AppendLine("-- " + filho.name + " (altura " + ((RectTransform)filho.transform).rect.height + ") --");
            Descrever(filho, tela);
        }
    }

    /// <summary>Starts the web service and mail server stand-ins on 127.0.0.1, then the museum.</summary>
    public static void Main(string[] args)
    {
        // Ports 8085 and 2525 unless given; int.Parse throws on a non-number.
        int portaWeb = args.Length > 0 ? int.Parse(args[0]) : 8085;
        int portaSmtp = args.Length > 1 ? int.Parse(args[1]) : 2525;
        // Both services are disposed when the loop ends, after the scene's last frames.
        using (new ServicoWeb(portaWeb, Token))
        using (new ServidorCorreio(portaSmtp))
        {
            Museu museu = new Museu(portaWeb, portaSmtp);
            Console.WriteLine(Ajuda);
            Console.WriteLine(museu.Tela());
            string linha;
            // Stops when a command set the quit flag, at end of input, or on "sair" with
            // surrounding spaces ignored.
            while (!PlayerLoop.QuitRequested && (linha = Console.ReadLine()) != null && linha.Trim() != "sair")
            {
                Console.WriteLine(museu.Executar(linha));
            }
        }
    }
}
