/*
 * Declares the contract that COM clients use to reach this library: one interface with a fixed
 * Guid, whose 65 members carry DispIds 1 to 65 and all return String. Late-bound callers reach a
 * member through its DispId, and early-bound callers through its position in the declaration.
 * Neither the numbers nor the order can change without breaking existing clients. Many members
 * come in families, and later entries suffixed 3, 4 or CONTINGENCIA repeat or extend an earlier
 * signature. Shared parameters such as certificado and ambiente do not appear in the same order in
 * every family.
 */
using System;
using System.Runtime.InteropServices;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using MySql.Data.MySqlClient;

namespace alleZo
{
    /// <summary>
    /// The Guid is the interface identity that COM registration records, so a client built against
    /// it no longer finds the interface if this value changes.
    /// </summary>
    [Guid("694C1820-04B6-4988-928F-FD858B95C880")]
    public interface NANO_Interface
    {
        /// <summary>
        /// Each String result is marshalled to COM as a BSTR, so callers get text back from every
        /// call and never a typed object.
        /// </summary>
        [DispId(1)]
        String retornarPessoa(String IDpessoa, String conectar);
        [DispId(2)]
        String retornarCertificado();
        [DispId(3)]
        String retornarValidade();
        [DispId(4)]
        String retornarShCertificado();
        /// <summary>
        /// Here certificado comes before the int ambiente, while retornarServico below takes
        /// ambiente first. A positional caller that mixes the two orders passes an int where a
        /// String is expected.
        /// </summary>
        [DispId(5)]
        String retornarEnviarNFe(String UF, String certificado, int ambiente, String xmlNFe, String tipoEndereco);
        [DispId(6)]
        String retornarServico(String UF, int ambiente, String certificado, String tipoEndereco, String xmlConsulta, String xmlVersao);
        /// <summary>
        /// Same tail as retornarServico, with chaveNFe inserted as the second argument, so every
        /// later argument sits one place further along.
        /// </summary>
        [DispId(7)]
        String retornarStatusNFe(String UF, String chaveNFe, int ambiente, String certificado, String tipoEndereco, String xmlConsulta, String xmlVersao);
        [DispId(8)]
        String retornarProcNFe(String versao);
        /// <summary>
        /// Origem is an int here. The CONTINGENCIA variant at DispId 49 drops Origem entirely and
        /// adds a trailing chave argument.
        /// </summary>
        [DispId(9)]
        String retornarSalvarXmlNfe(String Documento, int Origem, String Conectar, String forma, String tipo, String finalidade, String versao);
        [DispId(10)]
        String retornarXmlNfe(String Documento, int Origem, String Conectar, String endereco);
        [DispId(11)]
        String retornarReciboNFe(String UF, int ambiente, String certificado, String tipoEndereco);
        [DispId(12)]
        String retornarCancelNFe(String UF, int ambiente, String certificado, String tipoEndereco, String xmlCancel);
        [DispId(13)]
        String retornarProcCancel();
        [DispId(14)]
        String retornarSalvarXmlCancelNfe(String Documento, int Origem, String Conectar);
        [DispId(15)]
        String retornarInutilizacao(String UF, int ambiente, String certificado, String tipoEndereco, String xmlInut);
        [DispId(16)]
        String retornarProcInutilizacao(String versao);
        [DispId(17)]
        String retornarSalvarXmlInutil(String DocumentoI, String DocumentoF, String Data, String Conectar);
        [DispId(18)]
        String retornarCarta(String UF, int ambiente, String certificado, String tipoEndereco, String xmlCarta);
        [DispId(19)]
        String retornarProcCarta();
        [DispId(20)]
        String retornarSalvarXmlCarta(String Documento, String Conectar);
        [DispId(21)]
        String retornarXmlCarta(String Documento, String Conectar, String endereco, int tipoRetorno, String IDTransacao, int origem);
        [DispId(22)]
        String retornarProtocoloCancel(String Documento, int Origem, String Conectar);
        [DispId(23)]
        String retornarXmlNfePeriodo(String DataI, String DataF, String Conectar, String endereco);
        [DispId(24)]
        String retornarSalvarImportar(String Documento, int Origem, String Conectar, String Endereco);
        [DispId(25)]
        String retornarSalvarDestinadas(String UF, String Certificado, int tipoAmbiente, String endereco, String xmlDest, String Conectar);
        /// <summary>
        /// Takes exactly the parameter list of retornarCarta, down to the name xmlCarta, so the two
        /// differ only by DispId.
        /// </summary>
        [DispId(26)]
        String retornarManifesto(String UF, int ambiente, String certificado, String tipoEndereco, String xmlCarta);
        /// <summary>
        /// porta is passed as a String rather than a number, and smtpAut is the only Boolean
        /// parameter in the interface. Attachments arrive as a single String, anexos.
        /// </summary>
        [DispId(27)]
        String retornarEnviarEmail(String emailOrigem, String senha, String emailDestino, String assunto, String mensagem, String smtp, String porta, String anexos, Boolean smtpAut, String empresa);
        [DispId(28)]
        String retornarEnviarNFSe(String Documento);
        [DispId(29)]
        String retornarConsultarNFSe(String Documento);
        [DispId(30)]
        String retornarXmlEmitente(String xmlOrigem);
        [DispId(31)]
        String retornarXmlChave(String xmlOrigem);
        [DispId(32)]
        String retornarXmlCabecalho(String xmlOrigem, String Documento, String conectar);
        [DispId(33)]
        String retornarXmlProduto(String xmlOrigem, String Documento, String conectar, String CFOP);
        [DispId(34)]
        String excluirProdutosEntrada(String Documento, String conectar);
        [DispId(35)]
        String retornarXmlTitulos(String xmlOrigem, String Documento, String conectar);
        [DispId(36)]
        String retornarXmlNumero(String xmlOrigem);
        /// <summary>
        /// Extends the DispId 5 signature with SH, IDTOKEN, IDCSC and mod, keeping the same
        /// certificado-before-ambiente order.
        /// </summary>
        [DispId(37)]
        String retornarEnviarNFe3(String UF, String certificado, int ambiente, String xmlNFe, String tipoEndereco, String SH, String IDTOKEN, String IDCSC, String mod);
        /// <summary>
        /// DispIds 38 to 43 repeat the signatures of 11, 7, 15, 12, 6 and 18 exactly. The separate
        /// numbers keep the older and newer entry points callable side by side.
        /// </summary>
        [DispId(38)]
        String retornarReciboNFe3(String UF, int ambiente, String certificado, String tipoEndereco);
        [DispId(39)]
        String retornarStatusNFe3(String UF, String chaveNFe, int ambiente, String certificado, String tipoEndereco, String xmlConsulta, String xmlVersao);
        [DispId(40)]
        String retornarInutilizacao3(String UF, int ambiente, String certificado, String tipoEndereco, String xmlInut);
        [DispId(41)]
        String retornarCancelNFe3(String UF, int ambiente, String certificado, String tipoEndereco, String xmlCancel);
        [DispId(42)]
        String retornarServico3(String UF, int ambiente, String certificado, String tipoEndereco, String xmlConsulta, String xmlVersao);
        [DispId(43)]
        String retornarCarta3(String UF, int ambiente, String certificado, String tipoEndereco, String xmlCarta);
        /// <summary>
        /// retornarHorario and retornarReciboNFCe take no arguments, so any state they rely on is
        /// not supplied through this call.
        /// </summary>
        [DispId(44)]
        String retornarHorario();
        [DispId(45)]
        String retornarReciboNFCe();
        [DispId(46)]
        String retornarImpressoraPadrao(String Impressora);
        [DispId(47)]
        String retornarSituacaoCnpj(String cnpjConsulta, String razaoSocial, String senhaBD);
        /// <summary>
        /// DispIds 48 and 50 share one signature: that of retornarEnviarNFe3 without the trailing
        /// mod.
        /// </summary>
        [DispId(48)]
        String retornarGerarNFe3CONTINGENCIA(String UF, String certificado, int ambiente, String xmlNFe, String tipoEndereco, String SH, String IDTOKEN, String IDCSC);
        [DispId(49)]
        String retornarSalvarXmlNfeCONTINGENCIA(String Documento, String Conectar, String forma, String tipo, String finalidade, String versao, String chave);
        [DispId(50)]
        String retornarRenviarNFe3CONTINGENCIA(String UF, String certificado, int ambiente, String xmlNFe, String tipoEndereco, String SH, String IDTOKEN, String IDCSC);
        [DispId(51)]
        String retornarInserirIBPT(String senhaBD, String conexao);
        [DispId(52)]
        String retornarInserirCEST(String senhaBD, String conexao);
        [DispId(53)]
        String retornarTeste(String senha);
        /// <summary>
        /// Same as retornarEnviarNFe3 with Documento and conexao appended after mod, so DispId 37
        /// callers must add both to use this member.
        /// </summary>
        [DispId(54)]
        String retornarEnviarNFe4(String UF, String certificado, int ambiente, String xmlNFe, String tipoEndereco, String SH, String IDTOKEN, String IDCSC, String mod, String Documento, String conexao);
        /// <summary>
        /// DispIds 55 to 60 repeat the signatures of 38 to 43 in the same order.
        /// </summary>
        [DispId(55)]
        String retornarReciboNFe4(String UF, int ambiente, String certificado, String tipoEndereco);
        [DispId(56)]
        String retornarStatusNFe4(String UF, String chaveNFe, int ambiente, String certificado, String tipoEndereco, String xmlConsulta, String xmlVersao);
        [DispId(57)]
        String retornarInutilizacao4(String UF, int ambiente, String certificado, String tipoEndereco, String xmlInut);
        [DispId(58)]
        String retornarCancelNFe4(String UF, int ambiente, String certificado, String tipoEndereco, String xmlCancel);
        [DispId(59)]
        String retornarServico4(String UF, int ambiente, String certificado, String tipoEndereco, String xmlConsulta, String xmlVersao);
        [DispId(60)]
        String retornarCarta4(String UF, int ambiente, String certificado, String tipoEndereco, String xmlCarta);
        /// <summary>
        /// Matches the DispId 50 signature, just as DispId 62 below matches DispId 48.
        /// </summary>
        [DispId(61)]
        String retornarRenviarNFe4CONTINGENCIA(String UF, String certificado, int ambiente, String xmlNFe, String tipoEndereco, String SH, String IDTOKEN, String IDCSC);
        [DispId(62)]
        String retornarGerarNFe4CONTINGENCIA(String UF, String certificado, int ambiente, String xmlNFe, String tipoEndereco, String SH, String IDTOKEN, String IDCSC);
        /// <summary>
        /// Origem is a String here, in retornarProtocolo and in retornarAssinarSalvar, but an int in
        /// retornarSalvarXmlNfe and similar members. Early-bound callers must pass the exact type
        /// of each member.
        /// </summary>
        [DispId(63)]
        String retornarGerarProc(String Documento, String origem, String conexao, String UF, String chaveNFe, int ambiente, String certificado, String tipoEndereco, String xmlConsulta, String xmlVersao);
        /// <summary>
        /// Identical parameter list to retornarGerarProc at DispId 63. Only the DispId tells a
        /// late-bound caller which one runs.
        /// </summary>
        [DispId(64)]
        String retornarProtocolo(String Documento, String origem, String conexao, String UF, String chaveNFe, int ambiente, String certificado, String tipoEndereco, String xmlConsulta, String xmlVersao);
        /// <summary>
        /// Opens with the Documento, Origem and conexao triple of DispIds 63 and 64, then takes the
        /// certificate, ambiente, XML and SH, IDTOKEN, IDCSC tail of the send calls. The model
        /// argument is named modelo and sits fourth, whereas DispId 37 calls it mod and places it
        /// last.
        /// </summary>
        [DispId(65)]
        String retornarAssinarSalvar(String Documento, String Origem, String conexao, String modelo, String certificado, int ambiente, String xmlNFe, String SH, String IDTOKEN, String IDCSC);
    }
}
