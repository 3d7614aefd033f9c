/*
 * Maps a six-character service code to a fixed web service address string, using one of two
 * parallel lookup tables that share some entries and differ in others. Each method compares the
 * code against a run of string literals and returns the address for the matching literal, or an
 * empty string when nothing matches. In every block, the trailing pairs 01 to 05 and 07 select the
 * same kind of service path, while 06 varies from block to block. Nothing is cached or shared
 * between calls, so the methods can be called in any order and any number of times.
 */
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data.OleDb;
using MySql.Data.MySqlClient;

namespace alleZo
{
    /// <summary>
    /// Has no fields, so an instance carries no state; callers create one only to reach the two
    /// lookup methods, which are instance members.
    /// </summary>
    class Enderecos
    {
        //Para autorizar NFe 
        public string _Enderecos(string tipoServico)
        {
            // Tests the code against every literal in turn. The ifs are not chained with else, so
            // every comparison runs even after a match, but no code repeats within this method, so
            // at most one assignment fires. The match is exact and case-sensitive, so "41010" or "
            // 410101" match nothing and yield the empty string. A null argument also compares
            // unequal to every literal and returns empty rather than throwing, so a caller that
            // needs an address has to treat the empty string as not found.
            string Wsdl = "";
            // Codes 000106 and 000107 resolve to the same event address, so either one gives the
            // same result. The block below repeats that pairing with 000206 and 000207.
            if (tipoServico == "000101") { Wsdl = "https://www.scan.fazenda.gov.br/NfeRecepcao2/NfeRecepcao2.asmx"; }
            if (tipoServico == "000102") { Wsdl = "https://www.scan.fazenda.gov.br/NfeRetRecepcao2/NfeRetRecepcao2.asmx"; }
            if (tipoServico == "000103") { Wsdl = "https://www.scan.fazenda.gov.br/NfeInutilizacao2/NfeInutilizacao2.asmx"; }
            if (tipoServico == "000104") { Wsdl = "https://www.scan.fazenda.gov.br/NfeConsulta2/NfeConsulta2.asmx"; }
            if (tipoServico == "000105") { Wsdl = "https://www.scan.fazenda.gov.br/NfeStatusServico2/NfeStatusServico2.asmx"; }
            if (tipoServico == "000106") { Wsdl = "https://www.scan.fazenda.gov.br/RecepcaoEvento/RecepcaoEvento.asmx"; }
            if (tipoServico == "000107") { Wsdl = "https://www.scan.fazenda.gov.br/RecepcaoEvento/RecepcaoEvento.asmx"; }

            // Covers the same seven services as the block above, on another host, with the same
            // path names placed under an extra SCAN segment.
            if (tipoServico == "000201") { Wsdl = "https://hom.nfe.fazenda.gov.br/SCAN/NfeRecepcao2/NfeRecepcao2.asmx"; }
            if (tipoServico == "000202") { Wsdl = "https://hom.nfe.fazenda.gov.br/SCAN/NfeRetRecepcao2/NfeRetRecepcao2.asmx"; }
            if (tipoServico == "000203") { Wsdl = "https://hom.nfe.fazenda.gov.br/SCAN/NfeInutilizacao2/NfeInutilizacao2.asmx"; }
            if (tipoServico == "000204") { Wsdl = "https://hom.nfe.fazenda.gov.br/SCAN/NfeConsulta2/NfeConsulta2.asmx"; }
            if (tipoServico == "000205") { Wsdl = "https://hom.nfe.fazenda.gov.br/SCAN/NfeStatusServico2/NfeStatusServico2.asmx"; }
            if (tipoServico == "000206") { Wsdl = "https://hom.nfe.fazenda.gov.br/SCAN/RecepcaoEvento/RecepcaoEvento.asmx"; }
            if (tipoServico == "000207") { Wsdl = "https://hom.nfe.fazenda.gov.br/SCAN/RecepcaoEvento/RecepcaoEvento.asmx"; }

            // Here 06 leads to a CadConsultaCadastro2 path instead of the event service, and 07
            // uses a separate nfe-evento path. These two entries are where this block's layout
            // departs from the 0001 block.
            if (tipoServico == "410101") { Wsdl = "https://nfe2.fazenda.pr.gov.br/nfe/NFeRecepcao2"; }
            if (tipoServico == "410102") { Wsdl = "https://nfe2.fazenda.pr.gov.br/nfe/NFeRetRecepcao2"; }
            if (tipoServico == "410103") { Wsdl = "https://nfe2.fazenda.pr.gov.br/nfe/NFeInutilizacao2"; }
            if (tipoServico == "410104") { Wsdl = "https://nfe2.fazenda.pr.gov.br/nfe/NFeConsulta2"; }
            if (tipoServico == "410105") { Wsdl = "https://nfe2.fazenda.pr.gov.br/nfe/NFeStatusServico2"; }
            if (tipoServico == "410106") { Wsdl = "https://nfe2.fazenda.pr.gov.br/nfe/CadConsultaCadastro2"; }
            if (tipoServico == "410107") { Wsdl = "https://nfe2.fazenda.pr.gov.br/nfe-evento/NFeRecepcaoEvento"; }

            // Matches the block above entry for entry, except that the host gains the homologacao
            // prefix. Editing a path in one of these two blocks leaves the other unchanged unless
            // both are edited.
            if (tipoServico == "410201") { Wsdl = "https://homologacao.nfe2.fazenda.pr.gov.br/nfe/NFeRecepcao2"; }
            if (tipoServico == "410202") { Wsdl = "https://homologacao.nfe2.fazenda.pr.gov.br/nfe/NFeRetRecepcao2"; }
            if (tipoServico == "410203") { Wsdl = "https://homologacao.nfe2.fazenda.pr.gov.br/nfe/NFeInutilizacao2"; }
            if (tipoServico == "410204") { Wsdl = "https://homologacao.nfe2.fazenda.pr.gov.br/nfe/NFeConsulta2"; }
            if (tipoServico == "410205") { Wsdl = "https://homologacao.nfe2.fazenda.pr.gov.br/nfe/NFeStatusServico2"; }
            if (tipoServico == "410206") { Wsdl = "https://homologacao.nfe2.fazenda.pr.gov.br/nfe/CadConsultaCadastro2"; }
            if (tipoServico == "410207") { Wsdl = "https://homologacao.nfe2.fazenda.pr.gov.br/nfe-evento/NFeRecepcaoEvento"; }

            // The 06 entry sits on a different host from the other six entries of this block. All
            // paths here keep the .asmx form.
            if (tipoServico == "420101") { Wsdl = "https://nfe.sefazvirtual.rs.gov.br/ws/Nferecepcao/NFeRecepcao2.asmx"; }
            if (tipoServico == "420102") { Wsdl = "https://nfe.sefazvirtual.rs.gov.br/ws/NfeRetRecepcao/NfeRetRecepcao2.asmx"; }
            if (tipoServico == "420103") { Wsdl = "https://nfe.sefazvirtual.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao2.asmx"; }
            if (tipoServico == "420104") { Wsdl = "https://nfe.sefazvirtual.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx"; }
            if (tipoServico == "420105") { Wsdl = "https://nfe.sefazvirtual.rs.gov.br/ws/NfeStatusServico/NfeStatusServico2.asmx"; }
            if (tipoServico == "420106") { Wsdl = "https://svp-ws.sefazvirtual.rs.gov.br/ws/CadConsultaCadastro/CadConsultaCadastro2.asmx"; }
            if (tipoServico == "420107") { Wsdl = "https://nfe.sefazvirtual.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx"; }

            // Test counterpart of the block above. Its 06 entry points at a host used nowhere else
            // in the table except the matching entry in the other method.
            if (tipoServico == "420201") { Wsdl = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/Nferecepcao/NFeRecepcao2.asmx"; }
            if (tipoServico == "420202") { Wsdl = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeRetRecepcao/NfeRetRecepcao2.asmx"; }
            if (tipoServico == "420203") { Wsdl = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao2.asmx"; }
            if (tipoServico == "420204") { Wsdl = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx"; }
            if (tipoServico == "420205") { Wsdl = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeStatusServico/NfeStatusServico2.asmx"; }
            if (tipoServico == "420206") { Wsdl = "https://webservice.set.rn.gov.br/projetonfehomolog/set_nfe/servicos/CadConsultaCadastroWS.asmx"; }
            if (tipoServico == "420207") { Wsdl = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx"; }

            // There is no 990106 entry in either block of this family, so that code falls through
            // and returns the empty string.
            if (tipoServico == "990101") { Wsdl = "https://www.svc.fazenda.gov.br/NfeRecepcao2/NfeRecepcao2.asmx"; }
            if (tipoServico == "990102") { Wsdl = "https://www.svc.fazenda.gov.br/NfeRetRecepcao2/NfeRetRecepcao2.asmx"; }
            if (tipoServico == "990103") { Wsdl = "https://www.svc.fazenda.gov.br/NfeInutilizacao2/NfeInutilizacao2.asmx"; }
            if (tipoServico == "990104") { Wsdl = "https://www.svc.fazenda.gov.br/NfeConsulta2/NfeConsulta2.asmx"; }
            if (tipoServico == "990105") { Wsdl = "https://www.svc.fazenda.gov.br/NfeStatusServico2/NfeStatusServico2.asmx"; }
            if (tipoServico == "990107") { Wsdl = "https://www.svc.fazenda.gov.br/RecepcaoEvento/RecepcaoEvento.asmx"; }

            // Same gap as above: "990206" matches nothing and returns "".
            if (tipoServico == "990201") { Wsdl = "https://hom.svc.fazenda.gov.br/NfeRecepcao2/NfeRecepcao2.asmx"; }
            if (tipoServico == "990202") { Wsdl = "https://hom.svc.fazenda.gov.br/NfeRetRecepcao2/NfeRetRecepcao2.asmx"; }
            if (tipoServico == "990203") { Wsdl = "https://hom.svc.fazenda.gov.br/NfeInutilizacao2/NfeInutilizacao2.asmx"; }
            if (tipoServico == "990204") { Wsdl = "https://hom.svc.fazenda.gov.br/NfeConsulta2/NfeConsulta2.asmx"; }
            if (tipoServico == "990205") { Wsdl = "https://hom.svc.fazenda.gov.br/NfeStatusServico2/NfeStatusServico2.asmx"; }
            if (tipoServico == "990207") { Wsdl = "https://hom.svc.fazenda.gov.br/RecepcaoEvento/RecepcaoEvento.asmx"; }

            // Holds the empty string when no literal matched, which is also the result for null or
            // empty input.
            return Wsdl;
        }

        // Para autorizar NFe
        public string _Enderecos3(string tipoServico)
        {
            // Uses the same lookup and the same fall-through to the empty string as the other
            // method, but with its own table. The 0001 and 0002 blocks are identical in both
            // methods, while the 41, 42 and 99 prefixes partly point elsewhere. For example,
            // "410104" yields a NFeConsulta2 path from the other method and a NFeConsulta3 path
            // from this one. Likewise, "420101" yields a NFeRecepcao2 address there but a
            // NFeAutorizacao address here.
            string Wsdl = "";
            // Identical to the first method's 0001 block, so the two methods return the same
            // string for every 0001 and 0002 code.
            if (tipoServico == "000101") { Wsdl = "https://www.scan.fazenda.gov.br/NfeRecepcao2/NfeRecepcao2.asmx"; }
            if (tipoServico == "000102") { Wsdl = "https://www.scan.fazenda.gov.br/NfeRetRecepcao2/NfeRetRecepcao2.asmx"; }
            if (tipoServico == "000103") { Wsdl = "https://www.scan.fazenda.gov.br/NfeInutilizacao2/NfeInutilizacao2.asmx"; }
            if (tipoServico == "000104") { Wsdl = "https://www.scan.fazenda.gov.br/NfeConsulta2/NfeConsulta2.asmx"; }
            if (tipoServico == "000105") { Wsdl = "https://www.scan.fazenda.gov.br/NfeStatusServico2/NfeStatusServico2.asmx"; }
            if (tipoServico == "000106") { Wsdl = "https://www.scan.fazenda.gov.br/RecepcaoEvento/RecepcaoEvento.asmx"; }
            if (tipoServico == "000107") { Wsdl = "https://www.scan.fazenda.gov.br/RecepcaoEvento/RecepcaoEvento.asmx"; }

            if (tipoServico == "000201") { Wsdl = "https://hom.nfe.fazenda.gov.br/SCAN/NfeRecepcao2/NfeRecepcao2.asmx"; }
            if (tipoServico == "000202") { Wsdl = "https://hom.nfe.fazenda.gov.br/SCAN/NfeRetRecepcao2/NfeRetRecepcao2.asmx"; }
            if (tipoServico == "000203") { Wsdl = "https://hom.nfe.fazenda.gov.br/SCAN/NfeInutilizacao2/NfeInutilizacao2.asmx"; }
            if (tipoServico == "000204") { Wsdl = "https://hom.nfe.fazenda.gov.br/SCAN/NfeConsulta2/NfeConsulta2.asmx"; }
            if (tipoServico == "000205") { Wsdl = "https://hom.nfe.fazenda.gov.br/SCAN/NfeStatusServico2/NfeStatusServico2.asmx"; }
            if (tipoServico == "000206") { Wsdl = "https://hom.nfe.fazenda.gov.br/SCAN/RecepcaoEvento/RecepcaoEvento.asmx"; }
            if (tipoServico == "000207") { Wsdl = "https://hom.nfe.fazenda.gov.br/SCAN/RecepcaoEvento/RecepcaoEvento.asmx"; }

            // Every entry in this block, including 06 and 07, uses a different host from the first
            // method's 4101 block. Here 01 and 02 name Autorizacao services, and 03 to 05 end in 3
            // instead of 2.
            if (tipoServico == "410101") { Wsdl = "https://nfe.fazenda.pr.gov.br/nfe/NFeAutorizacao3"; }
            if (tipoServico == "410102") { Wsdl = "https://nfe.fazenda.pr.gov.br/nfe/NFeRetAutorizacao3"; }
            if (tipoServico == "410103") { Wsdl = "https://nfe.fazenda.pr.gov.br/nfe/NFeInutilizacao3"; }
            if (tipoServico == "410104") { Wsdl = "https://nfe.fazenda.pr.gov.br/nfe/NFeConsulta3"; }
            if (tipoServico == "410105") { Wsdl = "https://nfe.fazenda.pr.gov.br/nfe/NFeStatusServico3"; }
            if (tipoServico == "410106") { Wsdl = "https://nfe.fazenda.pr.gov.br/nfe/CadConsultaCadastro2"; }
            if (tipoServico == "410107") { Wsdl = "https://nfe.fazenda.pr.gov.br/nfe/NFeRecepcaoEvento"; }

            // Test mirror of the block above with the homologacao host prefix; the paths match
            // entry for entry.
            if (tipoServico == "410201") { Wsdl = "https://homologacao.nfe.fazenda.pr.gov.br/nfe/NFeAutorizacao3"; }
            if (tipoServico == "410202") { Wsdl = "https://homologacao.nfe.fazenda.pr.gov.br/nfe/NFeRetAutorizacao3"; }
            if (tipoServico == "410203") { Wsdl = "https://homologacao.nfe.fazenda.pr.gov.br/nfe/NFeInutilizacao3"; }
            if (tipoServico == "410204") { Wsdl = "https://homologacao.nfe.fazenda.pr.gov.br/nfe/NFeConsulta3"; }
            if (tipoServico == "410205") { Wsdl = "https://homologacao.nfe.fazenda.pr.gov.br/nfe/NFeStatusServico3"; }
            if (tipoServico == "410206") { Wsdl = "https://homologacao.nfe.fazenda.pr.gov.br/nfe/CadConsultaCadastro2"; }
            if (tipoServico == "410207") { Wsdl = "https://homologacao.nfe.fazenda.pr.gov.br/nfe/NFeRecepcaoEvento"; }

            // Here 01 and 02 name NfeAutorizacao and NFeRetAutorizacao instead of the reception
            // services. Entries 03 to 05 keep the version 2 paths of the first method but on
            // another host, and 06 again has a host of its own.
            if (tipoServico == "420101") { Wsdl = "https://nfe.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx"; }
            if (tipoServico == "420102") { Wsdl = "https://nfe.svrs.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"; }
            if (tipoServico == "420103") { Wsdl = "https://nfe.svrs.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao2.asmx"; }
            if (tipoServico == "420104") { Wsdl = "https://nfe.svrs.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx"; }
            if (tipoServico == "420105") { Wsdl = "https://nfe.svrs.rs.gov.br/ws/NfeStatusServico/NfeStatusServico2.asmx"; }
            if (tipoServico == "420106") { Wsdl = "https://cad.svrs.rs.gov.br/ws/cadconsultacadastro/cadconsultacadastro2.asmx"; }
            if (tipoServico == "420107") { Wsdl = "https://nfe.svrs.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx"; }

            // Only 01 and 02 differ from the first method's 4202 block. Entries 03 to 07,
            // including the 06 entry on the outside host, are the same strings in both methods.
            if (tipoServico == "420201") { Wsdl = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx"; }
            if (tipoServico == "420202") { Wsdl = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeRetAutorizacao/NFeRetAutorizacao.asmx"; }
            if (tipoServico == "420203") { Wsdl = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/nfeinutilizacao/nfeinutilizacao2.asmx"; }
            if (tipoServico == "420204") { Wsdl = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx"; }
            if (tipoServico == "420205") { Wsdl = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeStatusServico/NfeStatusServico2.asmx"; }
            if (tipoServico == "420206") { Wsdl = "https://webservice.set.rn.gov.br/projetonfehomolog/set_nfe/servicos/CadConsultaCadastroWS.asmx"; }
            if (tipoServico == "420207") { Wsdl = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/recepcaoevento/recepcaoevento.asmx"; }

            // As with the 42 prefix, only 01 and 02 change to the authorization services. Entries
            // 03, 04, 05 and 07 equal the first method's, and there is still no 06 code, so
            // "990106" returns "".
            if (tipoServico == "990101") { Wsdl = "https://www.svc.fazenda.gov.br/NfeAutorizacao/NfeAutorizacao.asmx"; }
            if (tipoServico == "990102") { Wsdl = "https://www.svc.fazenda.gov.br/NfeRetAutorizacao/NfeRetAutorizacao.asmx"; }
            if (tipoServico == "990103") { Wsdl = "https://www.svc.fazenda.gov.br/NfeInutilizacao2/NfeInutilizacao2.asmx"; }
            if (tipoServico == "990104") { Wsdl = "https://www.svc.fazenda.gov.br/NfeConsulta2/NfeConsulta2.asmx"; }
            if (tipoServico == "990105") { Wsdl = "https://www.svc.fazenda.gov.br/NfeStatusServico2/NfeStatusServico2.asmx"; }
            if (tipoServico == "990107") { Wsdl = "https://www.svc.fazenda.gov.br/RecepcaoEvento/RecepcaoEvento.asmx"; }

            // Test codes 01 and 02 go to the authorization services too.
            if (tipoServico == "990201") { Wsdl = "https://hom.svc.fazenda.gov.br/NfeAutorizacao/NfeAutorizacao.asmx"; }
            // Entries 02 onward follow the same split as the production block above. "990206"
            // again falls through to the empty string.
            if (tipoServico == "990202") { Wsdl = "https://hom.svc.fazenda.gov.br/NfeRetAutorizacao/NfeRetAutorizacao.asmx"; }
            if (tipoServico == "990203") { Wsdl = "https://hom.svc.fazenda.gov.br/NfeInutilizacao2/NfeInutilizacao2.asmx"; }
            if (tipoServico == "990204") { Wsdl = "https://hom.svc.fazenda.gov.br/NfeConsulta2/NfeConsulta2.asmx"; }
            if (tipoServico == "990205") { Wsdl = "https://hom.svc.fazenda.gov.br/NfeStatusServico2/NfeStatusServico2.asmx"; }
            if (tipoServico == "990207") { Wsdl = "https://hom.svc.fazenda.gov.br/RecepcaoEvento/RecepcaoEvento.asmx"; }

            // Returns the empty string for any code outside the table, including null, exactly as
            // the first method does.
            return Wsdl;
        }
    }
}
